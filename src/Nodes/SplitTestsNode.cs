/*
 * Describes the Split tests leaf of the marketing navigator, guarded by Marketing_SPLIT, with no
 * child nodes and only the base permission actions.
 */
using System;
using System.Linq;
using Norrovia.Configuration;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes
{
    public class SplitTestsNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing_SPLIT";

        [Obsolete("This is no longer used.")]
        public static SplitTestsNode Instance
        {
            // Each read builds a new node.
            get => new SplitTestsNode();
        }

        public SplitTestsNode() : base(PermissionId, "Marketing")
        {
            Id = MarketingNavigator.GetNodeIdFromPath("SPLIT");
            Title = Translator.Translate("Split tests");
            Icon = Core.UI.Icons.KnownIcon.CallSplit;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // Selecting the node opens the experiments overview screen.
            DefaultAction = new Management.Actions.OpenScreenAction("/Admin/Module/OMC/Experiments/Overview.aspx");
        }
    }
}
