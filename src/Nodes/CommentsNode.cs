/*
 * Describes the navigator leaf for marketing comments, checked against the permission id
 * Marketing_Comments in the Marketing area. The constructor sets everything up: no child nodes,
 * only the base class permission actions, and a default action that opens the comments list as a
 * full page in the new navigator.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Common;
using Norrovia.Management.Actions;
using System.Linq;
using Norrovia.SystemTools;
using Norrovia.Security.Permissions;

namespace Norrovia.Management.Marketing.Nodes
{
    public class CommentsNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing_Comments";

        public CommentsNode() : base(PermissionId, "Marketing")
        {
            Id = MarketingNavigator.GetNodeIdFromPath("Comments");
            Title = Translator.Translate("Comments");
            Icon = Core.UI.Icons.KnownIcon.ArrowRightVariant;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            DefaultAction = new Management.Actions.OpenScreenAction("/Admin/Content/Comments/List.aspx?IsFullPage=True&IsNewNavigator=True");
        }
    }
}
