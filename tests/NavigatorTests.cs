/*
 * Checks the marketing navigator as printed by the example Admin. Nodes(path, selectMode) gives
 * one line per child in the form "path | title | + or - | …", and Actions gives a node's context
 * actions. Items gives a "total N" line followed by one JSON row per item, and Run takes text
 * commands such as "area" and "items". Paths become node ids through Id, and the helpers Lines and
 * Paths split the printed text. Most tests run as the admin over the host data; others change that
 * data in Start to empty the top folders or emails, or to make a non-admin with listed
 * permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Marketing.Nodes;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Norrovia.Management.Marketing.Nodes.Leads;
using Xunit;
using static Norrovia.Management.Marketing.Tests.TestHost;

namespace Norrovia.Management.Marketing.Tests
{
    public class NavigatorTests
    {
        [Fact]
        public void EmailRootListsItsNodesForAnAdmin()
        {
            // With no top folders in the data, a single top folder is saved before listing.
            var admin = Start(data => data["TopFolders"] = new JArray());
            new TopFolder { FolderName = "News" }.Save();

            var titles = admin.Area.GetNodes(Id("EMAIL"), null).Select(node => node.Title).ToList();

            // The email root lists fixed sections, not top folders; the bracketed counts are the
            // seven emails of the host data and no templates.
            Assert.Equal(new[] { "All emails (7)", "Campaigns", "Automation", "Flows", "All email templates (0)", "User smart searches" }, titles);
        }

        [Fact]
        public void AreaDefaultActionComesFromItsConfigurationElseBlank()
        {
            var admin = Start();

            // The area line is pipe-separated, and its default action is the Url of the
            // DefaultAction element in the configuration Start passes.
            Assert.StartsWith("Marketing | Marketing | teal | equalizer | /Admin/Module/OMC/Default.aspx | Marketing", admin.Run("area"));
            // Without a DefaultAction element, the area falls back to the blank page.
            Assert.Equal("/Admin/Blank.aspx", new MarketingAreaWithNavigator { Configuration = new XElement("Area") }.DefaultAction);
        }

        [Fact]
        public void TreeListsTheLicensedRootAndTheSubtreesThatTheHostHolds()
        {
            var admin = Start();

            // EMAIL is not among the root children here, yet its subtree is listed when asked for
            // by path.
            Assert.Equal(new[] { "INSIGHTS", "REPORT", "SPLIT", "Comments" }, Paths(admin.Nodes(null, null)));
            // Only the path and title are compared; the bracketed count is the folder's emails, so
            // Offers (1) holds email 7.
            Assert.Equal(new[] { "EMAIL/1/1 | Drafts (1)", "EMAIL/1/2 | Scheduled (1)", "EMAIL/1/3 | Split tests (0)", "EMAIL/1/4 | Sent (1)", "EMAIL/1/9 | Offers (1)" },
                Lines(admin.Nodes("EMAIL/1", null)).Select(line => string.Join(" | ", line.Split(new[] { " | " }, StringSplitOptions.None).Take(2))));
            Assert.Equal(new[] { "EMAIL/1/9/10" }, Paths(admin.Nodes("EMAIL/1/9", null)));
            // A flow folder lists its subfolders and then its flows, which sit under a Flow
            // segment.
            Assert.Equal(new[] { "EMAIL/EMAIL_Flows/1/2", "EMAIL/EMAIL_Flows/1/Flow/1" }, Paths(admin.Nodes("EMAIL/EMAIL_Flows/1", null)));
        }

        [Fact]
        public void ContextActionsOfTopCustomAndDraftsFolders()
        {
            var admin = Start();

            var topFolder = admin.Actions("EMAIL/1");
            // In a top folder the new email gets an empty folderId, while in Drafts (folder 1) it
            // gets folderId=1.
            Assert.Contains("Create new email | /Admin/Module/OMC/Emails/EmailTypeSelect.aspx?folderId=&topFolderId=1", topFolder);
            Assert.Contains("Create new folder | /Admin/Marketing/Dialogs/EmailMarketing/CreateFolder?NodeId=" + Id("EMAIL/1"), topFolder);
            // Delete goes through Task.ashx, with the id written as "sys:1" under a key named for
            // the kind of folder.
            Assert.Contains("Delete folder | /Admin/Module/OMC/Task.ashx {\"DeleteTopFolder\":\"sys:1\"}", topFolder);
            var customFolder = admin.Actions("EMAIL/1/9");
            // Edit passes the folder's current name, Offers, in the query.
            Assert.Contains("Edit folder | /Admin/Marketing/Dialogs/EmailMarketing/EditFolder?NodeId=" + Id("EMAIL/1/9") + "&name=Offers", customFolder);
            Assert.Contains("Delete folder | /Admin/Module/OMC/Task.ashx {\"DeleteEmailFolder\":\"sys:9\"}", customFolder);
            Assert.StartsWith("OpenScreenAction | Create new email | /Admin/Module/OMC/Emails/EmailTypeSelect.aspx?folderId=1&topFolderId=1", admin.Actions("EMAIL/1/1"));
            // A non-admin holding only Read on these keys sees no rename or edit action, so those
            // actions need more than Read.
            var reader = Start(data =>
            {
                data["User"] = new JObject { ["IsAdmin"] = false };
                data["Permissions"] = new JObject { ["Marketing/REPORT/Campaigns"] = "Read", ["Marketing/EMAIL/Flows/1"] = "Read", ["Marketing/EMAIL/1"] = "Read" };
            });
            Assert.DoesNotContain("Rename folder", reader.Actions("REPORT/Campaigns"));
            Assert.DoesNotContain("Edit folder", reader.Actions("EMAIL/EMAIL_Flows/1") + reader.Actions("EMAIL/1"));
        }

        [Fact]
        public void EmailGridOfAFolder()
        {
            var admin = Start();

            // A row gives the id and sender as strings, the creation date without seconds, and the
            // state label; folder 9 holds only email 7.
            Assert.Equal("total 1\n{\"Id\":\"7\",\"Subject\":\"Offer of the week\",\"SenderName\":\"Sales\",\"CreatedDate\":\"Sun, 08 Nov 2026 07:00\",\"State\":\"Drafts\"}\n",
                admin.Items("EMAIL/1/9", null, null).Replace("\r", ""));
            // The Campaigns section counts all seven emails.
            Assert.StartsWith("total 7", admin.Run("items EMAIL/EMAIL_Campaigns"));
        }

        [Fact]
        public void EmailListActionsOpenTheNodesOfTheirPath()
        {
            Start();
            // Node ids from the root down to folder 10, serialized as the expected argument.
            var ancestors = Norrovia.Core.Converter.Serialize(new[] { "EMAIL", "EMAIL/EMAIL_Campaigns", "EMAIL/1", "EMAIL/1/9", "EMAIL/1/9/10" }.Select(Id));

            // Folder 10 in top folder 1 is expected to expand the full chain through its parent
            // folder 9, passed twice and followed by the false flag.
            var refresh = (JavaScriptFunctionAction)EmailNode.RefreshEmailListAction(10, 1, false);
            var saveAsTemplate = (OpenDialogAction)EmailNode.SaveAsTemplate();

            Assert.Contains($"expandAncestors({ancestors}, {ancestors}, false)", refresh.Function);
            Assert.Equal("/Admin/Marketing/Dialogs/EmailMarketing/SaveAsTemplate?EmailId={id}", saveAsTemplate.Url);
            // The list passed to the function after a save ends with the templates node EMAIL/-2.
            Assert.Contains("\"" + Id("EMAIL/-2") + "\"], ", ((JavaScriptFunctionAction)saveAsTemplate.OnSubmitted).Function);
        }

        [Fact]
        public void SelectModeLimitsTheChildren()
        {
            var admin = Start();

            // Each select mode keeps only its kind of child. Dashboard keeps REPORT at the root,
            // EmailTemplates keeps the templates node, EmailFolder keeps custom folder 9 but not
            // the system folders 1 to 4, and EmailDraftFolder keeps only Drafts.
            Assert.Equal(new[] { "REPORT" }, Paths(admin.Nodes(null, "Dashboard")));
            Assert.Equal(new[] { "EMAIL/-2" }, Paths(admin.Nodes("EMAIL", "EmailTemplates")));
            Assert.Equal(new[] { "EMAIL/1/9" }, Paths(admin.Nodes("EMAIL/1", "EmailFolder")));
            Assert.Equal(new[] { "EMAIL/1/1" }, Paths(admin.Nodes("EMAIL/1", "EmailDraftFolder")));
            // Under Campaigns this mode lists the top folders, 1 with + and 2 with -; the last
            // field is cut off before comparing.
            Assert.Equal(new[] { "EMAIL/1 | Newsletters | +", "EMAIL/2 | Campaigns 2026 | -" },
                Lines(admin.Nodes("EMAIL/EMAIL_Campaigns", "EmailFolder")).Select(line => line.Substring(0, line.LastIndexOf(" | "))));
        }

        [Fact]
        public void NewPermissionsFilterTheNodesThatTheUserMayNotRead()
        {
            // Makes a non-admin whose only grant is Read on Marketing/REPORT, with the new
            // permissions switched on or off as asked.
            void NonAdmin(JObject data, bool newPermissions)
            {
                data["User"] = new JObject { ["IsAdmin"] = false };
                data["UseNewPermission"] = newPermissions;
                data["Permissions"] = new JObject { ["Marketing/REPORT"] = "Read" };
            }

            // With new permissions only REPORT survives; without them, the user sees the same four
            // roots as the admin.
            Assert.Equal(new[] { "REPORT" }, Paths(Start(data => NonAdmin(data, true)).Nodes(null, null)));
            Assert.Equal(new[] { "INSIGHTS", "REPORT", "SPLIT", "Comments" }, Paths(Start(data => NonAdmin(data, false)).Nodes(null, null)));
        }

        [Fact]
        public void DefaultTopFolderIsCreatedWithTheEmailsAndFoldersMovedIntoIt()
        {
            // Listing EMAIL with no top folders creates a default top folder and moves every email
            // and folder into it.
            var admin = Start(data => data["TopFolders"] = new JArray());

            admin.Nodes("EMAIL", null);

            var topFolder = TopFolder.GetAllTopFolders().Single();
            // The stored name carries ":default", while the node title shows only
            // DefaultTopFolder.
            Assert.Equal("DefaultTopFolder:default", topFolder.FolderName);
            Assert.All(Email.GetEmails(), email => Assert.Equal(topFolder.ID, email.TopFolderId));
            Assert.All(EmailFolder.GetAllEmailsFolders(), folder => Assert.Equal(topFolder.ID, folder.TopFolderID));
            Assert.StartsWith($"EMAIL/{topFolder.ID} | DefaultTopFolder | +", admin.Nodes("EMAIL/EMAIL_Campaigns", null));
            // Folders 1 to 9 now sit directly under it. Sorting by length and then by text puts
            // them in order 1 to 9, and folder 10 is not a direct child.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }.Select(id => $"EMAIL/{topFolder.ID}/{id}"), Paths(admin.Nodes($"EMAIL/{topFolder.ID}", null)).OrderBy(path => path.Length).ThenBy(path => path));
            // The default top folder offers no Delete action.
            Assert.DoesNotContain("Delete folder", admin.Actions($"EMAIL/{topFolder.ID}"));
        }

        [Fact]
        public void GridLabelsTheStatesAndPagesAndSearches()
        {
            // The emails are emptied, then nine are made, one for each label the grid gives; each
            // key becomes that email's subject.
            var admin = Start(data => data["Emails"] = new JArray());
            var states = new Dictionary<string, Email>
            {
                ["Failed"] = new Email { Sent = true, SendingFailed = true },
                ["Sending"] = new Email { Sending = true },
                ["Sent"] = new Email { Sent = true },
                ["Sent, winner scheduled"] = new Email { Sent = true, SplitTestPickWinnerScheduled = true },
                ["Split test"] = new Email { SplitTest = true },
                ["Split test scheduled"] = new Email { SplitTest = true, Scheduled = true },
                ["Scheduled"] = new Email { Scheduled = true },
                ["Recurring"] = new Email { Scheduled = true, EmailScheduledRepeatInterval = 7 },
                ["Draft"] = new Email()
            };
            foreach (var state in states)
            {
                // The key doubles as the subject, which the rows are looked up by, and every email
                // goes into top folder 2.
                state.Value.Subject = state.Key;
                state.Value.TopFolderId = 2;
                state.Value.Save();
            }

            // Skip drops the total line; the subjects are unique, so they can key the dictionary.
            var rows = Lines(admin.Items("EMAIL/2", null, null)).Skip(1).Select(JObject.Parse).ToDictionary(row => (string)row["Subject"], row => (string)row["State"]);
            // PageIndex counts from 1, so page 2 with size 4 holds the fifth to eighth emails in
            // save order.
            var page = admin.Area.GetItems(Id("EMAIL/2"), new Dictionary<string, string> { ["PageIndex"] = "2", ["PageSize"] = "4" });

            // Labels follow the flags. A failed send shows Failed even though Sent is set. A sent
            // email with a winner scheduled and a scheduled split test both show Scheduled. A
            // scheduled email with a repeat interval shows Recurring, and one with no flags shows
            // Drafts.
            Assert.Equal(new[] { "Failed", "Sending", "Sent", "Scheduled", "Split Tests", "Scheduled", "Scheduled", "Recurring", "Drafts" }, states.Keys.Select(subject => rows[subject]));
            // Total counts all nine emails, not the four on the page.
            Assert.Equal(9, page.Total);
            Assert.Equal(new[] { "Split test", "Split test scheduled", "Scheduled", "Recurring" }, page.Rows.Select(row => (string)JObject.FromObject(row)["Subject"]));
            // With 1 and "split" after the path, only the two subjects containing "Split" count,
            // so the match ignores case.
            Assert.Equal("total 2", Lines(admin.Run("items EMAIL/2 1 split")).First());
        }

        [Fact]
        public void ReportsComeFromTheFilesFolder()
        {
            var admin = Start();

            // Reports are the directories of the Files folder; Campaigns has a + and an empty last
            // field, which is trimmed away.
            Assert.Equal("REPORT/Campaigns | Campaigns | + |", admin.Nodes("REPORT", null).TrimEnd());
            // A report file is listed without its .xml extension.
            Assert.StartsWith("REPORT/Campaigns/Opens.xml | Opens | - | ", admin.Nodes("REPORT/Campaigns", null));
            Assert.StartsWith("OpenScreenAction | View report | /Admin/Module/OMC/Reports/ViewReport.aspx?folder=Campaigns&report=Opens.xml", admin.Actions("REPORT/Campaigns/Opens.xml"));
            // Renaming a folder at the top of the reports passes an empty folder and the old name.
            Assert.Contains("Rename folder | /Admin/Marketing/Dialogs/Reports/EditFolder?folder=&oldName=Campaigns", admin.Actions("REPORT/Campaigns"));
        }

        [Fact]
        public void LeadStatesFollowTheApprovedNodeAndNoneIsEmpty()
        {
            var admin = Start();

            // States are listed in the order Approved, Contacted, Qualified, and a state name of
            // only white space is refused with ArgumentException.
            Assert.Equal(new[] { "LEADS/States/Approved", "LEADS/States/Contacted", "LEADS/States/Qualified" }, Paths(admin.Nodes("LEADS/States", null)));
            Assert.Throws<ArgumentException>(() => new LeadsNode(MarketingNodeType.LeadsState, " "));
        }

        [Fact]
        public void ProfileTitleShowsItsRecognitionPoints()
        {
            var admin = Start();

            // The second field is the title; only Bargain hunter shows points in brackets here.
            Assert.Equal(new[] { "Profile usage", "Bargain hunter (15)", "Loyal customer", "Create new profile" },
                Lines(admin.Nodes("Profiles", null)).Select(line => line.Split(new[] { " | " }, StringSplitOptions.None)[1]));
        }

        [Fact]
        public void PathHelpers()
        {
            // Empty and null segments are skipped, so "EMAIL", "", null and "5" give EMAIL/5.
            Assert.Equal("EMAIL/5", MarketingNavigator.MakePath("EMAIL", "", null, "5"));
            // A trailing slash is ignored, so the parent of EMAIL/1/9/ is EMAIL/1; a single
            // segment has an empty parent.
            Assert.Equal("EMAIL/1", MarketingNavigator.GetParentPath("EMAIL/1/9/"));
            Assert.Equal(string.Empty, MarketingNavigator.GetParentPath("EMAIL"));
            // A path turned into a node id and back comes out unchanged.
            Assert.Equal("EMAIL/1/9", MarketingNavigator.GetPathFromNodeId(MarketingNavigator.GetNodeIdFromPath("EMAIL/1/9")));
            // Only a path made of EMAIL and one id is a top-level folder.
            Assert.True(EmailTopLevelFolderNode.IsTopLevelFolder("EMAIL/1"));
            Assert.False(EmailTopLevelFolderNode.IsTopLevelFolder("EMAIL/1/9"));
        }

        /// <summary>
        /// Splitting on both \n and \r and dropping empty entries turns CRLF output into lines
        /// without blanks.
        /// </summary>
        private static IEnumerable<string> Lines(string output) => output.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Takes the text before the first " | "; a line without that separator makes Substring
        /// throw.
        /// </summary>
        private static IEnumerable<string> Paths(string nodes) => Lines(nodes).Select(line => line.Substring(0, line.IndexOf(" | ")));
    }
}
