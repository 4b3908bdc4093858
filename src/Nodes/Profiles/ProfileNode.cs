/*
 * Turns one analytics Profile into a leaf node under Profiles, with its permissions taken from the
 * profile itself. The title shows the label, plus the total recognition points when they are above
 * zero. Read access makes the edit screen both the default action and the first menu action.
 * Delete access adds a confirmed delete that posts to the profile editor and then reloads the
 * Profiles branch.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Norrovia.Analytics.Profiles;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Profiles
{
    public class ProfileNode : PermissionNode
    {
        public ProfileNode(Profile profile) : base(profile)
        {
            // The label stays bare when the profile has no recognition data or its points total
            // zero or less; a label Visitor with 12 points becomes Visitor (12).
            var recognitionPoints = 0;
            var profileName = profile.Label;
            if (profile.Recognition != null)
            {
                recognitionPoints = profile.Recognition.CalculateTotalPoints();
                if (recognitionPoints > 0)
                {
                    profileName += string.Format(" ({0})", recognitionPoints);
                }
            }

            // The Id path uses profile.ID, while the delete request further down sends
            // profile.UniqueID.
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("Profiles", profile.ID));
            Title = profileName;
            Icon = Core.UI.Icons.KnownIcon.Account;
            HasNodes = false;
            Actions = GetActions(profile);
            HasActions = Actions.Any();

            if (profile.HasPermission(PermissionLevel.Read))
            {
                DefaultAction = GetDefaultAction(profile.ID);
            }
        }

        private IEnumerable<Action> GetActions(Profile profile)
        {
            List<Action> actions = new List<Action>();

            // Menu order is edit, then delete, then the base permission actions with renewAction
            // on.
            if (profile.HasPermission(PermissionLevel.Read))
            {
                actions.Add(GetDefaultAction(profile.ID));
            }
            if (profile.HasPermission(PermissionLevel.Delete))
            {
                actions.Add(GetDeleteProfileAction(profile));
            }

            actions.AddRange(base.GetPermissionAction(renewAction: true));
            
            return actions;
        }

        private Action GetDefaultAction(string profileId)
        {
            // The profile ID is URL encoded so that reserved characters survive in the query
            // string.
            return new OpenScreenAction("/Admin/Module/OMC/Profiles/EditProfile.aspx?ID=" + HttpUtility.UrlEncode(profileId))
            {
                Title = Translator.Translate("Edit profile"),
                Icon = KnownIcon.Edit,
                Ancestors = new string[] { "Profiles", Id },
            };
        }

        private static Action GetDeleteProfileAction(Profile profile)
        {
            string message = Translator.Translate("Are you sure you want to delete %%?", "%%", profile.Label);
            // A full ProfileRootNode is constructed only to read its Id, and its constructor also
            // builds its own actions, including a NewProfileNode.
            var profileNode = new ProfileRootNode();
            // The same refresh runs after success or failure: it reloads the Profiles branch,
            // expands it, and selects the branch node itself, running its default action.
            RefreshNavigatorNodeAction refreshAction = new RefreshNavigatorNodeAction("Marketing", profileNode.Id)
            {
                ForceExpandNode = true,
                ChildNodeToSelect = profileNode.Id,
                ExecuteActionBySelect = true
            };

            ConfirmMessageAction confirmAction = new ConfirmMessageAction(message)
            {
                Title = "Delete profile",
                Icon = KnownIcon.Delete,
                OnConfirm = new AjaxAction
                {
                    Url = "/Admin/Module/OMC/Profiles/EditProfile.aspx",
                    Parameters = new
                    {
                        DeleteProfile = profile.UniqueID
                    },
                    OnSuccess = refreshAction,
                    OnFail = refreshAction,
                    ShowError = true
                }
            };

            return confirmAction;
        }
    }
}
