// Stand-in for the Norrovia platform, which is not to be had: the Core, SystemTools, Configuration and
// Content.Management types that the Marketing module calls, plain and in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Norrovia.Core.UI;
using Norrovia.Core.UI.Icons;

namespace Norrovia.Core
{
    public static class Converter
    {
        public static int ToInt32(object value)
        {
            return int.TryParse(ToString(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }

        public static bool ToBoolean(object value)
        {
            return bool.TryParse(ToString(value), out var result) ? result : ToInt32(value) != 0;
        }

        public static string ToString(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}

namespace Norrovia.Core.UI
{
    public enum KnownColor
    {
        Default,
        Emerald
    }

    public class Node
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public KnownIcon Icon { get; set; }
        public KnownColor IconColor { get; set; }
        public bool HasNodes { get; set; }
        public bool HasActions { get; set; }
        public IEnumerable<Actions.Action> Actions { get; set; } = Enumerable.Empty<Actions.Action>();
        public Actions.Action DefaultAction { get; set; }
    }
}

namespace Norrovia.Core.UI.Actions
{
    public abstract class Action
    {
        public string Title { get; set; }
        public KnownIcon Icon { get; set; }
    }
}

namespace Norrovia.Core.UI.Icons
{
    public enum KnownIcon
    {
        None, Account, AccountMultiple, All, AngleDoubleRight, ArrowRightVariant, Ban, CallSplit, Clock, Delete,
        DocumentTemplate, Edit, EmailHtml, EmailOutbox, EmailSent, FileDocumentBox, FileType7, Folder, Googleanalytics,
        IconElectronicCampaign, IconEye, IconFile, IconFlow, IconPencilAlt, IconTrash, KnowledgebaseAdd, LeadApproved,
        Lock, Locked, MoveHorizontally, NewsLetter, NoArrows, PageLayoutBody, PencilEditSquare, Phone, Plus, Print,
        Report, Trash, TrashEmptyAlt
    }

    public static class KnownIconInfo
    {
        public static KnownIcon? GetKnownIcon(string name, KnownIcon defaultIcon)
        {
            return Enum.TryParse(name, true, out KnownIcon icon) ? icon : defaultIcon;
        }
    }
}

namespace Norrovia.SystemTools
{
    public static class Translator
    {
        public static string Translate(string text)
        {
            return text;
        }

        public static string Translate(string text, string placeholder, string value)
        {
            return text.Replace(placeholder, value);
        }
    }
}

namespace Norrovia.Configuration
{
    public class SystemConfiguration
    {
        public static SystemConfiguration Instance { get; } = new SystemConfiguration();

        internal Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        public string GetValue(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : string.Empty;
        }
    }
}

namespace Norrovia.Content.Management
{
    public static class Version
    {
        private static readonly System.Version HostVersion = new System.Version(9, 10, 0, 0);

        public static bool HasNorroviaVersion(int major, int minor, int build, int revision)
        {
            return HostVersion >= new System.Version(major, minor, build, revision);
        }
    }
}

namespace Norrovia.Analytics.Model
{
    public static class ModelIdentity
    {
        public const char UniqueIDSeparator = '/';
    }
}
