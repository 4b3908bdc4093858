/*
 * Builds the email marketing root node of the marketing navigator, guarded by the
 * "Marketing/EMAIL" permission. The constructor sets the id, title, icon and child flag, then
 * builds the action list, and opening the node shows its child nodes. The create-top-folder action
 * is taken from EmailTopLevelFoldersRootNode and is offered only when
 * MarketingNavigator.IsNorrovia95OrGreater is false and the user has Create access.
 */
using Norrovia.Core.UI;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.SystemTools;
using System.Collections.Generic;
using System.Linq;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/EMAIL";

        public EmailRootNode() : base(PermissionId, "Marketing", useNew: true)
        {
            string title = Translator.Translate("Email Marketing");
            // The id comes from the email root id, the same id that child nodes pass to MakePath
            // as their first part.
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.EmailMarketingRootNodeId);
            Title = title;
            Icon = KnownIcon.Print;
            HasNodes = true;

            // Actions must be assigned before HasActions is computed from them.
            Actions = GetActions();
            HasActions = Actions.Any();
            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, title);
        }

        /// <summary>
        /// Could be deleted in future releases. Please use constructor instead.
        /// </summary>
        [System.Obsolete("This is no longer used.")]
        public static EmailRootNode Instance => new EmailRootNode();

        private IEnumerable<Action> GetActions()
        {
            List<Action> actions = new List<Action>();
            bool shouldAppendSeparator = false;

            if (!MarketingNavigator.IsNorrovia95OrGreater && HasAccess(Security.Permissions.PermissionLevel.Create))
            {
                shouldAppendSeparator = true;
                actions.Add(EmailTopLevelFoldersRootNode.GetNewTopFolderAction());
            }

            // The separator is requested only when the create-folder action was added before the
            // permission actions, so a list with no action ahead of them has no leading separator.
            actions.AddRange(GetPermissionAction(shouldAppendSeparator: shouldAppendSeparator));
            return actions;
        }
    }
}
