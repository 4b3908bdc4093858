/*
 * Builds the leaf node for all email templates under the "Marketing/EMAIL/TEMPLATES" permission.
 * Its title carries the total template count, and its default action opens the emails list in
 * all-templates mode.
 */
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.SystemTools;
using System.Linq;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailTemplatesNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/EMAIL/TEMPLATES";
        /// <summary>
        /// The path is the email root id followed by the all-templates id. It is internal so that
        /// other nodes in the assembly can use it.
        /// </summary>
        internal static readonly string TemplatesNodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, MarketingNavigator.AllTemplatesNodeId.ToString());

        public EmailTemplatesNode() : base(PermissionId, "Marketing",  true)
        {
            this.Id = MarketingNavigator.GetNodeIdFromPath(TemplatesNodePath);
            // The template count is loaded again each time this node is constructed, e.g. "All
            // email templates (5)".
            this.Title = string.Format("{0} ({1})", Translator.Translate("All email templates"), Email.GetEmailTemplates().Count);
            this.Icon = KnownIcon.EmailHtml;
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();
            // Both folderId and topFolderId are set to the My Templates folder id constant, and
            // AllEmailTemplates=true widens the list.
            string url = string.Format("/Admin/Module/OMC/Emails/EmailsList.aspx?folderId={0}&AllEmailTemplates=true&topFolderId={1}", EmailFolder.EmailsMessageFolderIDMyTemplates, EmailFolder.EmailsMessageFolderIDMyTemplates);
            var screenAction = new OpenScreenAction(url)
            {
                Ancestors = new string[] { MarketingNavigator.EmailMarketingRootNodeId, Id }
            };
            DefaultAction = screenAction;
        }
    }
}
