/*
 * Builds the leaf navigator node for inactive automation emails under the Automation root. It
 * follows the same pattern as the Active and Drafts nodes: a nested permission id and path,
 * permission-only actions, and EmailAutomationFolderDraftNode.GetDefaultAction with its own
 * SystemName, which here filters the list by AutomationCategory=AutomationInactive.
 */
using System.Linq;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using CoreUiActions = Norrovia.Core.UI.Actions;
using Translator = Norrovia.SystemTools.Translator;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailAutomationFolderInactiveNode : PermissionNode
    {
        public const string SystemName = "AutomationInactive";
	    /// <summary>
	    /// Prefixed with the automation root's permission id, so the permission sits beneath that
	    /// root.
	    /// </summary>
	    internal static readonly string PermissionId = $"{EmailAutomationRootNode.PermissionId}/{SystemName}";

        public static readonly string NodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, EmailAutomationRootNode.SystemName, SystemName);

        public EmailAutomationFolderInactiveNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            Title = Translator.Translate("Inactive");
            Icon = KnownIcon.FileType7;
            HasNodes = false;

            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = EmailAutomationFolderDraftNode.GetDefaultAction(SystemName);
        }

        private System.Collections.Generic.IEnumerable<CoreUiActions.Action> GetActions()
        {
            var actions = new System.Collections.Generic.List<CoreUiActions.Action>();
            actions.AddRange(GetPermissionAction());

            return actions;
        }
    }
}
