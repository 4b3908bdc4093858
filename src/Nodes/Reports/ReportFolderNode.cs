/*
 * Describes one folder of marketing reports, addressed by its parent path and its own name. Both
 * values feed the permission id, the node Id shared with ReportRootNode, the child check against
 * the report service, and the paths used by the create, rename and delete actions. The menu grows
 * with access: CreateList adds create folder and create report inside this folder, Edit adds
 * rename, and Delete adds a confirmed delete. The base permission actions come last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Norrovia.Core.UI.Actions;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;
using Norrovia.Tracking.Reporting;

namespace Norrovia.Management.Marketing.Nodes.Reports
{
    public class ReportFolderNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/REPORT";

        /// <summary>
        /// The permission id joins the parent path and name with slashes: an empty path and name
        /// Sales give Marketing/REPORT/Sales, and path Sales with name Q1 gives
        /// Marketing/REPORT/Sales/Q1.
        /// </summary>
        public ReportFolderNode(string path, string name) : base($"{PermissionId}/{(String.IsNullOrEmpty(path) ? name : path + "/" + name)}", "Marketing", true)
        {
            Id = ReportRootNode.GetReportNodeId(path, name);
            Title = name;
            // HasNodes asks the report service whether this folder has subfolders or reports, so
            // each new node queries the service.
            HasNodes = ReportRootNode.CheckChildren(MarketingNavigator.MakePath(path, name));
            Actions = GetActions(path, name);
            HasActions = Actions.Any();
            Icon = Core.UI.Icons.KnownIcon.Folder;
        }

        private IEnumerable<Core.UI.Actions.Action> GetActions(string path, string name)
        {
            List<Core.UI.Actions.Action> actions = new List<Core.UI.Actions.Action>();

            if (HasAccess(PermissionLevel.CreateList))
            {
                actions.Add(ReportRootNode.CreateFolderAction(Id, MarketingNavigator.MakePath(path, name)));
                actions.Add(ReportRootNode.CreateReportAction(Id, MarketingNavigator.MakePath(path, name)));
                actions.Add(new SeparatorAction());
            }

            if (HasAccess(PermissionLevel.Edit))
            {
                // Passing an empty name gives the Id of the folder that contains this one, which
                // is the node refreshed after a rename.
                string parentNodeId = ReportRootNode.GetReportNodeId(path, String.Empty);

                actions.Add(new OpenDialogAction("/Admin/Marketing/Dialogs/Reports/EditFolder?folder=" + HttpUtility.UrlEncode(path) + "&oldName=" + HttpUtility.UrlEncode(name))
                {
                    Title = Translator.Translate("Rename folder"),
                    Icon = Core.UI.Icons.KnownIcon.Edit,
                    OnSubmitted = new RefreshNavigatorNodeAction("Marketing", parentNodeId)
                    {
                        ForceExpandNode = true,
                        ChildNodeToSelect = "{NodeId}"
                    }
                });
            }

            if (HasAccess(PermissionLevel.Delete))
            {
                actions.Add(new SeparatorAction());
                actions.Add(DeleteFolderAction(path, name));
            }

            actions.AddRange(base.GetPermissionAction(renewAction: true));

            return actions;
        }

        private static Core.UI.Actions.Action DeleteFolderAction(string path, string name)
        {
            string message = Translator.Translate("Are you sure you want to delete %%?", "%%", name);
            string parentNodeId = ReportRootNode.GetReportNodeId(path, String.Empty);
            // Both outcomes refresh the containing folder, expand it, and select that folder node,
            // running its default action.
            RefreshNavigatorNodeAction refreshAction = new RefreshNavigatorNodeAction("Marketing", parentNodeId)
            {
                ChildNodeToSelect = parentNodeId,
                ForceExpandNode = true,
                ExecuteActionBySelect = true
            };

            // The confirmed request asks the file manager to delete the folder's location under
            // /System/OMC/Marketing reports, built from the parent path and name with MakePath.
            ConfirmMessageAction confirmAction = new ConfirmMessageAction(message)
            {
                Title = "Delete folder",
                Icon = Core.UI.Icons.KnownIcon.Delete,
                OnConfirm = new AjaxAction
                {
                    Url = "/Admin/Filemanager/Browser/FileSystem.aspx",
                    Parameters = new
                    {
                        delete = MarketingNavigator.MakePath("/System/OMC/Marketing reports", path, name)
                    },
                    OnSuccess = refreshAction,
                    OnFail = refreshAction,
                    ShowError = true
                }
            };

            return confirmAction;
        }
    }
}
