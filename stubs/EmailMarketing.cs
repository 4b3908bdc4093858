// Stand-in for the Norrovia platform, which is not to be had: email marketing data (top folders, folders,
// emails, flows and flow folders) in in-memory stores, and the one database query of the module, answered from them.
using System;
using System.Collections.Generic;
using System.Linq;
using Norrovia.EmailMarketing.Flows;
using Norrovia.Security.Permissions;

namespace Norrovia.EmailMarketing
{
    internal static class Store
    {
        internal static int NextId(IEnumerable<int> ids)
        {
            return ids.DefaultIfEmpty(0).Max() + 1;
        }
    }

    public class TopFolder : IPermissionControlled
    {
        internal static List<TopFolder> All { get; set; } = new List<TopFolder>();

        public int ID { get; set; }
        public string FolderName { get; set; }
        public string UnsubscribeText { get; set; }
        public int UnsubscribePageId { get; set; }
        public EmailEngagementIndex EngagementIndex { get; set; }

        public static IEnumerable<TopFolder> GetAllTopFolders()
        {
            return All.ToList();
        }

        public static TopFolder GetTopFolderByID(int id)
        {
            return All.FirstOrDefault(folder => folder.ID == id);
        }

        // Stores the top folder and makes no folders: its caller moves the host's folders into it.
        public void Save()
        {
            if (!All.Contains(this))
            {
                ID = Store.NextId(All.Select(folder => folder.ID));
                All.Add(this);
            }
        }

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            return new UnifiedPermissionIdentifier("Marketing/EMAIL/" + ID, "Marketing");
        }
    }

    public class EmailEngagementIndex
    {
        // The stand-in keeps no engagement weights: the default index is the empty one.
        public void SetDefaultEngagementIndex()
        {
        }
    }

    public enum EmailSystemFolder
    {
        None,
        Drafts,
        Scheduled,
        SplitTests,
        Sent
    }

    public class EmailFolder : IPermissionControlled
    {
        public const int EmailsMessageFolderIDAll = -1;
        public const int EmailsMessageFolderIDMyTemplates = -2;

        internal static List<EmailFolder> All { get; set; } = new List<EmailFolder>();

        public int ID { get; set; }
        public string Name { get; set; }
        public int TopFolderID { get; set; }
        public int ParentId { get; set; }
        public EmailSystemFolder SystemFolder { get; set; }

        public int EmailsCount => Email.All.Count(email => email.FolderId == ID);

        public bool HasChildFolders => All.Any(folder => folder.ParentId == ID);

        public void Save()
        {
            if (!All.Contains(this))
            {
                ID = Store.NextId(All.Select(folder => folder.ID));
                All.Add(this);
            }
        }

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            return new UnifiedPermissionIdentifier("Marketing/EMAIL/" + TopFolderID + "/" + ID, "Marketing");
        }

        public static EmailFolder GetEmailsFolderById(string id)
        {
            return All.FirstOrDefault(folder => folder.ID.ToString() == id);
        }

        public static IEnumerable<EmailFolder> GetEmailsFoldersByTopFolderId(int topFolderId)
        {
            return All.Where(folder => folder.TopFolderID == topFolderId && folder.ParentId == 0).ToList();
        }

        public static IEnumerable<EmailFolder> GetEmailsFoldersByParentId(int parentId)
        {
            return All.Where(folder => folder.ParentId == parentId).ToList();
        }

        public static IEnumerable<EmailFolder> GetAllCustomFolders(bool includeSubFolders, int topFolderId)
        {
            return All.Where(folder => folder.TopFolderID == topFolderId && !IsSystemFolder(folder) && (includeSubFolders || folder.ParentId == 0)).ToList();
        }

        public static IEnumerable<EmailFolder> GetAllEmailsFolders()
        {
            return All.ToList();
        }

        public static bool IsSystemFolder(EmailFolder folder)
        {
            return folder != null && folder.SystemFolder != EmailSystemFolder.None;
        }

        public static bool IsDraftSystemFolder(EmailFolder folder)
        {
            return folder?.SystemFolder == EmailSystemFolder.Drafts;
        }

        public static bool IsScheduledSystemFolder(EmailFolder folder)
        {
            return folder?.SystemFolder == EmailSystemFolder.Scheduled;
        }

        public static bool IsSplitTestSystemFolder(EmailFolder folder)
        {
            return folder?.SystemFolder == EmailSystemFolder.SplitTests;
        }

        public static bool IsSentSystemFolder(EmailFolder folder)
        {
            return folder?.SystemFolder == EmailSystemFolder.Sent;
        }
    }

    [Flags]
    public enum EmailStateFilter
    {
        EmailStateFilterDraft = 1,
        EmailStateFilterScheduled = 2,
        EmailStateFilterSplitTest = 4,
        EmailStateFilterSent = 8,
        MailSent = EmailStateFilterSent
    }

    public enum SortFields
    {
        ModifiedDate
    }

    public class Email
    {
        internal static List<Email> All { get; set; } = new List<Email>();

        public int ID { get; set; }
        public string Subject { get; set; }
        public string SenderName { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string EmailState { get; set; }
        public int TopFolderId { get; set; }
        public int FolderId { get; set; }
        public bool IsTemplate { get; set; }
        public string TemplateName { get; set; }
        public string TemplateDescription { get; set; }
        public bool Sent { get; set; }
        public bool Sending { get; set; }
        public bool SendingFailed { get; set; }
        public bool Scheduled { get; set; }
        public bool SplitTest { get; set; }
        public bool SplitTestPickWinnerScheduled { get; set; }
        public int EmailScheduledRepeatInterval { get; set; }

        public bool IsEmailSent() => Sent;
        public bool IsEmailSending() => Sending;
        public bool IsEmailSendingFailed() => SendingFailed;
        public bool IsEmailScheduled() => Scheduled;
        public bool IsEmailSplitTest() => SplitTest;
        public bool IsSplitTestPickWinnerScheduled() => SplitTestPickWinnerScheduled;

        private EmailStateFilter State =>
            Sent || Sending || SendingFailed ? EmailStateFilter.EmailStateFilterSent
            : SplitTest ? EmailStateFilter.EmailStateFilterSplitTest
            : Scheduled ? EmailStateFilter.EmailStateFilterScheduled
            : EmailStateFilter.EmailStateFilterDraft;

        public void Save()
        {
            ModifiedDate = DateTime.Now;
            if (!All.Contains(this))
            {
                ID = Store.NextId(All.Select(email => email.ID));
                CreatedDate = ModifiedDate;
                All.Add(this);
            }
        }

        public Email CopyAsTemplate(string templateName, string templateDescription)
        {
            return new Email
            {
                Subject = Subject,
                SenderName = SenderName,
                IsTemplate = true,
                TemplateName = templateName,
                TemplateDescription = templateDescription,
                TopFolderId = EmailFolder.EmailsMessageFolderIDMyTemplates
            };
        }

        public static List<Email> GetEmails()
        {
            return All.Where(email => !email.IsTemplate).ToList();
        }

        public static List<Email> GetEmailTemplates()
        {
            return All.Where(email => email.IsTemplate).ToList();
        }

        public static Email GetEmailById(int id)
        {
            return All.FirstOrDefault(email => email.ID == id);
        }

        // Rows startRow..endRow (1-based) of the emails that the arguments select, by modified date.
        public static IEnumerable<Email> GetPagedEmailList(SortFields sortField, Modules.Common.SortDirection sortDirection, string searchText, int startRow, int endRow,
            int folderId, int topFolderId, bool excludeSystemFolders, EmailStateFilter stateFilter)
        {
            return Find(searchText, folderId, topFolderId, excludeSystemFolders, stateFilter)
                .OrderBy(email => email.ModifiedDate).ThenBy(email => email.ID)
                .Skip(startRow - 1).Take(endRow - startRow + 1).ToList();
        }

        public static int GetEmailCountBySearchValueAndFolderId(string searchText, int folderId, int topFolderId, bool excludeSystemFolders, EmailStateFilter stateFilter)
        {
            return Find(searchText, folderId, topFolderId, excludeSystemFolders, stateFilter).Count();
        }

        public static int GetEmailCountByFolderName(string folderName, int topFolderId)
        {
            return All.Count(email => email.TopFolderId == topFolderId && EmailFolder.GetEmailsFolderById(email.FolderId.ToString())?.Name == folderName);
        }

        // Folder -1 and top folder -1 or 0 mean any (templates only where the top folder is theirs, -2).
        private static IEnumerable<Email> Find(string searchText, int folderId, int topFolderId, bool excludeSystemFolders, EmailStateFilter stateFilter)
        {
            return All.Where(email => (topFolderId == EmailFolder.EmailsMessageFolderIDAll || topFolderId == 0 ? !email.IsTemplate : email.TopFolderId == topFolderId)
                && (folderId == EmailFolder.EmailsMessageFolderIDAll || email.FolderId == folderId)
                && !(excludeSystemFolders && EmailFolder.IsSystemFolder(EmailFolder.GetEmailsFolderById(email.FolderId.ToString())))
                && (stateFilter & email.State) != 0
                && (string.IsNullOrEmpty(searchText) || (email.Subject ?? string.Empty).IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }

    public abstract class EmailResendProvider
    {
        public abstract Email CreateResendEmail(Email email);
    }

    // The resend provider of the stand-in: saves a copy of the email as a new draft of its top folder.
    public class DraftCopyResendProvider : EmailResendProvider
    {
        public override Email CreateResendEmail(Email email)
        {
            var drafts = EmailFolder.GetEmailsFoldersByTopFolderId(email.TopFolderId).FirstOrDefault(EmailFolder.IsDraftSystemFolder);
            var copy = new Email { Subject = email.Subject, SenderName = email.SenderName, TopFolderId = email.TopFolderId, FolderId = drafts?.ID ?? 0 };
            copy.Save();
            return copy;
        }
    }
}

namespace Norrovia.EmailMarketing.Flows
{
    public class Flow : IPermissionControlled
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? FolderId { get; set; }

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            return new UnifiedPermissionIdentifier("Marketing/EMAIL/Flows/Flow/" + Id, "Marketing");
        }
    }

    public class FlowFolder : IPermissionControlled
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int? ParentId { get; set; }

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            return new UnifiedPermissionIdentifier("Marketing/EMAIL/Flows/" + Id, "Marketing");
        }
    }
}

