// Stand-in for the Norrovia platform, which is not to be had: the admin's navigator, area, node and action
// types that the Marketing module calls. Nodes and actions hold what is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Xml.Linq;
using Newtonsoft.Json;
using Norrovia.Core.UI;
using Norrovia.Management.Actions;
using Norrovia.Security.Permissions;
using Norrovia.Security.UserManagement;
using Action = Norrovia.Core.UI.Actions.Action;

namespace Norrovia.Management
{
    public interface IArea
    {
        string Name { get; }
        string Title { get; }
        string Color { get; }
        string Image { get; }
        string DefaultAction { get; }
        XElement Configuration { get; }
    }

    public interface IAreaContextMenu
    {
        IEnumerable<Action> Actions { get; }
    }

    public interface INavigator
    {
        IEnumerable<Node> GetNodes(string path, IDictionary<string, string> requestParameters);
        IEnumerable<Action> GetActions(string path, IDictionary<string, string> requestParameters);
    }

    public interface INavigatorWithGrid
    {
        GridViewResponse GetItems(string path, IDictionary<string, string> requestParameters);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NavigatorAttribute : Attribute
    {
        public NavigatorAttribute(string name)
        {
        }
    }

    public class GridViewRequest
    {
        public GridViewRequest(IDictionary<string, string> requestParameters)
        {
            requestParameters = requestParameters ?? new Dictionary<string, string>();
            PageIndex = Math.Max(1, Core.Converter.ToInt32(Get(requestParameters, "PageIndex") ?? "1"));
            PageSize = Math.Max(1, Core.Converter.ToInt32(Get(requestParameters, "PageSize") ?? "25"));
            SearchText = Get(requestParameters, "SearchText") ?? string.Empty;
        }

        public int PageIndex { get; }
        public int PageSize { get; }
        public string SearchText { get; }

        private static string Get(IDictionary<string, string> parameters, string key)
        {
            return parameters.TryGetValue(key, out var value) ? value : null;
        }
    }

    public class GridViewResponse
    {
        public int Total { get; set; }
        public int Current { get; set; }
        public IEnumerable<object> Rows { get; set; }
    }

    public static class NavigatorController
    {
        public static string NavigateUrl(string navigatorName, string path = null)
        {
            return "/Admin/Api/Navigators/" + navigatorName + "/Nodes" + (string.IsNullOrEmpty(path) ? "" : "?Path=" + Uri.EscapeDataString(path));
        }

        public static string ItemsUrl(string navigatorName, string nodeId)
        {
            return "/Admin/Api/Navigators/" + navigatorName + "/Items?Path=" + nodeId;
        }
    }

    public static class ManagerHelper
    {
        // <DefaultAction Url="..." /> opens that URL as a screen.
        public static Action CreateActionFromXmlElement(XElement element)
        {
            var url = (string)element.Attribute("Url");
            return string.IsNullOrEmpty(url) ? null : new OpenScreenAction(url);
        }

        public static Action GetPermissionAction(IArea area)
        {
            var identifier = ((IPermissionControlled)area).GetPermissionIdentifier();
            return Common.PermissionNode.PermissionsDialogAction(identifier.Key, identifier.Name);
        }
    }
}

namespace Norrovia.Management.Common
{
    public class PermissionNode : Node
    {
        public PermissionNode(string permissionKey, string navigatorName, bool useNew = false)
        {
            Permissions = new UnifiedPermissionIdentifier(permissionKey, navigatorName);
            UseNew = useNew;
        }

        public PermissionNode(IPermissionControlled item)
        {
            Permissions = item.GetPermissionIdentifier();
            UseNew = UnifiedPermissionService.UseNewPermission();
        }

        public UnifiedPermissionIdentifier Permissions { get; }

        public bool UseNew { get; }

        public bool HasAccess(PermissionLevel level)
        {
            return Permissions.HasPermission(level);
        }

        public IEnumerable<Action> GetPermissionAction(string title = null, bool shouldAppendSeparator = false, bool renewAction = false)
        {
            var action = PermissionsDialogAction(Permissions.Key, Permissions.Name, title);
            if (action == null)
            {
                return Enumerable.Empty<Action>();
            }
            return shouldAppendSeparator || renewAction ? new[] { new SeparatorAction(), action } : new[] { action };
        }

