/*
 * Describes the Create new profile leaf under Profiles. Its default action opens an empty profile
 * editor and is set only when the user holds CreateList access. ProfileRootNode builds this node
 * and reuses that action when it is not null.
 */
using System;
using System.Linq;
using Norrovia.Analytics.Profiles;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Profiles
{
    public class NewProfileNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/Profiles/NewProfile";
        /// <summary>
        /// Last segment of the node path, so the Id is built from Profiles plus NewProfile.
        /// </summary>
        internal const string NodeSystemName = "NewProfile";

        [Obsolete("This is no longer used.")]
        public static NewProfileNode Instance
        {
            get => new NewProfileNode();
        }

        public NewProfileNode() : base(PermissionId, "Marketing", true)
        {
            string title = Translator.Translate("Create new profile");
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("Profiles", NodeSystemName));
            Title = title;
            Icon = KnownIcon.Plus;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // Do we have access to create new profile?
            if (HasAccess(PermissionLevel.CreateList))
            {
                // Without CreateList access, DefaultAction stays null. The action carries the
                // node's title and icon, and lists Profiles and this node's Id as ancestors.
                DefaultAction = new OpenScreenAction("/Admin/Module/OMC/Profiles/EditProfile.aspx")
                {
                    Title = title,
                    Icon = Icon,
                    Ancestors = new string[] { "Profiles", Id }
                };
            }
        }
    }
}