namespace Norrovia.EmailMarketing.Services
{
    public static class Flows
    {
        internal static List<Flow> All { get; set; } = new List<Flow>();

        public static Flow GetFlow(int id)
        {
            return All.FirstOrDefault(flow => flow.Id == id);
        }

        public static IEnumerable<Flow> GetTopLevelFlows()
        {
            return All.Where(flow => (flow.FolderId ?? 0) == 0).ToList();
        }

        public static IEnumerable<Flow> GetFlows(int folderId)
        {
            return All.Where(flow => flow.FolderId == folderId).ToList();
        }

        public static void Delete(int id)
        {
            All.RemoveAll(flow => flow.Id == id);
        }
    }

    public static class FlowFolders
    {
        internal static List<FlowFolder> All { get; set; } = new List<FlowFolder>();

        public static FlowFolder GetFolder(int id)
        {
            return All.FirstOrDefault(folder => folder.Id == id);
        }

        public static IEnumerable<FlowFolder> GetTopFolders()
        {
            return All.Where(folder => (folder.ParentId ?? 0) == 0).ToList();
        }

        public static IEnumerable<FlowFolder> GetFolders(int parentId)
        {
            return All.Where(folder => folder.ParentId == parentId).ToList();
        }

        public static void Save(FlowFolder folder)
        {
            if (!All.Contains(folder))
            {
                folder.Id = EmailMarketing.Store.NextId(All.Select(item => item.Id));
                All.Add(folder);
            }
        }

