// Stand-in for the Norrovia platform, which is not to be had: the current user, permissions and licence.
// Admins hold every permission level, other users what the host granted; the licence grants no feature.
using System;
using System.Collections.Generic;
using Norrovia.Security.UserManagement;

namespace Norrovia.Security.UserManagement
{
    public class User
    {
        internal static User Current { get; set; } = new User();

        public bool IsAdmin { get; set; }
        public bool IsAngel { get; set; }

        public static User GetCurrentUser()
        {
            return Current;
        }
    }
}

namespace Norrovia.Security.Permissions
{
    [Flags]
    public enum PermissionLevel
    {
        None = 0,
        Read = 1,
        Edit = 2,
        Create = 4,
        CreateList = 8,
        Delete = 16
    }

    public interface IPermissionControlled
    {
        UnifiedPermissionIdentifier GetPermissionIdentifier();
    }

    public class UnifiedPermissionIdentifier
    {
        public UnifiedPermissionIdentifier(string key, string name)
        {
            Key = key;
            Name = name;
        }

        public string Key { get; }
        public string Name { get; }

        public bool HasPermission(PermissionLevel level)
        {
            var user = User.GetCurrentUser();
            if (user.IsAdmin || user.IsAngel)
            {
                return true;
            }
            return UnifiedPermissionService.Granted.TryGetValue(Key, out var granted) && (granted & level) == level;
        }
    }

    public static class UnifiedPermissionService
    {
        internal static bool NewPermissionsOn { get; set; }
        internal static Dictionary<string, PermissionLevel> Granted { get; set; } = new Dictionary<string, PermissionLevel>();

        public static bool UseNewPermission()
        {
            return NewPermissionsOn;
        }
    }

    public static class PermissionExtensions
    {
        public static bool HasPermission(this IPermissionControlled item, PermissionLevel level)
        {
            return item.GetPermissionIdentifier().HasPermission(level);
        }
    }
}

namespace Norrovia.Security.Licensing
{
    public static class LicenseManager
    {
        // The licence stays in force: the stand-in grants no feature.
        public static bool LicenseHasFeature(string feature)
        {
            return false;
        }
    }
}

namespace Norrovia.Content.Files
{
    public static class Permission
    {
        public static bool HasAccessFunction(string elementType, string elementName)
        {
            return new Security.Permissions.UnifiedPermissionIdentifier(elementType + "/" + elementName, "Marketing").HasPermission(Security.Permissions.PermissionLevel.Read);
        }
    }
}
