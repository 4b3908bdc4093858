/*
 * Describes one report file as a leaf node inside a report folder. Unlike the folder and root
 * nodes, it derives from Core.UI.Node and adds view, edit and delete actions with no access check,
 * so HasActions is always true. Its Id comes from ReportRootNode.GetReportNodeId using the full
 * file name, extension included.
 */
using System.Collections.Generic;
using System.Web;
using Norrovia.Core.UI.Actions;
using Norrovia.Management.Actions;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;

namespace Norrovia.Management.Marketing.Nodes.Reports
{
    public class ReportNode : Core.UI.Node
    {
        public ReportNode(string path, string name)
        {
            // The display title drops the last extension: Sales.xml shows as Sales and a.b.c shows
            // as a.b. The index must be above zero, so a name with no dot, or whose only dot is at
            // the start such as .xml, keeps its full text.
            var extensionIndex = name.LastIndexOf('.');
            var title = extensionIndex > 0 ? name.Substring(0, extensionIndex) : name;

            Id = ReportRootNode.GetReportNodeId(path, name);
            Title = title;
            Actions = GetActions(path, name);
            HasActions = true;
            Icon = Core.UI.Icons.KnownIcon.FileDocumentBox;

            // Selecting the node opens the same view screen as the View report action, with the
            // folder and report name URL encoded.
            DefaultAction = new OpenScreenAction("/Admin/Module/OMC/Reports/ViewReport.aspx?folder=" + HttpUtility.UrlEncode(path) + "&report=" + HttpUtility.UrlEncode(name));
        }

        private IEnumerable<Action> GetActions(string path, string name)
        {
            List<Action> actions = new List<Action>();

            actions.Add(new OpenScreenAction("/Admin/Module/OMC/Reports/ViewReport.aspx?folder=" + HttpUtility.UrlEncode(path) + "&report=" + HttpUtility.UrlEncode(name))
            {
                Title = Translator.Translate("View report"),
                Icon = Core.UI.Icons.KnownIcon.PageLayoutBody
            });
            actions.Add(new OpenScreenAction("/Admin/Module/OMC/Reports/EditReport.aspx?folder=" + HttpUtility.UrlEncode(path) + "&report=" + HttpUtility.UrlEncode(name))
            {
                Title = Translator.Translate("Edit report"),
                Icon = Core.UI.Icons.KnownIcon.Edit
            });
            actions.Add(new SeparatorAction());
            actions.Add(DeleteReportAction(path, name));

            return actions;
        }

        /// <summary>
        /// The file is deleted through the file manager at its location under /System/OMC/Marketing
        /// reports. On success the containing folder is refreshed and the blank admin page opens in
        /// place of the report; on failure only the refresh runs.
        /// </summary>
        public static Core.UI.Actions.Action DeleteReportAction(string path, string name)
        {
            string message = Translator.Translate("Are you sure you want to delete %%?", "%%", name);
            string parentNodeId = ReportRootNode.GetReportNodeId(path, string.Empty);
            RefreshNavigatorNodeAction refreshAction = new RefreshNavigatorNodeAction("Marketing", parentNodeId)
            {
                ChildNodeToSelect = parentNodeId,
                ForceExpandNode = true,
                ExecuteActionBySelect = true
            };

            ConfirmMessageAction confirmAction = new ConfirmMessageAction(message)
            {
                Title = "Delete report",
                Icon = Core.UI.Icons.KnownIcon.Delete,
                OnConfirm = new AjaxAction
                {
                    Url = "/Admin/Filemanager/Browser/FileSystem.aspx",
                    Parameters = new
                    {
                        delete = MarketingNavigator.MakePath("/System/OMC/Marketing reports", path, name)
                    },
                    OnSuccess = new CompositeAction(refreshAction, new OpenScreenAction("/Admin/Blank.aspx")),
                    OnFail = refreshAction,
                    ShowError = true
                }
            };

            return confirmAction;
        }
    }
}
