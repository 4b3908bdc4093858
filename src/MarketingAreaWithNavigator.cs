/*
 * Describes the Marketing area of the backend navigation with display properties, a default URL, a
 * permission identifier and a context action list. DefaultAction and Actions are filled lazily on
 * first read unless a value was set. DefaultAction reads the DefaultAction element of
 * Configuration, so Configuration must be assigned before that first read.
 */
using Norrovia.Core.UI.Actions;
using Norrovia.Management.Actions;
using Norrovia.Security.Permissions;
using Norrovia.Security.UserManagement;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Norrovia.Management.Marketing
{
    public class MarketingAreaWithNavigator : MarketingNavigator, IArea, IAreaContextMenu, IPermissionControlled
    {
        private string defaultAction;
        private const string PermissionName = "BackendLeftMenu";
        private UnifiedPermissionIdentifier _permissionIdentifier;
        private IEnumerable<Norrovia.Core.UI.Actions.Action> actions;

        public XElement Configuration { get; set; }

        #region IArea

        public string Color { get; set; } = "teal";

        public string DefaultAction { get
            {
                // An empty string set through the setter counts as unset, so the URL is rebuilt
                // from Configuration and then cached.
                if (string.IsNullOrEmpty(this.defaultAction))
                {
                    this.defaultAction = BuildDefaultActionUrl();
                }
                return this.defaultAction;
            }
            set
            {
                this.defaultAction = value;
            }
        }

        private string BuildDefaultActionUrl()
        {
            string url = null;
            // Configuration must be non-null here; a missing DefaultAction element just leads to
            // the fallback URL.
            XElement action = this.Configuration.Element("DefaultAction");
            if (action != null)
            {
                // Only an OpenScreenAction supplies a URL; any other action type, or one with an
                // empty Url, ends at the blank page.
                var openScreenAction = ManagerHelper.CreateActionFromXmlElement(action) as OpenScreenAction;
                if (openScreenAction != null)
                {
                    url = openScreenAction.Url;
                }
            }
            if (string.IsNullOrEmpty(url))
            {
                url = "/Admin/Blank.aspx";
            }
            return url;
        }

        public string Image { get; set; } = "equalizer";

        public string Name { get; set; } = "Marketing";

        public string Title { get; set; } = "Marketing";

        public UnifiedPermissionIdentifier GetPermissionIdentifier()
        {
            string areaName = Norrovia.Core.Converter.ToString(this.Name);

            // The cached identifier is reused while its Key matches the current Name, ignoring
            // case; renaming Name to "Sales" creates a new one.
            if (_permissionIdentifier == null || !_permissionIdentifier.Key.Equals(areaName, System.StringComparison.OrdinalIgnoreCase))
            {
                _permissionIdentifier = new UnifiedPermissionIdentifier(areaName, PermissionName);
            }

            return _permissionIdentifier;
        }

        public IPermissionControlled GetParent()
        {
            // Returning null makes the area a top-level permission with nothing above it.
            return null;
        }

        public IEnumerable<Norrovia.Core.UI.Actions.Action> Actions
        {
            get
            {
                // Built once; if ManagerHelper returns no permission action, an empty list is
                // cached and it is not asked again.
                if (this.actions == null)
                {
                    List<Norrovia.Core.UI.Actions.Action> actions = new List<Norrovia.Core.UI.Actions.Action>();

                    var permissionAction = ManagerHelper.GetPermissionAction(this);
                    if (permissionAction != null)
                    {
                        actions.Add(permissionAction);
                    }
                    this.actions = actions;
                }

                return this.actions;
            }
            set
            {
                this.actions = value;
            }
        }
        #endregion
    }
}
