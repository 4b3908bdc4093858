/*
 * Builds the leaf navigator node for draft automation emails and hosts the default-action helper
 * shared by all three automation folder nodes. Its permission id and path nest under
 * EmailAutomationRootNode. Selecting the node opens the email list filtered by AutomationCategory,
 * and its only actions are permission actions.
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
    public class EmailAutomationFolderDraftNode : PermissionNode
    {
        public const string SystemName = "AutomationDrafts";
	    internal static readonly string PermissionId = $"{EmailAutomationRootNode.PermissionId}/{SystemName}";

        public static readonly string NodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, EmailAutomationRootNode.SystemName, SystemName);

        public EmailAutomationFolderDraftNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
            Title = Translator.Translate("Drafts");
            Icon = KnownIcon.FileType7;
            HasNodes = false;

            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = GetDefaultAction(SystemName);
        }

        /// <summary>
        /// Used by the Active and Inactive nodes as well; the category is appended as given, so
        /// "AutomationDrafts" produces EmailsList.aspx?AutomationCategory=AutomationDrafts.
        /// </summary>
        internal static CoreUiActions.Action GetDefaultAction(string category)
        {
            return new OpenScreenAction("/Admin/Module/OMC/Emails/EmailsList.aspx?AutomationCategory=" + category);
        }

        private System.Collections.Generic.IEnumerable<CoreUiActions.Action> GetActions()
        {
            var actions = new System.Collections.Generic.List<CoreUiActions.Action>();
            actions.AddRange(GetPermissionAction());

            return actions;
        }
    }
}
