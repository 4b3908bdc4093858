/*
 * Describes the Profiles branch of the marketing navigator. It is shown under the translated title
 * Personalization and opens a list of its child nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Profiles
{
    public class ProfileRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/Profiles";

        [Obsolete("This is no longer used.")]
        public static ProfileRootNode Instance
        {
            get => new ProfileRootNode();
        }

        public ProfileRootNode() : base(PermissionId, "Marketing", true)
        {
            Id = MarketingNavigator.GetNodeIdFromPath("Profiles");
            Title = Translator.Translate("Personalization");
            Icon = Core.UI.Icons.KnownIcon.Account;
            HasNodes = true;
            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, Title);
        }

        private IEnumerable<Core.UI.Actions.Action> GetActions()
        {
            List<Core.UI.Actions.Action> actions = new List<Core.UI.Actions.Action>();

            // A NewProfileNode is built only to borrow its default action, which is null when the
            // user lacks CreateList access on that node.
            var newProfileNode = new NewProfileNode();
            if (newProfileNode.DefaultAction != null)
            {
                actions.Add(newProfileNode.DefaultAction);
            }

            // renewAction is true only when the create action was added, so the flag follows the
            // user's create rights.
            actions.AddRange(base.GetPermissionAction(renewAction: actions.Any()));
            return actions;
        }
    }
}
