/*
 * Describes the Profile usage leaf under Profiles, guarded by Marketing/Profiles/ProfileUsages,
 * whose default action opens the profile usage screen.
 */
using System;
using System.Linq;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Profiles
{
    public class ProfileUsagesNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/Profiles/ProfileUsages";
        /// <summary>
        /// Last segment of the node path; the Id is built from Profiles plus this name, the same
        /// way NewProfileNode builds its own.
        /// </summary>
        internal const string NodeSystemName = "ProfileUsages";

        [Obsolete("This is no longer used.")]
        public static ProfileUsagesNode Instance
        {
            get => new ProfileUsagesNode();
        }

        public ProfileUsagesNode() : base(PermissionId, "Marketing", true)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("Profiles", NodeSystemName));
            Title = Translator.Translate("Profile usage");
            Icon = Core.UI.Icons.KnownIcon.Account;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // The action lists Profiles and this node's Id as its ancestors, the same pattern the
            // profile editor actions use.
            DefaultAction = new OpenScreenAction("/Admin/Module/OMC/Profiles/ProfileUsage.aspx")
            {
                Ancestors = new string[] { "Profiles", Id }
            };
        }
    }
}
