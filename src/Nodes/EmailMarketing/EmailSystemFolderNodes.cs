/*
 * Builds navigator nodes for an email folder and for the sent, split test, scheduled and draft
 * system folders. The base EmailSystemFolderNode appends the folder id to the given path to form
 * the node id. It shows the translated folder name, has no child nodes, and opens the emails list
 * for the folder and its top folder. Each subclass then sets its own icon, and when
 * calculateEmailsCount is true it replaces the title with "Name (count)". The two-argument
 * constructors pass false, so no count is queried by default. The draft node also rebuilds its
 * actions to add a new-email action.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;
using System.Collections.Generic;
using System.Linq;

namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    /// <summary>
    /// Selects sent emails
    /// </summary>
    public class EmailSystemFolderSentNode : EmailSystemFolderNode
    {
        public EmailSystemFolderSentNode(string path, EmailFolder folder)
            : this(path, folder, false)
        { }

        public EmailSystemFolderSentNode(string path, EmailFolder folder, bool calculateEmailsCount)
            : base(path, folder)
        {
            if (calculateEmailsCount)
            {
                // The sent count is a search with an empty search value in this folder and top
                // folder, filtered to the sent state. For example, a folder named "Sent" that
                // holds 12 sent emails gets the title "Sent (12)", with the name translated.
                Title = string.Format("{0} ({1})", Translator.Translate(folder.Name), Email.GetEmailCountBySearchValueAndFolderId(string.Empty, folder.ID, folder.TopFolderID, false, EmailStateFilter.MailSent));
            }
            Icon = Norrovia.Core.UI.Icons.KnownIcon.EmailOutbox;
            IconColor = Norrovia.Core.UI.KnownColor.Emerald;
        }
    }

    /// <summary>
    /// Selects mails for Splittest
    /// </summary>
    public class EmailSystemFolderSplitTestNode : EmailSystemFolderNode
    {
        public EmailSystemFolderSplitTestNode(string path, EmailFolder folder)
            : this(path, folder, false)
        { }

        public EmailSystemFolderSplitTestNode(string path, EmailFolder folder, bool calculateEmailsCount)
            : base(path, folder)
        {
            if (calculateEmailsCount)
            {
                // The split test count is looked up by folder name within the top folder, not by
                // folder id.
                Title = string.Format("{0} ({1})", Translator.Translate(folder.Name), Email.GetEmailCountByFolderName(folder.Name, folder.TopFolderID));
            }
            Icon = Norrovia.Core.UI.Icons.KnownIcon.NoArrows;
        }
    }

    /// <summary>
    /// Selects mails to be sent
    /// </summary>
    public class EmailSystemFolderScheduledNode : EmailSystemFolderNode
    {
        public EmailSystemFolderScheduledNode(string path, EmailFolder folder)
            : this(path, folder, false)
        { }

        public EmailSystemFolderScheduledNode(string path, EmailFolder folder, bool calculateEmailsCount)
            : base(path, folder)
        {
            if (calculateEmailsCount)
            {
                Title = string.Format("{0} ({1})", Translator.Translate(folder.Name), Email.GetEmailCountByFolderName(folder.Name, folder.TopFolderID));
            }
            Icon = Norrovia.Core.UI.Icons.KnownIcon.Clock;
        }
    }

    /// <summary>
    /// Selects drafts
    /// </summary>
    public class EmailSystemFolderDraftNode : EmailSystemFolderNode
    {
        public EmailSystemFolderDraftNode(string path, EmailFolder folder)
            : this(path, folder, false)
        { }

        public EmailSystemFolderDraftNode(string path, EmailFolder folder, bool calculateEmailsCount)
            : base(path, folder)
        {
            if (calculateEmailsCount)
            {
                Title = string.Format("{0} ({1})", Translator.Translate(folder.Name), Email.GetEmailCountByFolderName(folder.Name, folder.TopFolderID));
            }

            // This replaces the permission actions that the base constructor already assigned, so
            // the new-email action comes first in the list.
            var actions = new List<Action>();

            if (HasAccess(PermissionLevel.Create))
            {
                // Emails created from here are placed in this folder and its top folder.
                actions.Add(EmailNode.NewEmailAction(folder.ID, folder.TopFolderID));
            }

            // The separator is always requested here, even when Create access is missing and no
            // action comes before it.
            actions.AddRange(GetPermissionAction(shouldAppendSeparator: true));

            Icon = Norrovia.Core.UI.Icons.KnownIcon.DocumentTemplate;
            Actions = actions;
            // HasActions must be recomputed, because the base constructor set it from the earlier
            // action list.
            HasActions = actions.Any();
        }
    }

    public class EmailSystemFolderNode : PermissionNode
    {
        public EmailSystemFolderNode(string path, EmailFolder folder) : base(folder)
        {
            // For example, path P and folder id 7 give the id of MakePath(P, "7").
            this.Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath(path, folder.ID.ToString()));
            HasNodes = false;
            Actions = GetPermissionAction();
            HasActions = Actions.Any();
            // A null translation falls back to an empty string, so this line never leaves Title
            // null.
            this.Title = Translator.Translate(folder.Name) ?? "";
            // Both the folder id and the top folder id go into the query, so the list is scoped to
            // this one folder.
            this.DefaultAction = new OpenScreenAction(string.Format("/Admin/Module/OMC/Emails/EmailsList.aspx?folderId={0}&topFolderId={1}", folder.ID, folder.TopFolderID));
        }
    }
}
