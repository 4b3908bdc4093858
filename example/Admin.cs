// The admin's part of the example: the Marketing area and navigator, and the dialog URLs routed to the
// module's MVC controllers by their [RouteArea], [RoutePrefix] and [Route] attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Xml.Linq;
using Newtonsoft.Json;
using Norrovia.AspNet.Views;
using Norrovia.Management.Actions;
using Action = Norrovia.Core.UI.Actions.Action;

namespace Norrovia.Management.Marketing.Example
{
    /// <summary>
    /// Turns command lines into calls on the Marketing area or into requests run through MVC, and
    /// gives back the result as text. The constructor sets up process-wide state first: the host
    /// data, the MVC view engines and the route table. Run then sends each command to Nodes,
    /// Actions, Items, DescribeArea or Request. Request serves each call from a fresh in-memory
    /// context (the nested Admin* classes) whose response output becomes the returned text.
    /// </summary>
    public class Admin
    {
        /// <summary>
        /// Filled once by the constructor with the attribute routes of the module's controllers.
        /// Request matches URLs only against this collection and never against the global
        /// RouteTable.Routes.
        /// </summary>
        private readonly RouteCollection routes = new RouteCollection();

        public Admin(string hostData, string filesFolder, XElement configuration)
        {
            // Host is loaded and given its files folder before the area is created. The stub
            // FilesAndFolders resolves every path under Host.FilesFolder, so file lookups depend
            // on this step.
            Host.Load(hostData);
            Host.FilesFolder = filesFolder;
            Area = new MarketingAreaWithNavigator { Configuration = configuration };
            // ViewEngines.Engines is static, so this change holds for the whole process. After it,
            // a view is found only as a method of the <Name>Views class matching the controller.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new ElementViewEngine());
            // The web server finds the controllers in the bin folder; here they are the module's.
            var controllerTypes = typeof(MarketingNavigator).Assembly.GetTypes().Where(type => typeof(IController).IsAssignableFrom(type) && !type.IsAbstract).ToList();
            // The mapper type is found by name and its static MapAttributeRoutes overload is
            // called with the explicit type list. If the loaded MVC assembly lacks that type or
            // overload, GetType or GetMethod returns null and the constructor throws a
            // NullReferenceException.
            typeof(Controller).Assembly.GetType("System.Web.Mvc.Routing.AttributeRoutingMapper")
                .GetMethod("MapAttributeRoutes", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(RouteCollection), typeof(IEnumerable<Type>) }, null)
                .Invoke(null, new object[] { routes, controllerTypes });
        }

        public MarketingAreaWithNavigator Area { get; }

        public string Run(string commandLine)
        {
            // The line is split into at most four words, and the fourth keeps the rest of the
            // line, spaces included. For example, "items /a 2 red shoes" gives ["items", "/a",
            // "2", "red shoes"], so a search text may hold spaces. A blank line leaves words
            // empty, and words[0] then throws; Program skips blank lines before calling Run.
            var words = commandLine.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            // Returns null when the line has fewer words than index + 1, which lets each command
            // treat a missing argument as left out.
            string Word(int index) => words.Length > index ? words[index] : null;
            // A PATH or URL left out is the root, as for nodes.
            var target = Word(1) ?? "/";
            // Commands are matched case-sensitively; any other first word gives an "unknown
            // command" line.
            switch (words[0])
            {
                case "area":
                    return DescribeArea();
                case "nodes":
                    return Nodes(target, Word(2));
                case "actions":
                    return Actions(target);
                case "items":
                    return Items(target, Word(2), Word(3));
                case "get":
                    return Request("GET", target, null);
                case "post":
                    // The form is the third word, URL-encoded, as in "post /x a=1&b=2". Text after
                    // a further space goes to the fourth word and is not sent.
                    return Request("POST", target, Word(2));
                default:
                    return "unknown command: " + words[0] + "\n";
            }
        }

        private string DescribeArea()
        {
            IArea area = Area;
            var text = new StringBuilder();
            // Name, title, colour, image and default action are read through IArea, and the
            // permission key through the area itself. One line per context-menu action follows.
            text.AppendLine($"{area.Name} | {area.Title} | {area.Color} | {area.Image} | {area.DefaultAction} | {Area.GetPermissionIdentifier().Key}");
            foreach (var action in ((IAreaContextMenu)Area).Actions)
            {
                text.AppendLine(Describe(action));
            }
            return text.ToString();
        }

