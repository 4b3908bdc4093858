/*
 * Builds the "Campaigns" node and one child node for each email top folder. The campaigns root,
 * under the "Marketing/EMAIL/Campaigns" permission, offers a create-folder action to users with
 * Create access and exposes that action statically to EmailRootNode. A top folder node strips a
 * ":default" suffix from the folder name, marks that folder as default and withholds its delete
 * action. Its other actions depend on Create, Edit and Delete access and on UseNew. Deleting a
 * folder asks for confirmation, then posts to the task handler, then refreshes the campaigns root
 * whether the call succeeds or fails. IsTopLevelFolder classifies a path by its fragment count.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.SystemTools;
using System.Collections.Generic;
using System.Linq;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    /// <summary>
    ///     Node root folder, which should represent the Top Folders items from the email folders database table
    /// </summary>
    public class EmailTopLevelFoldersRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/EMAIL/Campaigns";
        /// <summary>
        /// The path is the email root id followed by the campaigns root id. The delete action of
        /// each top folder refreshes the node built from this path.
        /// </summary>
        internal static readonly string NodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, MarketingNavigator.EmailMarketingTopLevelFoldersRootNodeId);

        public EmailTopLevelFoldersRootNode() : base(PermissionId, "Marketing",  true)
        {
            this.Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            this.Title = Translator.Translate("Campaigns");
            this.Icon = KnownIcon.Print;
            HasNodes = true;
            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, Title);
        }

        private IEnumerable<Action> GetActions()
        {
            var actions = new List<Action>();
            bool shouldAppendSeparator = false;

            if (HasAccess(Security.Permissions.PermissionLevel.Create))
            {
                shouldAppendSeparator = true;
                actions.Add(GetNewTopFolderAction());
            }

            actions.AddRange(GetPermissionAction(shouldAppendSeparator: shouldAppendSeparator));
            return actions;
        }

        /// <summary>
        /// EmailRootNode uses this too. It opens the top-folder editor with no topFolderId in the
        /// query.
        /// </summary>
        internal static Action GetNewTopFolderAction()
        {
            return new OpenScreenAction("/Admin/Module/OMC/Emails/EditTopFolder.aspx")
            {
                Title = Translator.Translate("Create new folder"),
                Icon = KnownIcon.KnowledgebaseAdd,
            };
        }
    }

    /// <summary>
    /// This node represents an item on the second level of the navigator tree,
    /// the parent should be EmailTopLevelFoldersRootNode and the path
    /// should have only 2 fragments (<see cref="MarketingNavigator.SplitPathToFragments" />).
    /// This is because the parent node should be root, and the current one - the first child of it.
    /// </summary>
    public class EmailTopLevelFolderNode : PermissionNode
    {
        /// <summary>
        /// The constructor sets this before it calls GetActions, which reads it to decide whether
        /// to add delete, so the order of those two steps matters.
        /// </summary>
        private bool IsDefault { get; set; } = false;

        public EmailTopLevelFolderNode(Norrovia.EmailMarketing.TopFolder folder) : base(folder)
        {
            string folderName = folder.FolderName;
            // For example, "Newsletters:default" becomes the title "Newsletters" and sets
            // IsDefault. Split keeps only the text before the first colon, so "A:b:default" gives
            // "A".
            if (folderName.Contains(":default"))
            {
                folderName = folderName.Split(':')[0];
                IsDefault = true;
            }

            // The id is built from the email root id and the folder id, not from the campaigns
            // NodePath.
            this.Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, folder.ID.ToString()));
            this.Title = folderName;
            this.Icon = KnownIcon.EmailHtml;
            HasNodes = true;
            Actions = GetActions(folder);
            HasActions = Actions.Any();

            // folderId is left empty and isShowTopFolderEmails=true is set, so the list is
            // selected by topFolderId alone.
            OpenScreenAction action = new OpenScreenAction(string.Format("/Admin/Module/OMC/Emails/EmailsList.aspx?folderId=&topFolderId={0}&isShowTopFolderEmails=true", folder.ID));
            action.Ancestors = new[] { MarketingNavigator.EmailMarketingRootNodeId, Id };

            DefaultAction = action;
        }

        private List<Action> GetActions(TopFolder folder)
        {
            List<Action> actions = new List<Action>();

            if (HasAccess(Security.Permissions.PermissionLevel.Create))
            {
                // A null folderId places new emails directly in the top folder. The folder action
                // is tied to this node's id.
                actions.Add(EmailNode.NewEmailAction(folderId: null ,topFolderId: folder.ID));
                actions.Add(EmailFolderNode.CreateFolderAction(Id));
            }
            if (HasAccess(Security.Permissions.PermissionLevel.Edit))
            {
                actions.Add(EditFolderAction(folder.ID));
            }
            // Default folders never get the delete action, whatever the user's permissions.
            if (!IsDefault && HasAccess(Security.Permissions.PermissionLevel.Delete))
            {
                actions.Add(new SeparatorAction());
                actions.Add(DeleteEmailFolderAction(folder));
            }

            // With UseNew, the shared permission actions are appended. Otherwise the file-manager
            // permission dialog for this folder is added, but only when
            // MarketingNavigator.HasPermissionsAccess is true.
            if (UseNew)
            {
                actions.AddRange(GetPermissionAction(shouldAppendSeparator: true));
            }
            else if (MarketingNavigator.HasPermissionsAccess)
            {
                actions.Add(new SeparatorAction());
                actions.Add(new OpenDialogAction(string.Format("/Admin/Filemanager/Browser/FileManagerPermissionEdit.aspx?isEmailMarketing=true&AccessElementType=emailfolder&Element={0}", folder.ID))
                {
                    Title = Translator.Translate("Permissions"),
                    Icon = KnownIcon.Lock
                });
            }

            return actions;
        }

        public static OpenScreenAction EditFolderAction(int folderId)
        {
            return new OpenScreenAction(string.Format("/Admin/Module/OMC/Emails/EditTopFolder.aspx?topFolderId={0}", folderId))
            {
                Title = Translator.Translate("Edit folder"),
                Icon = KnownIcon.Edit
            };
        }

        private static Action DeleteEmailFolderAction(TopFolder folder)
        {
            // %% is replaced with the folder name. The second sentence is appended directly after
            // it with no space added between them.
            string confirmMessage = Translator.Translate("Are you sure you want to delete %%?", "%%", folder.FolderName);
            string additionalConfirmMessage = Translator.Translate("This will delete all emails in this folder.");

            string parentNodeId = MarketingNavigator.GetNodeIdFromPath(EmailTopLevelFoldersRootNode.NodePath);
            // The refresh selects the campaigns root itself, expands it and runs its default
            // action, so the tree no longer shows the deleted folder.
            var refreshNodeAction = new RefreshNavigatorNodeAction("Marketing", parentNodeId)
            {
                ChildNodeToSelect = parentNodeId,
                ForceExpandNode = true,
                ExecuteActionBySelect = true
            };

            // Success and failure share one refresh, so the tree reloads either way, and ShowError
            // reports a failure. The parameter value is "sys:" plus the id, e.g. "sys:42".
            var ajaxAction = new AjaxAction
            {
                Url = "/Admin/Module/OMC/Task.ashx",
                Parameters = new { DeleteTopFolder = "sys:" + folder.ID.ToString() },
                OnSuccess = refreshNodeAction,
                OnFail = refreshNodeAction,
                ShowError = true
            };

            return new ConfirmMessageAction(confirmMessage + additionalConfirmMessage)
            {
                Title = "Delete folder",
                Icon = KnownIcon.Trash,
                OnConfirm = ajaxAction
            };
        }

        /// <summary>
        /// This method allows to verify if a node is a top-level folder node.
        /// </summary>
        /// <param name="path">Path to the node (should be the Id property)</param>
        /// <returns>True if the node is a top-level folder node, otherwise - False</returns>
        public static bool IsTopLevelFolder(string path)
                => MarketingNavigator.SplitPathToFragments(path).Count() == 2;
    }
}
