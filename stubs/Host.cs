// Stand-in for the Norrovia platform, which is not to be had: the host's data (a JSON document: current
// user, settings, permissions, email data, flows, profiles, lead states, smart searches) and its Files folder.
using System.Collections.Generic;
using Newtonsoft.Json;
using Norrovia.Analytics.Configuration;
using Norrovia.Analytics.Profiles;
using Norrovia.Configuration;
using Norrovia.EmailMarketing;
using Norrovia.EmailMarketing.Flows;
using Norrovia.Security.Permissions;
using Norrovia.Security.UserManagement;

namespace Norrovia
{
    public static class Host
    {
        public static string FilesFolder { get; set; }

        // Replaces all the data that the stand-in holds.
        public static void Load(string json)
        {
            var data = JsonConvert.DeserializeObject<HostData>(json);
            User.Current = data.User ?? new User();
            SystemConfiguration.Instance.Values = data.Settings ?? new Dictionary<string, string>();
            UnifiedPermissionService.NewPermissionsOn = data.UseNewPermission;
            UnifiedPermissionService.Granted = data.Permissions ?? new Dictionary<string, PermissionLevel>();
            TopFolder.All = data.TopFolders ?? new List<TopFolder>();
            EmailFolder.All = data.EmailFolders ?? new List<EmailFolder>();
            Email.All = data.Emails ?? new List<Email>();
            EmailMarketing.Services.FlowFolders.All = data.FlowFolders ?? new List<FlowFolder>();
            EmailMarketing.Services.Flows.All = data.Flows ?? new List<Flow>();
            Profile.All = data.Profiles ?? new List<Profile>();
            GlobalConfiguration.LeadsSettings = new LeadsConfiguration { LeadStates = data.LeadStates };
            SmartSearch.SmartSearch.All = data.SmartSearches ?? new List<SmartSearch.SmartSearch>();
        }

        private class HostData
        {
            public User User { get; set; }
            public Dictionary<string, string> Settings { get; set; }
            public bool UseNewPermission { get; set; }
            public Dictionary<string, PermissionLevel> Permissions { get; set; }
            public List<TopFolder> TopFolders { get; set; }
            public List<EmailFolder> EmailFolders { get; set; }
            public List<Email> Emails { get; set; }
            public List<FlowFolder> FlowFolders { get; set; }
            public List<Flow> Flows { get; set; }
            public List<Profile> Profiles { get; set; }
            public List<string> LeadStates { get; set; }
            public List<SmartSearch.SmartSearch> SmartSearches { get; set; }
        }
    }
}