        public string Nodes(string path, string selectMode)
        {
            var parameters = new Dictionary<string, string>();
            if (selectMode != null)
            {
                parameters["SelectMode"] = selectMode;
            }
            var text = new StringBuilder();
            // The root "/" is passed as a null node id. Each line holds the node's path, its
            // title, "+" if it has child nodes or "-" if not, and the target of its default
            // action.
            foreach (var node in Area.GetNodes(MarketingNavigator.GetNodeIdFromPath(path == "/" ? null : path), parameters))
            {
                text.AppendLine($"{MarketingNavigator.GetPathFromNodeId(node.Id)} | {node.Title} | {(node.HasNodes ? "+" : "-")} | {Target(node.DefaultAction)}");
            }
            return text.ToString();
        }

        public string Actions(string path)
        {
            var text = new StringBuilder();
            // Unlike Nodes, the path is passed to GetNodeIdFromPath as it stands, even when it is
            // "/".
            var nodeId = MarketingNavigator.GetNodeIdFromPath(path);
            foreach (var action in Area.GetActions(nodeId, null))
            {
                // Puts the node id in place of any "{Id}" placeholder in the line, so a printed
                // URL can be used directly with get or post.
                text.AppendLine(Describe(action).Replace("{Id}", nodeId));
            }
            return text.ToString();
        }

        public string Items(string path, string page, string search)
        {
            // A missing page defaults to "1" and a missing search to the empty string.
            var parameters = new Dictionary<string, string> { { "PageIndex", page ?? "1" }, { "SearchText", search ?? string.Empty } };
            var response = Area.GetItems(MarketingNavigator.GetNodeIdFromPath(path), parameters);
            // A null response means the node has no grid.
            if (response == null)
            {
                return "no grid\n";
            }
            var text = new StringBuilder();
            text.AppendLine("total " + response.Total);
            foreach (var row in response.Rows)
            {
                // Each row is written as one line of JSON, after the total count.
                text.AppendLine(JsonConvert.SerializeObject(row));
            }
            return text.ToString();
        }

        private static string Describe(Action action)
        {
            return $"{action.GetType().Name} | {action.Title} | {Target(action)}";
        }

        /// <summary>
        /// Returns the text a command would need to follow the action. Confirm actions recurse into
        /// their OnConfirm action, and composites join their parts with ", ". For example, a
        /// confirm over a composite of two dialogs prints both dialog URLs. A null action, or any
        /// type not listed, matches only default and gives the empty string.
        /// </summary>
        private static string Target(Action action)
        {
            switch (action)
            {
                case OpenScreenAction screen:
                    return screen.Url;
                case OpenDialogAction dialog:
                    return dialog.Url;
                case OpenChildNodesScreenAction childNodes:
                    return "nodes " + MarketingNavigator.GetPathFromNodeId(childNodes.NodeId);
                case AjaxAction ajax:
                    return ajax.Url + " " + JsonConvert.SerializeObject(ajax.Parameters);
                case ConfirmMessageAction confirm:
                    return Target(confirm.OnConfirm);
                case CompositeAction composite:
                    return string.Join(", ", composite.Actions.Select(Target));
                case JavaScriptFunctionAction script:
                    return script.Function;
                default:
                    return string.Empty;
            }
        }

        // Runs the URL through MVC as the admin's web server does, and gives back what the result wrote.
        public string Request(string method, string url, string form)
        {
            // A null form, as for get, becomes an empty collection. The query string is parsed
            // from the URL by AdminHttpRequest.
            var context = new AdminHttpContext(method, url, HttpUtility.ParseQueryString(form ?? string.Empty));
            var routeData = routes.GetRouteData(context);
            if (routeData == null)
            {
                // No route matched, so no controller is created.
                return "404 " + url + "\n";
            }
            var requestContext = new RequestContext(context, routeData);
            // An attribute route names its controller: the factory takes it from the route's match.
            var controller = ControllerBuilder.Current.GetControllerFactory().CreateController(requestContext, "Marketing");
            try
            {
                // Exceptions from the action or from view rendering become a status 500 line.
                // GetBaseException unwraps them, so the message comes from the innermost
                // exception, for example the one a view method threw inside MethodInfo.Invoke.
                controller.Execute(requestContext);
            }
            catch (Exception exception)
            {
                return "status 500 " + exception.GetBaseException().Message + "\n";
            }
            // This cast holds because AdminHttpContext always creates an AdminHttpResponse. A
            // status line is written only when the code is not 200; for example, a 302 gives
            // "status 302 <description>" before any output.
            var response = (AdminHttpResponse)context.Response;
            return (response.StatusCode == 200 ? string.Empty : "status " + response.StatusCode + " " + response.StatusDescription + "\n") + response.Output + "\n";
        }

