/*
 * Builds navigator nodes for flow folders and handles creating, renaming and deleting them. A node
 * has child nodes when the folder has subfolders or, failing that, flows. Its actions depend on
 * Create, Edit and Delete access, and each dialog refreshes a navigator node when it is submitted.
 * CreateFolder and EditFolder read a folder id from the last fragment of a navigator path and pass
 * it to a private EditFolder. That method normalizes the name, checks that the target exists and
 * saves through FlowFolders.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing.Flows;
using Norrovia.EmailMarketing.Services;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;
using Norrovia.UI.Elements;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    internal class FlowFolderNode : PermissionNode
    {
        internal FlowFolderNode(string path, FlowFolder folder) : base(folder)
        {
            // Subfolders are checked first; flows are queried only when there are no subfolders.
            bool hasNodes = FlowFolders.GetFolders(folder.Id).Any();

            if (!hasNodes)
            {
                hasNodes = Flows.GetFlows(folder.Id).Any();
            }

            // For example, parent path P and folder id 5 give the id of MakePath(P, "5").
            this.Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath(path, folder.Id.ToString()));
            this.Title = folder.Name;
            HasNodes = hasNodes;
            Actions = GetActions(path, folder);
            HasActions = Actions.Any();
            this.Icon = KnownIcon.EmailHtml;
            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, Title);
        }

        private IEnumerable<Action> GetActions(string parentPath, FlowFolder folder)
        {
            // This rebuilds the node's own path, because the create-flow action takes a path
            // rather than a node id.
            string path = MarketingNavigator.MakePath(parentPath, folder.Id.ToString());

            var actions = new List<Action>();

            if (HasAccess(PermissionLevel.Create))
            {
                actions.Add(CreateFolderAction(Id));
                actions.Add(FlowNode.GetCreateFlowAction(folder.Id, path));
            }
            if (HasAccess(PermissionLevel.Edit))
            {
                // The name is URL-encoded so that spaces or ampersands survive the query. "{Id}"
                // and "{NodeId}" stay as literal placeholders in the URL and in ChildNodeToSelect.
                // After submit the parent node is refreshed and expanded.
                actions.Add(new OpenDialogAction("/Admin/Marketing/Dialogs/EmailMarketing/Flows/EditFolder?NodeId={Id}&name=" + HttpUtility.UrlEncode(folder.Name))
                {
                    Title = Translator.Translate("Edit folder"),
                    Icon = KnownIcon.Edit,
                    OnSubmitted = new RefreshNavigatorNodeAction("Marketing", MarketingNavigator.GetNodeIdFromPath(parentPath)) { ForceExpandNode = true, ChildNodeToSelect = "{NodeId}" }
                });
            }
            if (HasAccess(PermissionLevel.Delete))
            {
                actions.Add(new SeparatorAction());
                actions.Add(DeleteFolderAction(parentPath, folder));
            }

            // The separator is requested only when at least one create, edit or delete action
            // comes before the permission actions.
            actions.AddRange(GetPermissionAction(shouldAppendSeparator: actions.Any()));

            return actions;
        }

        /// <summary>
        /// After a delete the parent node is refreshed and selects itself, with its default action
        /// run, because the removed folder's node no longer exists to select.
        /// </summary>
        private static Action DeleteFolderAction(string parentPath, FlowFolder folder)
        {
            return new OpenDialogAction(string.Format("/Admin/Marketing/Dialogs/EmailMarketing/Flows/DeleteFolder?FolderId={0}", folder.Id))
            {
                Title = Translator.Translate("Delete folder"),
                Icon = KnownIcon.Trash,
                OnSubmitted = new RefreshNavigatorNodeAction("Marketing", MarketingNavigator.GetNodeIdFromPath(parentPath))
                {
                    ChildNodeToSelect = MarketingNavigator.GetNodeIdFromPath(parentPath),
                    ForceExpandNode = true,
                    ExecuteActionBySelect = true
                }
            };
        }

        internal static Action CreateFolderAction(string nodeId)
        {
            // The node passed in, which is the parent of the new folder, is refreshed and
            // expanded, and the new child is selected through the "{NodeId}" placeholder.
            return new OpenDialogAction("/Admin/Marketing/Dialogs/EmailMarketing/Flows/CreateFolder?NodeId={Id}")
            {
                Title = Translator.Translate("Create new folder"),
                Icon = KnownIcon.KnowledgebaseAdd,
                OnSubmitted = new RefreshNavigatorNodeAction("Marketing", nodeId)
                {
                    ForceExpandNode = true,
                    ChildNodeToSelect = "{NodeId}",
                    ExecuteActionBySelect = true
                }
            };
        }

        internal static FlowFolder CreateFolder(string path, string folderName)
        {
            // Skip(1) drops the first path fragment. For a top-level path the parent stays null
            // and the folder is created at the top. For a deeper path the last fragment is read as
            // the parent folder id.
            string[] pathFragments = MarketingNavigator.SplitPathToFragments(path).Skip(1).ToArray();
            int? parentFolderId = null;
            if (!EmailTopLevelFolderNode.IsTopLevelFolder(path))
            {
                parentFolderId = Core.Converter.ToInt32(pathFragments.Last());
            }

            return EditFolder(null, parentFolderId, folderName);
        }

        internal static FlowFolder EditFolder(string path, string folderName)
        {
            var pathFragments = MarketingNavigator.SplitPathToFragments(path).Skip(1).ToArray();
            // The last fragment is the folder being renamed. An id of 0 or less returns null
            // without reading or saving anything.
            var folderId = Core.Converter.ToInt32(pathFragments.Last());
            if (folderId > 0)
            {
                return EditFolder(folderId, null, folderName);
            }

            return null;
        }

        /// <summary>
        /// A null folderId means create under parentFolderId; otherwise the existing folder is
        /// renamed and parentFolderId is ignored.
        /// </summary>
        private static FlowFolder EditFolder(int? folderId, int? parentFolderId, string folderName)
        {
            FlowFolder folder = null;

            string normalizedName = MarketingNavigator.NormalizeFolderName(folderName);
            // A name that is blank after normalization returns null, and nothing is saved.
            if (string.IsNullOrWhiteSpace(normalizedName))
            {
                return folder;
            }

            if (!folderId.HasValue)
            {
                // For example, parent id 12 with no folder 12 stored returns null, and nothing is
                // created. A null parent id, or one of 0 or less, skips this check.
                if (parentFolderId.HasValue && parentFolderId > 0 && FlowFolders.GetFolder(parentFolderId.Value) == null)
                {
                    return folder;
                }

                folder = new FlowFolder();
                // The parent id is stored as given, including null for a top-level folder.
                folder.ParentId = parentFolderId;
            }
            else
            {
                folder = FlowFolders.GetFolder(folderId.Value);
            }

            // This also covers an update whose id matched no stored folder; in that case null is
            // returned unsaved.
            if (folder != null)
            {

                // The normalized name is stored, not the raw input.
                folder.Name = normalizedName;
                FlowFolders.Save(folder);
            }

            return folder;
        }
    }
}
