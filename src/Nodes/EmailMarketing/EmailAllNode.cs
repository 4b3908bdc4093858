/*
 * Builds the navigator node that lists every email regardless of folder, placed directly under the
 * email marketing root. The constructor derives the node id from a path ending in the special
 * "all" folder id and puts the current email count in the title. Its default action opens the
 * email list screen with that id as both folder and top folder. GetActions supplies only
 * permission actions, choosing between the newer permission action and an older file manager
 * permission dialog according to UseNew.
 */
using System;
using System.Linq;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Translator = Norrovia.SystemTools.Translator;
using CoreUiActions = Norrovia.Core.UI.Actions;
using System.Collections.Generic;
using System.Web;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    public class EmailAllNode : PermissionNode
    {
        private static readonly string PermissionId = $"Marketing/EMAIL/ALLEMAILS";
        /// <summary>
        /// Internal so EmailFolderNode.MakePath can return this exact path for the "all" folder id,
        /// keeping navigator ids consistent whichever way the node is reached.
        /// </summary>
        internal static readonly string AllNodePath = MarketingNavigator.MakePath(MarketingNavigator.EmailMarketingRootNodeId, EmailFolder.EmailsMessageFolderIDAll.ToString());

        public EmailAllNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            Id = MarketingNavigator.GetNodeIdFromPath(AllNodePath);
            // The count comes from Email.GetEmails() at the moment the node is built, so the title
            // only reflects emails that existed at construction time.
            Title = $"{Translator.Translate("All emails")} ({Email.GetEmails().Count})";
            Icon = KnownIcon.EmailSent;
            HasNodes = false;

            Actions = GetActions();
            // Must follow the Actions assignment, because HasActions is derived from the list just
            // built.
            HasActions = Actions.Any();

            // The single argument fills both {0} placeholders, so folderId and topFolderId carry
            // the same "all" id.
            var newsletterListUrl = string.Format("/Admin/Module/OMC/Emails/EmailsList.aspx?folderId={0}&AllEmails=true&topFolderId={0}", EmailFolder.EmailsMessageFolderIDAll);
            DefaultAction = new OpenScreenAction(newsletterListUrl)
            {
                Ancestors = new[] { MarketingNavigator.EmailMarketingRootNodeId, Id }
            };
        }

        private IEnumerable<CoreUiActions.Action> GetActions()
        {
            var actions = new List<CoreUiActions.Action>();

            // UseNew is inherited from PermissionNode; when it is false the permission editor is
            // opened as a dialog, with the "all" folder id passed as the Element query value.
            if (UseNew)
            {
                actions.AddRange(GetPermissionAction());
            }
            else
            {
                const string url = "/Admin/Filemanager/Browser/FileManagerPermissionEdit.aspx?isEmailMarketing=true&AccessElementType=emailfolder&Element={0}";
                actions.Add(new OpenDialogAction(string.Format(url, EmailFolder.EmailsMessageFolderIDAll))
                {
                    Title = Translator.Translate("Permissions"),
                    Icon = KnownIcon.Locked
                });
            }

            return actions;
        }
    }
}
