/*
 * Drives the marketing dialogs under /Admin/Marketing/Dialogs/ through the example Admin that
 * TestHost.Start builds from host.json, each with its own temporary Files folder. Each test sends
 * text commands such as "get url" or "post url form" to Admin.Run. It then checks either the
 * rendered view, where refused input shows lines beginning with "!", or, through Submitted, the
 * model of a result that closed the dialog. Outcomes are read back from the static lookups on
 * Email, EmailFolder, TopFolder and FlowFolders, or from the disk. So the expected ids and names
 * rest on the data that Start loads, and the tests run one at a time.
 */
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
using Norrovia.EmailMarketing;
using Norrovia.EmailMarketing.Services;
using Norrovia.Management.Actions;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Xunit;
using static Norrovia.Management.Marketing.Tests.TestHost;

namespace Norrovia.Management.Marketing.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// Ends in a slash so that a dialog name such as "Select" or "Reports/CreateFolder" can be
        /// appended directly.
        /// </summary>
        private const string Dialogs = "/Admin/Marketing/Dialogs/";

        /// <summary>
        /// Only the value is URL-encoded, so a node id or a name holding characters such as ':',
        /// ',' or '+' reaches the dialog intact; the name goes in as written.
        /// </summary>
        private static string Form(string name, string value) => name + "=" + HttpUtility.UrlEncode(value);

        [Fact]
        public void SelectDialogRequiresAPickAndKeepsMultiSelect()
        {
            var admin = Start();
            // The root node id is encoded because it travels in the query string, and mode=48 is
            // expected to reach the tree unchanged as SelectMode 48.
            var url = Dialogs + "Select?title=Pick&root=" + HttpUtility.UrlEncode(Id("EMAIL")) + "&mode=48&isMultiselect=true";

            Assert.Contains($"TreeView Id=\"tree1\" RootNode=\"{Id("EMAIL")}\" DataSource=\"/Admin/Api/Navigators/Marketing/Nodes\" DataSourceParameters={{\"SelectMode\":48}}", admin.Run("get " + url));
            // An empty Selected must not close the dialog: the view comes back with multi-select
            // still on and the display field marked Required.
            var required = admin.Run("post " + url + " Selected=");
            Assert.Contains("Multiselect=True", required);
            // Carriage returns are dropped so that the expected newline and eight-space
            // indentation match whatever line endings the view uses.
            Assert.Contains("Id=\"SelectedNameForDisplay\"\n        ! Required", required.Replace("\r", ""));
            // With a node picked, the dialog closes and its model carries the same id back.
            Assert.Equal(Id("EMAIL/1"), (string)Submitted(admin.Run("post " + url + " " + Form("Selected", Id("EMAIL/1"))))["Selected"]);
            // A get with no url is expected to answer 404 for the root path.
            Assert.Equal("404 /\n", admin.Run("get"));
        }

        [Fact]
        public void ReportFoldersAreCreatedAndRenamedOnDisk()
        {
            var admin = Start();
            // Host.FilesFolder is the temporary folder Start created, which already holds
            // Campaigns with Opens.xml.
            var reports = Path.Combine(Host.FilesFolder, "System/OMC/Marketing reports");

            // Folder names the parent relative to the reports folder and Name the new folder, so
            // Campaigns plus Q4 gives the directory Campaigns/Q4 and the node REPORT/Campaigns/Q4.
            var created = Submitted(admin.Run("post " + Dialogs + "Reports/CreateFolder Folder=Campaigns&Name=Q4"));
            Assert.True(Directory.Exists(Path.Combine(reports, "Campaigns/Q4")));
            Assert.Equal(Id("REPORT/Campaigns/Q4"), (string)created["NodeId"]);
            // Renaming moves the directory: Q1 must exist afterwards and Q4 must be gone.
            Submitted(admin.Run("post " + Dialogs + "Reports/EditFolder Folder=Campaigns&OldName=Q4&Name=Q1"));
            Assert.True(Directory.Exists(Path.Combine(reports, "Campaigns/Q1")));
            Assert.False(Directory.Exists(Path.Combine(reports, "Campaigns/Q4")));
        }

        [Fact]
        public void EmailFoldersAreCreatedUnderTopAndCustomFoldersAndRenamed()
        {
            var admin = Start();

            // NodeId gives the parent: EMAIL/1 is top folder 1, and EMAIL/1/9 is its custom folder
            // 9.
            var underTop = Submitted(admin.Run("post " + Dialogs + "EmailMarketing/CreateFolder " + Form("NodeId", Id("EMAIL/1")) + "&Name=Autumn"));
            var underCustom = Submitted(admin.Run("post " + Dialogs + "EmailMarketing/CreateFolder " + Form("NodeId", Id("EMAIL/1/9")) + "&Name=Winter"));
            Submitted(admin.Run("post " + Dialogs + "EmailMarketing/EditFolder " + Form("NodeId", Id("EMAIL/1/9")) + "&Name=Deals"));

            // New folders take the next free ids in the order they are created. With ten folders
            // in the host data, Autumn gets 11 and Winter 12, and a child path keeps its top
            // folder and parent, as in EMAIL/1/9/12.
            Assert.Equal(Id("EMAIL/1/11"), (string)underTop["NodeId"]);
            Assert.Equal(Id("EMAIL/1/9/12"), (string)underCustom["NodeId"]);
            // The bracketed count is the folder's number of emails, zero for a new folder.
            Assert.Contains("EMAIL/1/11 | Autumn (0)", admin.Nodes("EMAIL/1", null));
            Assert.Contains("EMAIL/1/9/12 | Winter (0)", admin.Nodes("EMAIL/1/9", null));
            // EditFolder renamed folder 9 in place, so it keeps its id; the lookup takes the id as
            // a string.
            Assert.Equal("Deals", EmailFolder.GetEmailsFolderById("9").Name);
        }

        [Fact]
        public void MoveEmailMovesTheSelectedEmails()
        {
            var admin = Start();

            // ID in the query lists the emails separated by commas, and Selected names the target
            // as top folder 2, folder 5.
            Submitted(admin.Run("post " + Dialogs + "EmailMarketing/MoveEmail?ID=1,2 " + Form("Selected", Id("EMAIL/2/5"))));

            // Both the top folder and the folder of every listed email must change.
            Assert.All(new[] { 1, 2 }, id => Assert.Equal((2, 5), (Email.GetEmailById(id).TopFolderId, Email.GetEmailById(id).FolderId)));
        }

        [Fact]
        public void SaveAsTemplateSavesATemplateCopy()
        {
            var admin = Start();

            // The get renders the email id as a hidden field, so the post carries it back.
            Assert.Contains("Hidden EmailId=4", admin.Run("get " + Dialogs + "EmailMarketing/SaveAsTemplate?EmailId=4"));
            Submitted(admin.Run("post " + Dialogs + "EmailMarketing/SaveAsTemplate EmailId=4&TemplateName=Offer&TemplateDescription=Spring+offer"));

            // Single also checks that exactly one template exists afterwards. Its subject is
            // copied from email 4, while the name and description come from the form, with "+"
            // decoded to a space.
            var template = Email.GetEmailTemplates().Single();
            Assert.Equal(("Spring offers", "Offer", "Spring offer"), (template.Subject, template.TemplateName, template.TemplateDescription));
            // The new template must appear in the grid of EMAIL/-2, the node that lists templates.
            Assert.Contains("\"Subject\":\"Spring offers\"", admin.Items("EMAIL/-2", null, null));
        }

        [Fact]
        public void ResendGivesTheNewEmailOfTheProvider()
        {
            var admin = Start();

            // The action's parameters hold the placeholders {id} and {provider}. Each value is
            // read as a string, filled with email 2 and the full type name of
            // DraftCopyResendProvider, then posted as a form.
            var resend = (AjaxAction)EmailNode.ResendEmail();
            var form = JObject.FromObject(resend.Parameters).Properties()
                .Select(parameter => Form(parameter.Name, ((string)parameter.Value).Replace("{id}", "2").Replace("{provider}", typeof(DraftCopyResendProvider).FullName)));

            // The reply is plain JSON rather than a modal result, so it is parsed directly instead
            // of through Submitted.
            var result = JObject.Parse(admin.Run("post " + resend.Url + " " + string.Join("&", form)));

            var resent = Email.GetEmailById((int)result["Id"]);
            // The copy keeps the subject of email 2 and lands in folder 1 of top folder 1, the
            // Drafts folder; the reply's folder ids must agree with the stored email.
            Assert.Equal(("November news", 1, 1), (resent.Subject, (int)result["folderId"], (int)result["topFolderId"]));
            Assert.Equal((1, 1), (resent.FolderId, resent.TopFolderId));
        }

        [Fact]
        public void SelectEmailOpensAtTheEmailsFolderAndGivesBackThePickedRow()
        {
            var admin = Start();
            // The first line of the grid is the total, so index 1 is the one row of folder 9,
            // email 7.
            var row = admin.Items("EMAIL/1/9", null, null).Split('\n')[1].Trim();

            // Given an email id, the dialog opens at that email's folder (EMAIL/1/9/10 for email
            // 4) and preselects the email.
            var opened = admin.Run("get " + Dialogs + "EmailMarketing/SelectEmail?emailId=4");
            Assert.Contains($"Hidden Id=\"selectedFolder\" Name=\"FolderNode\" Value=\"{Id("EMAIL/1/9/10")}\"", opened);
            Assert.Contains("SelectedItem=\"4\"", opened);
            // Without an email id, or with one that has no email such as 99, it falls back to
            // EMAIL/-1 with nothing selected.
            var unselected = admin.Run("get " + Dialogs + "EmailMarketing/SelectEmail");
            Assert.Contains($"Value=\"{Id("EMAIL/-1")}\"", unselected);
            Assert.Contains("SelectedItem=null", unselected);
            Assert.Contains($"Value=\"{Id("EMAIL/-1")}\"", admin.Run("get " + Dialogs + "EmailMarketing/SelectEmail?emailId=99"));
            // The row is encoded here and again by Form, so after form decoding Selected still
            // holds the row URL-encoded, which is the form the dialog is expected to take.
            var picked = Submitted(admin.Run("post " + Dialogs + "EmailMarketing/SelectEmail " + Form("Selected", HttpUtility.UrlEncode(row))));
            // The model gives back the id and subject of the picked row as strings.
            Assert.Equal(("7", "Offer of the week"), ((string)picked["SelectedEmailId"], (string)picked["SelectedEmailTitle"]));
        }

        [Fact]
        public void FlowFoldersAreCreatedEditedAndDeletedAndFlowsDeleted()
        {
            var admin = Start();
            var flows = Dialogs + "EmailMarketing/Flows/";

            // Flow folder ids follow on from the two in the host data, folder 1 and its child 2:
            // Retention becomes 3 at the top level, and Sub becomes 4 under folder 1.
            Submitted(admin.Run("post " + flows + "CreateFolder " + Form("NodeId", Id("EMAIL/EMAIL_Flows")) + "&Name=Retention"));
            var sub = Submitted(admin.Run("post " + flows + "CreateFolder " + Form("NodeId", Id("EMAIL/EMAIL_Flows/1")) + "&Name=Sub"));
            Submitted(admin.Run("post " + flows + "EditFolder " + Form("NodeId", Id("EMAIL/EMAIL_Flows/1")) + "&Name=Welcome"));
            // The confirmation view names folder 2, Trials, in quotes. The get takes FolderId,
            // while the post takes NodeId as a bare id rather than a node path.
            Assert.Contains("'Trials'", admin.Run("get " + flows + "DeleteFolder?FolderId=2"));
            Submitted(admin.Run("post " + flows + "DeleteFolder NodeId=2"));
            // Deletes flow 1, the node EMAIL/EMAIL_Flows/1/Flow/1.
            Submitted(admin.Run("post " + flows + "DeleteFlow NodeId=1"));

            // Welcome (folder 1) comes before Retention (folder 3). Folder 2 and flow 1 are gone,
            // and only Sub remains under folder 1.
            Assert.Equal(new[] { "Welcome", "Retention" }, FlowFolders.GetTopFolders().Select(folder => folder.Name));
            Assert.Equal(Id("EMAIL/EMAIL_Flows/1/4"), (string)sub["NodeId"]);
            Assert.Equal(new[] { "Sub" }, FlowFolders.GetFolders(1).Select(folder => folder.Name));
            Assert.Null(FlowFolders.GetFolder(2));
            Assert.Null(Flows.GetFlow(1));
        }

        [Theory]
        [InlineData("a:b", "ab", "It can not contain any of these characters \\/*?:|\"<>. ")]
        [InlineData("a,b;c", "a_b_c", "You can't move or rename folders containing ',' or ';' characters through the file manager. ")]
        [InlineData("a+b", "a_b", "Character '+' is invalid. ")]
        [InlineData("a'b", "a_b", "Character ''' is invalid. ")]
        [InlineData("a#b", "a_b", "Character '#' is invalid. ")]
        public void ReportFolderNamesAreCleanedWithAWarning(string name, string cleaned, string warning)
        {
            var admin = Start();

            // An empty Folder means the reports folder itself.
            var view = admin.Run("post " + Dialogs + "Reports/CreateFolder Folder=&" + Form("Name", name)).Replace("\r", "");

            Assert.Contains($"Name=\"{cleaned}\"", view);
            // Each warning ends with a space before the line break that precedes "This folder will
            // be renamed."
            Assert.Contains($"! Warning! The folder name '{name}' contains invalid characters. \n{warning}\nThis folder will be renamed.", view);
            // The cleaned name is only proposed, so no directory may exist yet.
            Assert.False(Directory.Exists(Path.Combine(Host.FilesFolder, "System/OMC/Marketing reports", cleaned)));
        }

        [Fact]
        public void ReportFolderRulesRefuseLongNamesPathsOutsideAndMissingFolders()
        {
            var admin = Start();

            // 256 characters is one over the limit.
            Assert.Contains("! Max 255 characters", admin.Run("post " + Dialogs + "Reports/CreateFolder Folder=&Name=" + new string('a', 256)));
            // ".." as the parent is refused as an invalid folder, both when creating and when
            // renaming.
            Assert.Contains("! Invalid folder", admin.Run("post " + Dialogs + "Reports/CreateFolder Folder=..&Name=Outside"));
            Assert.Contains("! Invalid folder", admin.Run("post " + Dialogs + "Reports/EditFolder Folder=..&OldName=Campaigns&Name=Outside"));
            // The message joins "/System/OMC/Marketing reports/", the empty Folder and "/Missing",
            // hence the double slash.
            Assert.Contains("! The folder '/System/OMC/Marketing reports//Missing' was not found.", admin.Run("post " + Dialogs + "Reports/EditFolder Folder=&OldName=Missing&Name=Found"));
            // Campaigns is still the only directory, so none of the refused posts changed the
            // disk.
            Assert.Equal(new[] { "Campaigns" }, Directory.GetDirectories(Path.Combine(Host.FilesFolder, "System/OMC/Marketing reports")).Select(Path.GetFileName));
        }

        /// <summary>
        /// Each row must be refused with Required: an empty or blank name, a parent id with no
        /// folder (99), or a top folder given to EditFolder.
        /// </summary>
        [Theory]
        [InlineData("EmailMarketing/CreateFolder", "EMAIL/1", "")]
        [InlineData("EmailMarketing/CreateFolder", "EMAIL/1/99", "Lost")]
        [InlineData("EmailMarketing/EditFolder", "EMAIL/1", "Renamed")]
        [InlineData("EmailMarketing/Flows/CreateFolder", "EMAIL/EMAIL_Flows", " ")]
        [InlineData("EmailMarketing/Flows/CreateFolder", "EMAIL/EMAIL_Flows/99", "Lost")]
        public void FoldersAreRefusedWithoutANameOrAParent(string dialog, string path, string name)
        {
            var admin = Start();

            var view = admin.Run("post " + Dialogs + dialog + " " + Form("NodeId", Id(path)) + "&" + Form("Name", name)).Replace("\r", "");

            // The newline and six spaces are the indentation the view gives the Required marker.
            Assert.Contains("\n      ! Required", view);
            // Nothing may change: there are still ten email folders, two flow folders (folder 1
            // and its child) and top folder 1 named Newsletters.
            Assert.Equal(10, EmailFolder.GetAllEmailsFolders().Count());
            Assert.Equal(2, FlowFolders.GetTopFolders().Count() + FlowFolders.GetFolders(1).Count());
            Assert.Equal("Newsletters", TopFolder.GetTopFolderByID(1).FolderName);
        }

        [Fact]
        public void MoveEmailSkipsIdsThatAreNotEmails()
        {
            var admin = Start();

            // The list mixes a non-number, an id with no email and a repeated id, and email 3 must
            // still end up in folder 9.
            Submitted(admin.Run("post " + Dialogs + "EmailMarketing/MoveEmail?ID=abc,99,3,3 " + Form("Selected", Id("EMAIL/1/9"))));

            Assert.Equal(9, Email.GetEmailById(3).FolderId);
            // The unknown id must not make an email appear.
            Assert.Null(Email.GetEmailById(99));
        }
    }
}
