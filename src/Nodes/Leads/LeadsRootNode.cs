/*
 * Describes the Leads branch of the marketing navigator, a node that has children and is guarded
 * by the permission id Marketing/LEADS.
 */
using System;
using System.Linq;
using Norrovia.Management.Common;
using Norrovia.Management.Actions;
using Norrovia.SystemTools;
using Norrovia.Security.Permissions;

namespace Norrovia.Management.Marketing.Nodes.Leads
{
    public class LeadsRootNode : PermissionNode
    {
        [Obsolete("This is no longer used.")]
        public static LeadsRootNode Instance
        {
            // Each read builds a new node, and nothing is cached.
            get => new LeadsRootNode();
        }
        private static readonly string PermissionId = "Marketing/LEADS";

        public LeadsRootNode() : base(PermissionId, "Marketing", true)
        {
            Id = MarketingNavigator.GetNodeIdFromPath("LEADS");
            Title = Translator.Translate("Leads");
            Icon = Core.UI.Icons.KnownIcon.AccountMultiple;
            HasNodes = true;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // Selecting the node opens a screen that lists its child nodes, identified by this
            // node's Id and Title.
            DefaultAction = new Management.Actions.OpenChildNodesScreenAction("Marketing", Id, Title);
        }
    }
}