        /// <summary>
        /// Created fresh for each request, so nothing carries over between commands. Session is
        /// null, User starts null, and Items is an empty Hashtable.
        /// </summary>
        private class AdminHttpContext : HttpContextBase
        {
            private readonly HttpRequestBase request;
            private readonly HttpResponseBase response = new AdminHttpResponse();
            private readonly IDictionary items = new Hashtable();

            public AdminHttpContext(string method, string url, NameValueCollection form)
            {
                request = new AdminHttpRequest(method, url, form);
            }

            public override HttpRequestBase Request => request;
            public override HttpResponseBase Response => response;
            public override IDictionary Items => items;
            public override HttpSessionStateBase Session => null;
            public override System.Security.Principal.IPrincipal User { get; set; }
        }

        /// <summary>
        /// Splits the URL at its first '?': "/Admin/Marketing/X?id=3" gives path
        /// "/Admin/Marketing/X" and a query with id=3. Routing reads the path through
        /// AppRelativeCurrentExecutionFilePath and PathInfo, so the URL must begin with "/".
        /// </summary>
        private class AdminHttpRequest : HttpRequestBase
        {
            private readonly string method;
            private readonly string path;
            private readonly NameValueCollection query;
            private readonly NameValueCollection form;

            public AdminHttpRequest(string method, string url, NameValueCollection form)
            {
                var parts = url.Split(new[] { '?' }, 2);
                this.method = method;
                path = parts[0];
                query = HttpUtility.ParseQueryString(parts.Length > 1 ? parts[1] : string.Empty);
                this.form = form;
            }

            public override string HttpMethod => method;
            public override string AppRelativeCurrentExecutionFilePath => "~" + path;
            public override string PathInfo => string.Empty;
            public override string Path => path;
            public override NameValueCollection QueryString => query;
            public override NameValueCollection Form => form;
            /// <summary>
            /// Looks in the query string first and then the form, so a key present in both takes
            /// its value from the query.
            /// </summary>
            public override string this[string key] => query[key] ?? form[key];
            /// <summary>
            /// The content type is fixed and assignments to it are dropped.
            /// </summary>
            public override string ContentType { get => "application/x-www-form-urlencoded"; set { } }
            /// <summary>
            /// Forwards to this request's own form, query string and indexer, with no checks added.
            /// </summary>
            public override UnvalidatedRequestValuesBase Unvalidated => new AdminUnvalidatedValues(this);
            public override HttpFileCollectionBase Files { get; } = new NoFiles();
            public override NameValueCollection Headers { get; } = new NameValueCollection();
            public override HttpCookieCollection Cookies { get; } = new HttpCookieCollection();
            /// <summary>
            /// Empty on purpose: no input validation runs.
            /// </summary>
            public override void ValidateInput()
            {
            }
        }

        private class AdminUnvalidatedValues : UnvalidatedRequestValuesBase
        {
            private readonly HttpRequestBase request;

            public AdminUnvalidatedValues(HttpRequestBase request)
            {
                this.request = request;
            }

            public override NameValueCollection Form => request.Form;
            public override NameValueCollection QueryString => request.QueryString;
            public override string this[string field] => request[field];
        }

        /// <summary>
        /// A file collection with no entries: Count is 0 and AllKeys is empty.
        /// </summary>
        private class NoFiles : HttpFileCollectionBase
        {
            public override int Count => 0;
            public override string[] AllKeys => new string[0];
        }

        /// <summary>
        /// All writes, whether through Write or through Output, go to one StringWriter, which
        /// Request reads after the controller has run. The setter on Output ignores its value.
        /// StatusCode starts at 200, so Request adds no status line unless the controller changes
        /// it.
        /// </summary>
        private class AdminHttpResponse : HttpResponseBase
        {
            private readonly StringWriter output = new StringWriter();

            public override TextWriter Output { get => output; set { } }
            public override int StatusCode { get; set; } = 200;
            public override string StatusDescription { get; set; }
            public override string ContentType { get; set; }
            public override Encoding ContentEncoding { get; set; }
            public override void Write(string text) => output.Write(text);
        }
    }
}
