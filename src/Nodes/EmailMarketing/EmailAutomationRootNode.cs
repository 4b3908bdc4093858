/*
 * Builds the Automation parent node under the email marketing root. It has child nodes, and
 * selecting it shows them in a child-node screen. The Active, Drafts and Inactive nodes build
 * their paths from its SystemName and their permission ids from its PermissionId.
 */
using System.Linq;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using CoreUiActions = Norrovia.Core.UI.Actions;
using Translator = Norrovia.SystemTools.Translator;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailAutomationRootNode : PermissionNode
    {
	    public const string SystemName = "EMAIL_Automation";
	    /// <summary>
	    /// Ends in "Automation" rather than SystemName; the three automation folder nodes append
	    /// their own names to this string.
	    /// </summary>
	    internal static readonly string PermissionId = $"{MarketingNavigator.SystemName}/{MarketingNavigator.EmailMarketingRootNodeId}/Automation";

        internal static readonly string NodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, SystemName);

        public EmailAutomationRootNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            Title = Translator.Translate("Automation");
            Icon = KnownIcon.NewsLetter;
            // True because the three automation folders sit below this node; the default action
            // then lists them rather than opening a screen of its own.
            HasNodes = true;

            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = new OpenChildNodesScreenAction(MarketingNavigator.SystemName, Id, Title);
        }

        private System.Collections.Generic.IEnumerable<CoreUiActions.Action> GetActions()
        {
            var actions = new System.Collections.Generic.List<CoreUiActions.Action>();
            actions.AddRange(GetPermissionAction());

            return actions;
        }
    }
}
