/*
 * Represents one email-marketing flow as a leaf node in the Marketing navigator. The constructor
 * derives the node id from the parent path, the "Flow" prefix and the flow id. It then builds the
 * action list according to the user's access on the flow. Edit, view and delete actions are each
 * added only when the matching permission level is held, and the permission actions come last. The
 * static helpers build the dialog and screen actions, and FlowsRootNode reuses the create helper.
 */
namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    using Actions;
    using Norrovia.EmailMarketing.Flows;
    using Norrovia.EmailMarketing.Services;
    using Norrovia.Management.Common;
    using Norrovia.Security.Permissions;
    using Norrovia.SystemTools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class FlowNode : PermissionNode
    {
        internal const string Prefix = "Flow";

        internal FlowNode(string path, Flow flow) : base(flow)
        {
            // Example: a flow with id 7 under path P gets the id derived from MakePath(P, "Flow",
            // "7").
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath(path, Prefix, flow.Id.ToString()));
            Title = flow.Name;
            HasNodes = false;
            Actions = GetActions(path, flow);
            // Computed after Actions is assigned, because the list depends on permissions and may
            // be empty.
            HasActions = Actions.Any();
            Icon = Core.UI.Icons.KnownIcon.IconElectronicCampaign;
            DefaultAction = GetDefaultAction(path, flow);
        }

        private Core.UI.Actions.Action GetDefaultAction(string path, Flow flow)
        {
            Core.UI.Actions.Action defaultAction = null;
            // Without Read access the node has no default action, so selecting it opens nothing.
            if (HasAccess(PermissionLevel.Read))
            {
                defaultAction = GetViewFlowAction(flow, flow.FolderId, path);
            }
            return defaultAction;
        }

        private IEnumerable<Core.UI.Actions.Action> GetActions(string path, Flow flow)
        {
            var actions = new List<Core.UI.Actions.Action>();
            if (HasAccess(PermissionLevel.Edit))
            {
                var editAction = GetEditFlowAction(flow, flow.FolderId, path);
                actions.Add(editAction);
            }

            if (HasAccess(PermissionLevel.Read))
            {
                var viewAction = GetViewFlowAction(flow, flow.FolderId, path);
                actions.Add(viewAction);
            }

            if (HasAccess(PermissionLevel.Delete))
            {
                var deleteAction = GetDeleteAction(path, flow);
                actions.Add(deleteAction);
            }

            // The flag tells the permission-action builder whether any other action came before
            // it.
            actions.AddRange(GetPermissionAction(null, actions.Any()));

            return actions;
        }

        internal static OpenDialogAction GetDeleteAction(string parentPath, Flow flow)
        {
            var deleteAction = new OpenDialogAction(string.Format("/Admin/Marketing/Dialogs/EmailMarketing/Flows/DeleteFlow?FlowId={0}", flow.Id))
            {
                Title = Translator.Translate("Delete flow"),
                Icon = Core.UI.Icons.KnownIcon.IconTrash,
                OnSubmitted = new RefreshNavigatorNodeAction("Marketing", MarketingNavigator.GetNodeIdFromPath(parentPath))
                {
                    ChildNodeToSelect = MarketingNavigator.GetNodeIdFromPath(parentPath),
                    ForceExpandNode = true,
                    ExecuteActionBySelect = true
                }
            };

            return deleteAction;
        }

        internal static OpenScreenAction GetCreateFlowAction(int? folderId, string folderPath)
        {
            // A null folderId formats as an empty string, for example
            // "...?folderId=&folderPath=X". folderPath is inserted without URL encoding.
            var createFlowAction = new OpenScreenAction(string.Format("/Admin/Module/OMC/Emails/Flows/EditFlow.aspx?folderId={0}&folderPath={1}", folderId, folderPath))
            {
                Title = Translator.Translate("Create flow"),
                Icon = Core.UI.Icons.KnownIcon.IconFile
            };

            return createFlowAction;
        }

        internal static OpenScreenAction GetEditFlowAction(Flow flow, int? folderId, string folderPath)
        {
            var editFlowAction = new OpenScreenAction(GetEditFlowUrl(flow.Id, folderId, folderPath))
            {
                Title = Translator.Translate("Edit flow"),
                Icon = Core.UI.Icons.KnownIcon.IconPencilAlt
            };

            return editFlowAction;
        }

        internal static string GetEditFlowUrl(int flowId, int? folderId, string folderPath)
        {
            // Example: GetEditFlowUrl(5, 3, "p") yields
            // "...EditFlow.aspx?Id=5&folderId=3&folderPath=p".
            return string.Format("/Admin/Module/OMC/Emails/Flows/EditFlow.aspx?Id={0}&folderId={1}&folderPath={2}", flowId, folderId, folderPath);
        }

        internal static OpenScreenAction GetViewFlowAction(Flow flow, int? folderId, string folderPath)
        {
            var viewFlowAction = new OpenScreenAction(GetViewFlowUrl(flow.Id, folderId, folderPath))
            {
                Title = Translator.Translate("View flow"),
                Icon = Core.UI.Icons.KnownIcon.IconEye
            };

            return viewFlowAction;
        }

        /// <summary>
        /// Same query layout as the edit URL, but it targets ViewFlow.aspx.
        /// </summary>
        internal static string GetViewFlowUrl(int flowId, int? folderId, string folderPath)
        {
            return string.Format("/Admin/Module/OMC/Emails/Flows/ViewFlow.aspx?Id={0}&folderId={1}&folderPath={2}", flowId, folderId, folderPath);
        }
    }
}
