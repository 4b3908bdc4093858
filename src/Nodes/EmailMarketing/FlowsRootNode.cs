/*
 * Serves as the "Flows" node under EMAIL in the Marketing navigator, with its access checked
 * against the "Marketing/EMAIL/Flows" permission. The node reports children when any top-level
 * flow folder or top-level flow exists. Users with Create access get create-folder and create-flow
 * actions. Selecting the node opens a screen listing its child nodes.
 */
namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    using Actions;
    using Norrovia.EmailMarketing.Services;
    using Norrovia.Management.Common;
    using Norrovia.Security.Permissions;
    using Norrovia.SystemTools;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class FlowsRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/EMAIL/Flows";

        internal static readonly string NodePath = MarketingNavigator.MakePath(new[] { "EMAIL", "EMAIL_Flows" });

        public FlowsRootNode() : base(PermissionId, "Marketing", true)
        {
            // Flows are queried only when no top-level folder exists, since one hit of either kind
            // is enough.
            var hasFolders = FlowFolders.GetTopFolders().Any();
            if (!hasFolders)
            {
                hasFolders = Flows.GetTopLevelFlows().Any();
            }

            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            Title = Translator.Translate("Flows");
            Icon = Core.UI.Icons.KnownIcon.IconFlow;
            HasNodes = hasFolders;
            Actions = GetActions();
            HasActions = Actions.Any();
            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, Title);
        }

        private IEnumerable<Core.UI.Actions.Action> GetActions()
        {
            var actions = new List<Core.UI.Actions.Action>();
            if (HasAccess(PermissionLevel.Create))
            {
                actions.Add(GetCreateFolderAction(null));
                // A null folderId with the root NodePath creates the flow at the top level.
                actions.Add(GetCreateFlowAction(null));
            }

            actions.AddRange(GetPermissionAction(null, actions.Any()));

            return actions;
        }

        internal static Core.UI.Actions.Action GetCreateFlowAction(int? folderId)
        {
            return FlowNode.GetCreateFlowAction(folderId, NodePath);
        }

        internal Core.UI.Actions.Action GetCreateFolderAction(int? folderId)
        {
            // The folder action is built from this node's id, and folderId plays no part.
            return FlowFolderNode.CreateFolderAction(Id);
        }
    }
}