        internal static Action PermissionsDialogAction(string key, string name, string title = null)
        {
            var user = User.GetCurrentUser();
            if (!user.IsAdmin && !user.IsAngel)
            {
                return null;
            }
            return new OpenDialogAction("/Admin/Permissions/Edit?Key=" + Uri.EscapeDataString(key) + "&Name=" + Uri.EscapeDataString(name))
            {
                Title = title ?? SystemTools.Translator.Translate("Permissions"),
                Icon = Core.UI.Icons.KnownIcon.Lock
            };
        }
    }
}

namespace Norrovia.Management.Dashboards
{
    // The host has no dashboards.
    public class DashboardNavigator
    {
        public DashboardNavigator(string navigatorName, bool showDashboards, bool showSharedDashboards)
        {
        }

        public bool IsDashboard(string path)
        {
            return false;
        }

        public bool IsDashboardRootNode(string path)
        {
            return false;
        }

        public IEnumerable<Node> GetNodes(string path, IDictionary<string, string> requestParameters)
        {
            return Enumerable.Empty<Node>();
        }

        public IEnumerable<Action> GetActions(string path, IDictionary<string, string> requestParameters)
        {
            return Enumerable.Empty<Action>();
        }
    }
}

namespace Norrovia.Management.Users.Nodes
{
    public class UserSmartSearchesRootNode : Node
    {
        public UserSmartSearchesRootNode()
        {
            Title = SystemTools.Translator.Translate("User smart searches");
            HasNodes = true;
        }
    }

    public class UserSmartSearchNode : Node
    {
        public UserSmartSearchNode(SmartSearch.SmartSearch smartSearch)
        {
            Title = smartSearch.Name;
        }
    }
}

namespace Norrovia.Management.Actions
{
    public class OpenScreenAction : Action
    {
        public OpenScreenAction(string url)
        {
            Url = url;
        }

        public string Url { get; }
        public string[] Ancestors { get; set; }
    }

    public class OpenChildNodesScreenAction : Action
    {
        public OpenChildNodesScreenAction(string navigatorName, string nodeId, string title)
        {
            NodeId = nodeId;
            Title = title;
        }

        public string NodeId { get; }
    }

    public class OpenDialogAction : Action
    {
        public OpenDialogAction(string url)
        {
            Url = url;
        }

        public string Url { get; }
        public Action OnSubmitted { get; set; }
    }

    public class ConfirmMessageAction : Action
    {
        public ConfirmMessageAction(string message)
        {
        }

        public Action OnConfirm { get; set; }
    }

    public class AjaxAction : Action
    {
        public string Url { get; set; }
        public string RequestType { get; set; }
        public object Parameters { get; set; }
        public Action OnSuccess { get; set; }
        public Action OnFail { get; set; }
        public bool ShowError { get; set; }
    }

    public class RefreshNavigatorNodeAction : Action
    {
        public RefreshNavigatorNodeAction(string navigatorName, string nodeId)
        {
        }

        public string ChildNodeToSelect { get; set; }
        public bool ForceExpandNode { get; set; }
        public bool ExecuteActionBySelect { get; set; }
    }

    public class JavaScriptFunctionAction : Action
    {
        public string Function { get; set; }
    }

    public class SeparatorAction : Action
    {
    }

    public class CompositeAction : Action
    {
        public CompositeAction(params Action[] actions)
        {
            Actions = actions;
        }

        public Action[] Actions { get; }
    }

    public class SetValueAction : Action
    {
        public SetValueAction()
        {
        }

        public SetValueAction(string target, string value)
        {
            Target = target;
        }

        public string Target { get; set; }
    }

    public class GridDataSourceUpdateAction : Action
    {
        public GridDataSourceUpdateAction(string gridId, string url)
        {
        }
    }

    public class GridFetchAction : Action
    {
        public GridFetchAction(string gridId)
        {
        }
    }

    public class ElementHideAction : Action
    {
        public ElementHideAction(string selector)
        {
        }
    }

    public class ElementShowAction : Action
    {
        public ElementShowAction(string selector)
        {
        }
    }

    // Closes the modal dialog: writes the event name and the model as JSON.
    public class ModalActionResult : ActionResult
    {
        public ModalActionResult(string eventName, object model)
        {
            EventName = eventName;
            Model = model;
        }

        public string EventName { get; }
        public object Model { get; }

        public override void ExecuteResult(ControllerContext context)
        {
            context.HttpContext.Response.Write(JsonConvert.SerializeObject(new { Event = EventName, Model }));
        }
    }
}
