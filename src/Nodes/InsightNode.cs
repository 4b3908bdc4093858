/*
 * Describes the Insights leaf in the marketing navigator, guarded by the permission id
 * Marketing/INSIGHTS. The constructor fills every display field, takes its actions from
 * GetActions, and sets the insights report screen as the default action.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Common;
using Norrovia.Management.Actions;
using System.Collections.Generic;
using System.Linq;
using Norrovia.SystemTools;
using Norrovia.Security.Permissions;
using Norrovia.Configuration;

namespace Norrovia.Management.Marketing.Nodes
{
    public class InsightNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/INSIGHTS";
        public InsightNode() : base(PermissionId, "Marketing", true)
        {
            Id = MarketingNavigator.GetNodeIdFromPath("INSIGHTS");
            Title = Translator.Translate("Insights");
            Icon = Core.UI.Icons.KnownIcon.Googleanalytics;
            HasNodes = false;
            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = new Management.Actions.OpenScreenAction("/Admin/Module/OMC/Reports/ViewInsights.aspx");
        }

        private IEnumerable<Action> GetActions()
        {
            List<Action> actions = new List<Action>();

            // The list holds only the base permission actions, requested with renewAction turned
            // off, so HasActions is false when the base returns none.
            actions.AddRange(base.GetPermissionAction(renewAction: false));

            return actions;
        }
    }
}
