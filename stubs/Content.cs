// Stand-in for the Norrovia platform, which is not to be had: the Files folder (a real directory that the
// host sets), marketing reports, profiles, lead states, smart searches and add-ins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norrovia.Content.Files.Information;
using Norrovia.Security.Permissions;

namespace Norrovia.Content.Files
{
    public static class FilesAndFolders
    {
        internal static string FullPath(string path)
        {
            return Path.Combine(Host.FilesFolder, path.Replace('\\', '/').TrimStart('/'));
        }

        public static OperationReport MakeFolder(string parentPath, string name)
        {
            var parent = FullPath(parentPath);
            var folder = Path.Combine(parent, name);
            if (!Directory.Exists(parent))
            {
                return OperationReport.Failed("The folder '" + parentPath + "' was not found.");
            }
            if (Directory.Exists(folder))
            {
                return OperationReport.Failed("The folder '" + name + "' already exists.");
            }
            Directory.CreateDirectory(folder);
            return new OperationReport { OperationSucceeded = true };
        }

        public static OperationReport RenameFolder(string sourcePath, string targetPath)
        {
            var source = FullPath(sourcePath);
            var target = FullPath(targetPath);
            if (!Directory.Exists(source))
            {
                return OperationReport.Failed("The folder '" + sourcePath + "' was not found.");
            }
            if (Directory.Exists(target))
            {
                return OperationReport.Failed("The folder '" + targetPath + "' already exists.");
            }
            Directory.Move(source, target);
            return new OperationReport { OperationSucceeded = true };
        }
    }
}

namespace Norrovia.Content.Files.Information
{
    public class OperationMessage
    {
        public string MessageText { get; set; }
    }

    public class OperationReport
    {
        public bool OperationSucceeded { get; set; }
        public List<OperationMessage> Messages { get; } = new List<OperationMessage>();

        internal static OperationReport Failed(string message)
        {
            var report = new OperationReport();
            report.Messages.Add(new OperationMessage { MessageText = message });
            return report;
        }
    }
}

namespace Norrovia.Tracking.Reporting
{
    public class Report
    {
        public string Name { get; set; }
        public string Icon { get; set; }
    }

    // The sub-folders and *.xml report files of <Files>/System/OMC/Marketing reports/<path>.
    public class ReportService
    {
        private readonly string folder;

        public ReportService(string path)
        {
            folder = Content.Files.FilesAndFolders.FullPath(Path.Combine("System/OMC/Marketing reports", path ?? string.Empty));
        }

        public IEnumerable<string> GetSubFolders()
        {
            return Directory.Exists(folder) ? Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(name => name).ToList() : new List<string>();
        }

        public IEnumerable<Report> GetAll()
        {
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, "*.xml").Select(file => new Report { Name = Path.GetFileName(file) }).OrderBy(report => report.Name).ToList()
                : new List<Report>();
        }
    }
}

namespace Norrovia.Analytics.Profiles
{
    public class ProfileRecognition
    {
        public List<int> Points { get; set; } = new List<int>();

        public int CalculateTotalPoints()
        {
            return Points.Sum();
        }
    }

    public class Profile : IPermissionControlled
    {
        internal static List<Profile> All { get; set; } = new List<Profile>();

        public string ID { get; set; }
        public string UniqueID { get; set; }
        public string Label { get; set; }
        public ProfileRecognition Recognition { get; set; }

        // A profile's name is its ID.
        public static Profile GetProfileByName(string name)
        {
            return All.FirstOrDefault(profile => profile.ID == name);
        }

        public static IEnumerable<Profile> GetProfiles(bool useCache)
        {
            return All.ToList();
        }

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            return new UnifiedPermissionIdentifier("Marketing/Profiles/" + ID, "Marketing");
        }
    }
}

namespace Norrovia.Analytics.Configuration
{
    public class LeadsConfiguration
    {
        public List<string> LeadStates { get; set; }
    }

    public class GlobalConfiguration
    {
        internal static LeadsConfiguration LeadsSettings { get; set; }

        public LeadsConfiguration Leads { get; private set; }

        public static GlobalConfiguration Open()
        {
            return new GlobalConfiguration { Leads = LeadsSettings };
        }
    }
}

namespace Norrovia.SmartSearch
{
    public class SmartSearch
    {
        internal static List<SmartSearch> All { get; set; } = new List<SmartSearch>();

        public Guid ID { get; set; }
        public string Name { get; set; }
        public string DataProvider { get; set; }

        public static IEnumerable<SmartSearch> GetSmartSearchesByDataProvider(string dataProvider, bool useCache)
        {
            return All.Where(smartSearch => smartSearch.DataProvider == dataProvider).ToList();
        }
    }

    public static class SmartSearchManager
    {
        public static SmartSearch GetSmartSearchById(Guid id)
        {
            return SmartSearch.All.FirstOrDefault(smartSearch => smartSearch.ID == id);
        }
    }
}

namespace Norrovia.Extensibility.AddIns
{
    public static class AddInManager
    {
        // Creates the named add-in type from the loaded assemblies.
        public static object CreateAddInInstance(string typeName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(item => item != null);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
