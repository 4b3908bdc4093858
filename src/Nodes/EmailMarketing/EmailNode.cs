/*
 * Supplies the actions used by email list screens: delete, copy, move, create, edit, resend, save
 * as template, and a navigator refresh. The node class itself has an empty constructor and sets
 * nothing; all of its logic is in static factories. Tokens such as "{ids}" and "{id}" are passed
 * through as literal text in URLs and parameters. RefreshEmailListAction turns a folder id into
 * the chain of navigator ids, using EmailFolderNode.MakePath, and emits JavaScript that expands
 * that chain. Both SaveAsTemplate and ResendEmail chain into other factories here, and run them
 * when their own request succeeds.
 */
using Norrovia.Core;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Security.Permissions;
using System.Linq;
using CoreNodes = Norrovia.Core.UI;
using CoreUiActions = Norrovia.Core.UI.Actions;
using NewsletterApi = Norrovia.EmailMarketing;
using Translator = Norrovia.SystemTools.Translator;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    /// <summary>
    /// Node to display an email in email navigator
    /// </summary>
    public class EmailNode : CoreNodes.Node
    {
        public EmailNode()
        {
        }

        /// <summary>
        /// refreshList runs only on success; unlike the folder delete, no OnFail action is set.
        /// </summary>
        public static Action DeleteEmailAction(Action refreshList)
        {
            return new ConfirmMessageAction(Translator.Translate("Are you sure you want to delete the selected mail(s)?"))
            {
                Title = "Delete email",
                Icon = KnownIcon.TrashEmptyAlt,
                
                OnConfirm = new AjaxAction
                {
                    Url = "/Admin/Module/OMC/Task.ashx",
                    RequestType = "POST",
                    Parameters = new { DeleteNewsletter = "{ids}" },
                    OnSuccess = refreshList,
                    ShowError = true
                }
            };
        }

        /// <summary>
        /// Runs immediately, without a confirmation step, and posts the "{ids}" token as the ids to
        /// copy.
        /// </summary>
        public static Action CopyEmailAction(Action refreshList)
        {
            return new AjaxAction
            {
                Url = "/Admin/Module/OMC/Task.ashx",
                RequestType = "POST",
                Parameters = new { CopyNewsletter = "{ids}" },
                OnSuccess = refreshList,
                ShowError = true
            };
        }

        /// <summary>
        /// A null folderId interpolates as an empty string, e.g. folderId=&amp;topFolderId=3.
        /// </summary>
        public static OpenScreenAction NewEmailAction(int? folderId,int topFolderId)
        {
            return new OpenScreenAction($"/Admin/Module/OMC/Emails/EmailTypeSelect.aspx?folderId={folderId}&topFolderId={topFolderId}")
            {
                Title = Translator.Translate("Create new email"),
                Icon = KnownIcon.AngleDoubleRight
            };
        }

        public static Action MoveEmailAction(Action refreshList)
        {
            const string moveEmailUrl = "/Admin/Marketing/Dialogs/EmailMarketing/MoveEmail?ID={ids}";
            return new OpenDialogAction(moveEmailUrl)
            {
                Title = Translator.Translate("Move Email"),
                Icon = KnownIcon.MoveHorizontally,
                OnSubmitted = refreshList
            };
        }

        /// <summary>
        /// Walks up from the folder's path, prepending each node id until GetParentPath returns an
        /// empty string, so the list runs from root to folder.
        /// </summary>
        public static Action RefreshEmailListAction(int folderId, int topFolderId, bool execNodeActionWhenSelect)
        {
            var path = EmailFolderNode.MakePath(folderId, topFolderId);

            var ancestors = new System.Collections.Generic.List<string>();
            for (; !string.IsNullOrEmpty(path); path = MarketingNavigator.GetParentPath(path))
            {
                ancestors.Insert(0, MarketingNavigator.GetNodeIdFromPath(path));
            }
            // Insert at index 1 would throw on an empty list; when entries exist, the top-level
            // folders root id is placed right after the root id.
            if (ancestors.Any())
            {
                ancestors.Insert(1, MarketingNavigator.GetNodeIdFromPath(EmailTopLevelFoldersRootNode.NodePath));
            }

            // The serialized list is passed as both arguments of expandAncestors.
            var ancestorsValue = Converter.Serialize(ancestors);
            return new JavaScriptFunctionAction
            {
                Function = @"(function(opts, model) {" +
                    $"dwGlobal.getMarketingNavigator().expandAncestors({ancestorsValue}, {ancestorsValue}, {(execNodeActionWhenSelect ? "true" : "false")}); }});"
            };
        }

        /// <summary>
        /// After saving, the refresh targets the templates id as both folder and top folder, which
        /// MakePath maps to the templates node path.
        /// </summary>
        public static Action SaveAsTemplate()
        {
            const string url = "/Admin/Marketing/Dialogs/EmailMarketing/SaveAsTemplate?EmailId={id}";

            return new OpenDialogAction(url)
            {
                Title = Translator.Translate("Save as template"),
                OnSubmitted = RefreshEmailListAction(NewsletterApi.EmailFolder.EmailsMessageFolderIDMyTemplates, NewsletterApi.EmailFolder.EmailsMessageFolderIDMyTemplates, true)
            };
        }

        public static Action ResendEmail()
        {
            return new AjaxAction
            {
                Url = "/Admin/Marketing/Api/EmailMarketing/ResendEmail",
                RequestType = "POST",
                Parameters = new
                {
                    id = "{id}",
                    providerName = "{provider}"
                },
                OnSuccess = EditEmail("{EmailId}", "{EmailFolderId}", "{EmailTopFolderId}", true),
                ShowError = true
            };
        }

        /// <summary>
        /// Values are concatenated as given; syncWithTree adds NavigatorSync=SelectNode to the URL.
        /// </summary>
        public static OpenScreenAction EditEmail(string emailId, string folderId, string topFolderId, bool syncWithTree)
        {
            string url = "/Admin/Module/OMC/Emails/EditEmail.aspx?newsletterID=" + emailId +
                "&folderId=" + folderId + "&topFolderId=" + topFolderId;
            if (syncWithTree)
            {
                url += "&NavigatorSync=SelectNode";
            }

            return new OpenScreenAction(url);
        }
    }
}
