/*
 * Describes the top node of marketing reports and holds helpers shared by its folder and report
 * nodes. These are builders for the create folder and create report actions, the child check
 * against ReportService, and the Id scheme for every report node. The root's menu offers the two
 * create actions only with CreateList access, followed by the base permission actions.
 */
using System.Collections.Generic;
using System.Linq;
using Norrovia.Core;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using Norrovia.Security.Permissions;
using Norrovia.SystemTools;
using Norrovia.Tracking.Reporting;
using System.Web;

namespace Norrovia.Management.Marketing.Nodes.Reports
{
    public class ReportRootNode : PermissionNode
    {
        private static readonly string PermissionId = "Marketing/REPORT";

        public ReportRootNode() : base(PermissionId, "Marketing", true)
        {
            string title = Translator.Translate("Reports");

            // With both parts empty, GetReportNodeId returns the plain REPORT Id for the root.
            Id = GetReportNodeId(string.Empty, string.Empty);
            Title = title;
            Icon = Core.UI.Icons.KnownIcon.Googleanalytics;
            HasNodes = CheckChildren(string.Empty);
            Actions = GetActions();
            HasActions = Actions.Any();

            DefaultAction = new OpenChildNodesScreenAction("Marketing", Id, title);
        }

        private IEnumerable<Action> GetActions()
        {
            List<Action> actions = new List<Action>();

            // renewAction turns on only together with the create actions.
            bool renewAction = false;

            if (HasAccess(PermissionLevel.CreateList))
            {
                renewAction = true;
                actions.AddRange(new Action[]
                {
                    CreateFolderAction(this.Id, string.Empty),
                    CreateReportAction(this.Id, string.Empty)
                });
            }

            actions.AddRange(base.GetPermissionAction(renewAction: renewAction));

            return actions;
        }

        /// <summary>
        /// nodeId names the node that is refreshed and expanded after the dialog is submitted, and
        /// path names the folder the new folder goes into; the root passes an empty path.
        /// </summary>
        internal static Action CreateFolderAction(string nodeId, string path)
        {
            return new OpenDialogAction("/Admin/Marketing/Dialogs/Reports/CreateFolder?folder=" + HttpUtility.UrlEncode(path))
            {
                Title = Translator.Translate("Create new folder"),
                Icon = Core.UI.Icons.KnownIcon.Plus,
                OnSubmitted = new RefreshNavigatorNodeAction("Marketing", nodeId)
                {
                    ForceExpandNode = true,
                    ChildNodeToSelect = "{NodeId}",
                    ExecuteActionBySelect = true
                }
            };
        }

        /// <summary>
        /// Opens the report editor with only a folder in the query and no report name, unlike the
        /// edit action in ReportNode.
        /// </summary>
        internal static Action CreateReportAction(string nodeId, string path)
        {
            return new OpenScreenAction("/Admin/Module/OMC/Reports/EditReport.aspx?folder=" + HttpUtility.UrlEncode(path))
            {
                Title = Translator.Translate("Create new report"),
                Icon = Core.UI.Icons.KnownIcon.Plus
            };
        }

        internal static bool CheckChildren(string path)
        {
            ReportService reportService = new ReportService(path);

            // Subfolders are checked first, and GetAll runs only when there are none; either one
            // being non-empty makes the node expandable.
            return reportService.GetSubFolders().Any() || reportService.GetAll().Any();
        }

        public static string GetReportNodeId(string path, string name)
        {
            // Ids come from MarketingNavigator.GetNodeIdFromPath applied to REPORT followed by
            // path and name through MakePath; REPORT is used alone only when both parts are null
            // or empty.
            if (string.IsNullOrEmpty(path) && string.IsNullOrEmpty(name))
            {
                return MarketingNavigator.GetNodeIdFromPath("REPORT");
            }
            else
            {
                return MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("REPORT", path, name));
            }
        }
    }
}
