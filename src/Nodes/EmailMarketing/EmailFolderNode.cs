/*
 * Builds navigator nodes for user-created email folders and holds static helpers that create or
 * rename folders and turn folder ids back into navigator paths. The constructor appends the folder
 * id to the parent path for the node id, and offers create, edit, delete and permission actions,
 * each gated by the folder's permission level. CreateFolder and EditFolder read a navigator path
 * in which the fragment after the root is the top-level folder id and the last fragment is the
 * folder id. Both funnel into the private EditFolder, which normalizes the name and then creates
 * or loads the folder and saves it. MakePath runs the reverse mapping, from folder ids to a path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Norrovia.Core;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using NewsletterApi = Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Translator = Norrovia.SystemTools.Translator;
namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailFolderNode : PermissionNode
    {
        /// <summary>
        /// Permissions are taken from the folder object itself rather than from a fixed permission
        /// id.
        /// </summary>
        public EmailFolderNode(string path, NewsletterApi.EmailFolder folder) : base(folder)
        {
            // For example, a parent path of root/3 and folder ID 12 gives the id of root/3/12, so
            // each child's id extends its parent's path.
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath(path, folder.ID.ToString()));
            Title = $"{folder.Name} ({folder.EmailsCount})";
            HasNodes = folder.HasChildFolders;
            Actions = GetActions(folder, path);
            HasActions = Actions.Any();
            Icon = KnownIcon.FileType7;
            DefaultAction = new OpenScreenAction($"/Admin/Module/OMC/Emails/EmailsList.aspx?folderId={folder.ID}&topFolderId={folder.TopFolderID}");
        }

        /// <summary>
        /// Actions are added in a fixed order: create, edit, a separator followed by delete, and
        /// then permission actions.
        /// </summary>
        private IEnumerable<Action> GetActions(NewsletterApi.EmailFolder folder, string path)
        {
            var actions = new List<Action>();

            if (HasAccess(PermissionLevel.Create))
            {
                actions.Add(CreateFolderAction(Id));
            }

            if (HasAccess(PermissionLevel.Edit))
            {
                // The string is not interpolated, so "{Id}" stays a literal token, the same form
                // CreateFolderAction uses; only the folder name is URL-encoded.
                string editFolderUrl = "/Admin/Marketing/Dialogs/EmailMarketing/EditFolder?NodeId={Id}&name=" + HttpUtility.UrlEncode(folder.Name);
                actions.Add(new OpenDialogAction(editFolderUrl)
                {
                    Title = Translator.Translate("Edit folder"),
                    Icon = KnownIcon.PencilEditSquare,
                    OnSubmitted = new RefreshNavigatorNodeAction(MarketingNavigator.SystemName, MarketingNavigator.GetNodeIdFromPath(path))
                    {
                        ForceExpandNode = true,
                        ChildNodeToSelect = "{NodeId}"
                    }
                });
            }

            if (HasAccess(PermissionLevel.Delete))
            {
                // The separator is added only together with delete, so delete is set apart from
                // the other actions in the menu.
                actions.Add(new SeparatorAction());
                actions.Add(DeleteEmailFolderAction(path, folder));
            }

            actions.AddRange(GetPermissionAction(null, true));

            return actions;
        }

        private static Action DeleteEmailFolderAction(string parentPath, NewsletterApi.EmailFolder folder)
        {
            string msg = Translator.Translate("Are you sure you want to delete %%?", "%%", folder.Name);
            string parentNodeId = MarketingNavigator.GetNodeIdFromPath(parentPath);

            // The parent node is refreshed on both success and failure, so the tree is reloaded
            // whatever the outcome; the node to select is the parent itself, because the deleted
            // folder no longer exists.
            var refreshNavigatorAction = new RefreshNavigatorNodeAction(MarketingNavigator.SystemName, parentNodeId)
            {
                ChildNodeToSelect = MarketingNavigator.GetNodeIdFromPath(parentPath),
                ForceExpandNode = true,
                ExecuteActionBySelect = true
            };

            return new ConfirmMessageAction(msg)
            {
                Title = "Delete folder",
                Icon = KnownIcon.TrashEmptyAlt,
                
                OnConfirm = new AjaxAction
                {
                    Url = "/Admin/Module/OMC/Task.ashx",
                    Parameters = new { DeleteEmailFolder = "sys:" + folder.ID },
                    OnSuccess = refreshNavigatorAction,
                    OnFail = refreshNavigatorAction,
                    ShowError = true
                }
            };
        }

        /// <summary>
        /// Receives the id of the node that should refresh after creation; the constructor passes
        /// its own Id, so the new folder appears beneath it.
        /// </summary>
        internal static Action CreateFolderAction(string nodeId)
        {
            const string createFolderUrl = "/Admin/Marketing/Dialogs/EmailMarketing/CreateFolder?NodeId={Id}";
            return new OpenDialogAction(createFolderUrl)
            {
                Title = Translator.Translate("Create new folder"),
                Icon = KnownIcon.AngleDoubleRight,
                OnSubmitted = new RefreshNavigatorNodeAction(MarketingNavigator.SystemName, nodeId)
                {
                    ForceExpandNode = true,
                    ChildNodeToSelect = "{NodeId}",
                    ExecuteActionBySelect = true
                }
            };
        }

        internal static NewsletterApi.EmailFolder CreateFolder(string path, string folderName)
        {
            // Skip(1) drops the root fragment, so for root/3/7/9 pathNodes is [3, 7, 9], giving
            // top folder 3 and parent 9; First() throws if no fragment follows the root.
            string[] pathNodes = MarketingNavigator.SplitPathToFragments(path).Skip(1).ToArray();
            int topLevelFolderId = Converter.ToInt32(pathNodes.First());
            int? parentFolderId = null;

            // For a top-level path the parent stays null, and the new folder is later saved with
            // ParentId 0.
            if (!EmailTopLevelFolderNode.IsTopLevelFolder(path))
            {
                parentFolderId = Converter.ToInt32(pathNodes.Last());
            }

            return EditFolder(null, parentFolderId, topLevelFolderId, folderName);
        }

        /// <summary>
        /// Renames the folder named by the last path fragment; a top-level path, or a folder id of
        /// zero or less, returns null without saving.
        /// </summary>
        internal static NewsletterApi.EmailFolder EditFolder(string path, string folderName)
        {
            string[] pathNodes = MarketingNavigator.SplitPathToFragments(path).Skip(1).ToArray();
            int topLevelFolderId = Converter.ToInt32(pathNodes.First());
            if (!EmailTopLevelFolderNode.IsTopLevelFolder(path))
            {
                int folderId = Converter.ToInt32(pathNodes.Last());
                if (folderId > 0)
                {
                    return EditFolder(folderId, null, topLevelFolderId, folderName);
                }
            }

            return null;
        }

        /// <summary>
        /// A null folderId means create; otherwise the existing folder is loaded and renamed, while
        /// the top folder and parent arguments apply only to creation.
        /// </summary>
        private static NewsletterApi.EmailFolder EditFolder(int? folderId, int? parentFolderId, int topFolderId, string folderName)
        {
            NewsletterApi.EmailFolder folder = null;

            string editedFolderName = MarketingNavigator.NormalizeFolderName(folderName);
            // A name that is empty or whitespace after normalization returns null, and nothing is
            // saved.
            if (string.IsNullOrWhiteSpace(editedFolderName))
            {
                return folder;
            }

            if (folderId == null)
            {
                // The parent is checked only when it is positive; if it cannot be found, the
                // method returns null instead of creating an orphan folder.
                if (parentFolderId != null && parentFolderId > 0)
                {
                    if (NewsletterApi.EmailFolder.GetEmailsFolderById(parentFolderId.Value.ToString()) == null)
                    {
                        return folder;
                    }
                }

                folder = new NewsletterApi.EmailFolder
                {
                    TopFolderID = topFolderId,
                    ParentId = parentFolderId?? 0,
                };
            }
            else
            {
                // If no folder has this id, folder is null and the save below is skipped.
                folder = NewsletterApi.EmailFolder.GetEmailsFolderById(folderId.Value.ToString());
            }

            if (folder != null)
            {
                folder.Name = editedFolderName;
                folder.Save();
            }

            return folder;
        }

        /// <summary>
        /// Maps the "all" and "my templates" special ids to their fixed node paths; any other id is
        /// resolved through the folder hierarchy.
        /// </summary>
        public static string MakePath(int folderId, int topFolderId)
        {
            if (folderId == NewsletterApi.EmailFolder.EmailsMessageFolderIDAll)
            {
                return EmailAllNode.AllNodePath;
            }

            if (folderId == NewsletterApi.EmailFolder.EmailsMessageFolderIDMyTemplates)
            {
                return EmailTemplatesNode.TemplatesNodePath;
            }

            var path = string.Empty;
            // For an id of zero or less, the chain stays empty and only the root and top folder
            // are combined.
            if (folderId > 0)
            {
                // Create path in the format /FolderId1/FolderId2/FolderId3/...
                path = Norrovia.Data.Database.ExecuteScalar(Norrovia.Data.CommandBuilder.Create(
                    @";
WITH items AS (
    SELECT FolderId, CAST(FolderId AS VARCHAR(255)) AS[Path]
    FROM EmailMarketingFolder WHERE FolderParentId = 0 AND FolderTopFolderId = {0}
    UNION ALL
    SELECT i.FolderId, CAST(Path + '" + MarketingNavigator.NodePathSeparator + @"' + CAST(i.FolderId AS VARCHAR(255)) AS VARCHAR(255))
    FROM EmailMarketingFolder i
    INNER JOIN items itms ON itms.FolderId = i.FolderParentId
) SELECT[Path] FROM items where FolderId = {1}", topFolderId, folderId)) as string;
            }

            // The result is root, then top folder id, then the folder chain, matching the form
            // CreateFolder and EditFolder parse.
            path = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, topFolderId.ToString(), path);
            return path;
        }
    }
}