        public static void Delete(int id)
        {
            All.RemoveAll(folder => folder.Id == id);
        }
    }
}

namespace Norrovia.Modules.Common
{
    public enum SortDirection
    {
        Ascending
    }
}

namespace Norrovia.Data
{
    // EmailFolderNode.MakePath sends T-SQL that only SQL Server runs, and no served package runs it. The
    // stand-in has no SQL engine: it keeps the arguments, and answers that one statement, the path of
    // folder {1} of top folder {0}, from the email folders it holds: the folder ids from its level-0
    // ancestor down to it, joined by '/'; null when that top folder holds no such folder.
    public class CommandBuilder
    {
        internal object[] Arguments { get; private set; }

        public static CommandBuilder Create(string sql, params object[] arguments)
        {
            return new CommandBuilder { Arguments = arguments };
        }
    }

    public static class Database
    {
        public static object ExecuteScalar(CommandBuilder command)
        {
            var folder = EmailMarketing.EmailFolder.GetEmailsFolderById(command.Arguments[1].ToString());
            var path = folder?.ID.ToString();
            while (folder != null && folder.ParentId != 0)
            {
                folder = EmailMarketing.EmailFolder.GetEmailsFolderById(folder.ParentId.ToString());
                path = folder?.ID + "/" + path;
            }
            return folder != null && folder.TopFolderID == (int)command.Arguments[0] ? path : null;
        }
    }
}
