/*
 * Builds the leaf navigator node for active automation emails under the Automation root. Its
 * permission id and node path both nest under EmailAutomationRootNode. It borrows
 * EmailAutomationFolderDraftNode.GetDefaultAction, so selecting it opens the shared email list
 * filtered by its own SystemName. Its only actions are permission actions.
 */
using System.Linq;
using System.Web;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using CoreUiActions = Norrovia.Core.UI.Actions;
using Translator = Norrovia.SystemTools.Translator;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailAutomationFolderActiveNode : PermissionNode
    {
        public const string SystemName = "AutomationActive";
	    /// <summary>
	    /// Nested under the automation root's permission id, e.g. that id followed by
	    /// "/AutomationActive", so it is its own permission element.
	    /// </summary>
	    internal static readonly string PermissionId = $"{EmailAutomationRootNode.PermissionId}/{SystemName}";

        public static readonly string NodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, EmailAutomationRootNode.SystemName, SystemName);

        public EmailAutomationFolderActiveNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            Title = Translator.Translate("Active");
            Icon = KnownIcon.FileType7;
            HasNodes = false;

            Actions = GetActions();
            HasActions = Actions.Any();

            // Passing this node's SystemName yields a list URL ending in
            // AutomationCategory=AutomationActive.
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
