/*
 * Describes the SMS leaf of the marketing navigator, guarded by Marketing_SMS. It has no child
 * nodes and opens the SMS list screen by default.
 */
using System;
using System.Linq;
using Norrovia.Configuration;
using Norrovia.Core;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Sms
{
    public class SmsRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing_SMS";

        [Obsolete("This is no longer used.")]
        public static SmsRootNode Instance
        {
            // Each read returns a newly built node.
            get => new SmsRootNode();
        }

        /// <summary>
        /// The base call passes only the permission id and area name, as CommentsNode and
        /// SplitTestsNode do.
        /// </summary>
        public SmsRootNode() : base(PermissionId, "Marketing")
        {
            Id = MarketingNavigator.GetNodeIdFromPath("SMS");
            Title = Translator.Translate("Sms");
            Icon = Core.UI.Icons.KnownIcon.Phone;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            DefaultAction = new Management.Actions.OpenScreenAction("/Admin/Module/Sms/SmsList.aspx");
        }
    }
}
