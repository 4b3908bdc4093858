/*
 * Serves the Marketing area's navigation tree. GetNodes, GetActions and GetItems each take a node
 * id that is the Base64 form of a UTF-8 path, decode it, and route on the path's first fragment to
 * the embedded dashboard navigator or to the reports, email marketing, leads, profiles, SMS,
 * split-test, insights or comments handling. GetNodes returns child nodes, which an optional
 * SelectMode request parameter can narrow by MarketingNodeType flags; under the unified permission
 * model the children are also filtered to those the user may read. GetActions returns the actions
 * of the node a path names, and GetItems returns a paged email grid. Paths are built and split
 * only through MakePath, SplitPathToFragments and GetParentPath. Listing the email root can write
 * data: when no top folders exist, a default one is created and all emails and folders are moved
 * into it.
 */
using Norrovia.Analytics.Configuration;
using Norrovia.Analytics.Profiles;
using Norrovia.Configuration;
using Norrovia.Content.Files;
using Norrovia.Content.Management;
using Norrovia.Core;
using Norrovia.Core.UI;
using Norrovia.Core.UI.Actions;
using Norrovia.Core.UI.Icons;
using Norrovia.EmailMarketing;
using Norrovia.EmailMarketing.Flows;
using Norrovia.Management.Common;
using Norrovia.Management.Dashboards;
using Norrovia.Management.Marketing.Nodes;
using Norrovia.Management.Marketing.Nodes.EmailMarketing;
using Norrovia.Management.Marketing.Nodes.Leads;
using Norrovia.Management.Marketing.Nodes.Profiles;
using Norrovia.Management.Marketing.Nodes.Reports;
using Norrovia.Management.Marketing.Nodes.Sms;
using Norrovia.Security.Licensing;
using Norrovia.Security.Permissions;
using Norrovia.Security.UserManagement;
using Norrovia.SmartSearch;
using Norrovia.SystemTools;
using Norrovia.Tracking.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Action = Norrovia.Core.UI.Actions.Action;
using Version = Norrovia.Content.Management.Version;

namespace Norrovia.Management.Marketing
{
    /// <summary>
    /// Registered under SystemName and serves both the tree interface (GetNodes, GetActions) and
    /// the grid interface (GetItems); dashboard paths are handed to one DashboardNavigator held by
    /// each instance before any marketing routing happens.
    /// </summary>
    [NavigatorAttribute(SystemName)]
    public class MarketingNavigator : INavigator, INavigatorWithGrid
    {
        /// <summary>
        /// Evaluated once when the type is initialised, so the 9.5 and 9.8 gates that use these
        /// flags stay fixed for the life of the process; the 9.10 check in GetRootNodes, by
        /// contrast, is evaluated on every call.
        /// </summary>
        internal static readonly bool IsNorrovia95OrGreater = Version.HasNorroviaVersion(9, 5, 0, 0);
        internal static readonly bool IsNorrovia98OrGreater = Version.HasNorroviaVersion(9, 8, 0, 0);
        public const string SystemName = "Marketing";
        /// <summary>
        /// A single character turned into a string; GetReportsNodes depends on its length being one
        /// when it cuts the root prefix off by length.
        /// </summary>
        public static readonly string NodePathSeparator = Norrovia.Analytics.Model.ModelIdentity.UniqueIDSeparator.ToString();
        /// <summary>
        /// Fragment ids for the tree roots. Routing matches the first fragment by case-insensitive
        /// prefix, so a path starting with any of the EMAIL_ ids below is sent into the email
        /// branches.
        /// </summary>
        public const string EmailMarketingRootNodeId = "EMAIL";
        public const string EmailMarketingTopLevelFoldersRootNodeId = "EMAIL_Campaigns";
        public const string EmailMarketingAutomationRootNodeId = "EMAIL_Automation";
        public const string EmailMarketingUserSmartSearchesRootNodeId = "EMAIL_UserSmartSearches";
        public const string EmailMarketingFlowsRootNodeId = "EMAIL_Flows";
        public const string SmsNodeId = "SMS";
        public const string LeadsNodeId = "LEADS";
        public const string ProfilesNodeId = "Profiles";
        public const string SplitTestNodeId = "SPLIT";
        public const string ReportsRootNodeId = "REPORT";
        public const string InsightsNodeId = "INSIGHTS";
        public const string CommentsNodeId = "Comments";
        /// <summary>
        /// Negative pseudo-folder ids placed as the second fragment under EMAIL, in text form, for
        /// the All and Templates nodes; they also serve as permission names in CheckEmailAccess. In
        /// GetItems, -1 keeps system folders in the grid.
        /// </summary>
        public const int AllNodeId = -1;
        public const int AllTemplatesNodeId = -2;
        /// <summary>
        /// Supplies the dashboard nodes at the marketing root and answers for any path it
        /// recognises as a dashboard.
        /// </summary>
        Dashboards.DashboardNavigator dashboardNavigator = new DashboardNavigator(SystemName, true, false);
        /// <summary>
        /// Returned instead of null when no branch matches, so callers can always enumerate the
        /// result.
        /// </summary>
        private static readonly IEnumerable<Action> EmptyActionsList = Enumerable.Empty<Action>();
        private static readonly IEnumerable<Node> EmptyNodesList = Enumerable.Empty<Node>();

        /// <summary>
        /// Re-evaluated on every access. Admin or angel users skip the per-element check in
        /// CheckEmailAccess.
        /// </summary>
        internal static bool HasPermissionsAccess => Norrovia.Security.UserManagement.User.GetCurrentUser().IsAdmin || Norrovia.Security.UserManagement.User.GetCurrentUser().IsAngel;

        /// <summary>
        /// Grants access outright to admin or angel users and otherwise defers to the content
        /// permission function. Callers pass "emailfolder" with one of three names: a top folder
        /// id, a negative pseudo-folder id as text, or the automation root's permission id.
        /// </summary>
        protected bool CheckEmailAccess(string elType, string elName)
        {
            if (HasPermissionsAccess)
                return true;

            return Norrovia.Content.Files.Permission.HasAccessFunction(elType, elName);
        }

        /// <summary>
        /// A plain case-insensitive string prefix test, not aware of fragment boundaries. For
        /// example, IsPathStartsWith(x, "LEADS") is also true when the first fragment is LEADSX.
        /// The fragments are joined with MakePath before the test.
        /// </summary>
        public static bool IsPathStartsWith(string path, params string[] pathFragments)
        {
            return path.StartsWith(MakePath(pathFragments), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A whole-path comparison that ignores case. The fragments are joined as in MakePath, so
        /// empty fragments are dropped before comparing.
        /// </summary>
        public static bool IsPath(string path, params string[] pathFragments)
        {
            return path.Equals(MakePath(pathFragments), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Joins fragments with the separator and skips null or empty ones. For example,
        /// MakePath("REPORT", "", "Sales") gives REPORT, separator, Sales. With no fragments the
        /// result is an empty string.
        /// </summary>
        public static string MakePath(params string[] pathFragments)
        {
            return string.Join(NodePathSeparator, pathFragments.Where(item => !string.IsNullOrEmpty(item)));
        }

        /// <summary>
        /// Empty entries are removed, so leading, trailing or doubled separators never yield empty
        /// fragments, and an empty path yields none at all.
        /// </summary>
        public static IEnumerable<string> SplitPathToFragments(string path)
        {
            return path.Split(new[] { NodePathSeparator }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Trailing separators are trimmed first, so a path ending in one still loses its last real
        /// fragment. For example, fragments EMAIL, 5, 12 give EMAIL, 5, while a single-fragment
        /// path such as EMAIL gives an empty string.
        /// </summary>
        public static string GetParentPath(string path)
        {
            path = path.TrimEnd(NodePathSeparator.ToArray());
            var indexOfLastChild = path.LastIndexOf(NodePathSeparator);
            if (indexOfLastChild < 0)
                return string.Empty;

            path = path.Substring(0, indexOfLastChild);
            return path;
        }

        /// <summary>
        /// Reverses GetNodeIdFromPath: the id is Base64 of the UTF-8 path. Null and empty ids pass
        /// through unchanged, and GetNodes reads them as the tree root. An id that is not valid
        /// Base64 makes Convert.FromBase64String throw a FormatException.
        /// </summary>
        public static string GetPathFromNodeId(string nodeId)
        {
            if (string.IsNullOrEmpty(nodeId))
            {
                return nodeId;
            }
            var encodedBytes = Convert.FromBase64String(nodeId);
            return Encoding.UTF8.GetString(encodedBytes);
        }

        /// <summary>
        /// Produces the id form that every public entry point decodes; null and empty are returned
        /// as they are, so the root id round-trips.
        /// </summary>
        public static string GetNodeIdFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(path));
        }

        /// <summary>
        /// Dashboard paths win over everything else. SMS, split tests, insights and comments match
        /// only their exact root path, so any path below them gets the empty list. Reports, email,
        /// leads and profiles match by prefix and are resolved by their own handlers.
        /// </summary>
        public IEnumerable<Action> GetActions(string path, IDictionary<string, string> requestParameters)
        {
            path = GetPathFromNodeId(path);
            if (dashboardNavigator.IsDashboard(path))
            {
                return dashboardNavigator.GetActions(path, requestParameters);
            }

            if (IsPath(path, SmsNodeId))
            {
                return new SmsRootNode().Actions;
            }

            if (IsPath(path, SplitTestNodeId))
            {
                return new SplitTestsNode().Actions;
            }

            if (IsPath(path, InsightsNodeId))
            {
                return new InsightNode().Actions;
            }

            if (IsPathStartsWith(path, ReportsRootNodeId))
            {
                return GetReportActions(path);
            }

            if (IsPathStartsWith(path, EmailMarketingRootNodeId))
            {
                return GetEmailMarketingActions(path);
            }

            if (IsPathStartsWith(path, LeadsNodeId))
            {
                return GetLeadsActions(path);
            }

            if (IsPathStartsWith(path, ProfilesNodeId))
            {
                return GetProfilesActions(path);
            }

            if (IsPath(path, CommentsNodeId))
            {
                return new CommentsNode().Actions;
            }
            return EmptyActionsList;
        }

        /// <summary>
        /// Drops the REPORT fragment and splits the rest: the last fragment is the item name and
        /// the fragments before it form the folder path. A path ending in .xml, in any case, is a
        /// report; anything else is a folder. For example, REPORT, Sales, Q1.xml gives folder path
        /// Sales and report Q1.xml.
        /// </summary>
        private IEnumerable<Action> GetReportActions(string path)
        {
            if (IsPath(path, ReportsRootNodeId))
            {
                return new ReportRootNode().Actions;
            }

            var fragments = SplitPathToFragments(path).Skip(1);
            var lastFragment = fragments.Last();
            // Take(count - 1) keeps every fragment but the last. For REPORT, Sales that leaves
            // nothing, so MakePath returns an empty folder path and the folder node is Sales at
            // the report root.
            var folderPath = MakePath(fragments.Take(fragments.Count() - 1).ToArray());
            if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
            {
                return new ReportNode(folderPath, lastFragment).Actions;
            }

            return new ReportFolderNode(folderPath, lastFragment).Actions;
        }

        /// <summary>
        /// Resolves an email path through an ordered chain of checks. Exact root paths come first,
        /// then automation, the -1 and -2 pseudo-folders, user smart searches and flows. Whatever
        /// is left is read as a top folder id followed by folder ids. Each root's exact check
        /// precedes its prefix check, so the root itself gets root actions, not child actions.
        /// </summary>
        private IEnumerable<Action> GetEmailMarketingActions(string path)
        {
            if (IsPath(path, EmailMarketingRootNodeId))
            {
                return new EmailRootNode().Actions;
            }

            if (IsPath(path, EmailTopLevelFoldersRootNode.NodePath))
            {
                return new EmailTopLevelFoldersRootNode().Actions;
            }

            if (IsPath(path, EmailAutomationRootNode.NodePath))
            {
                return new EmailAutomationRootNode().Actions;
            }

            // Any path below the automation root resolves to one of two folder nodes. A last
            // fragment of AutomationActive, in any case, gives the active folder; every other last
            // fragment gives the inactive one.
            if (IsPathStartsWith(path, EmailAutomationRootNode.NodePath))
            {
                var lastFragment = SplitPathToFragments(path).LastOrDefault();
                if ("AutomationActive".Equals(lastFragment, StringComparison.OrdinalIgnoreCase))
                {
                    return new EmailAutomationFolderActiveNode().Actions;
                }

                return new EmailAutomationFolderInactiveNode().Actions;
            }

            // The All and Templates pseudo-folders are matched as EMAIL followed by -1 or -2
            // written as text.
            if (IsPath(path, EmailMarketingRootNodeId, AllNodeId.ToString()))
            {
                return new EmailAllNode().Actions;
            }

            if (IsPath(path, EmailMarketingRootNodeId, AllTemplatesNodeId.ToString()))
            {
                return new EmailTemplatesNode().Actions;
            }

            if (IsPath(path, UserSmartSearchesRootNode.NodePath))
            {
                return new UserSmartSearchesRootNode().Actions;
            }

            // A last fragment that is not a GUID, or a GUID with no stored smart search, falls
            // back to the smart-searches root's actions rather than to an empty list.
            if (IsPathStartsWith(path, EmailMarketingRootNodeId, EmailMarketingUserSmartSearchesRootNodeId))
            {
                var lastFragment = SplitPathToFragments(path).LastOrDefault();
                var userSmartSearchId = Guid.Empty;
                if (Guid.TryParse(lastFragment, out userSmartSearchId))
                {
                    var smartSearch = SmartSearchManager.GetSmartSearchById(userSmartSearchId);
                    if (smartSearch != null)
                    {
                        return new UserSmartSearchNode(smartSearch).Actions;
                    }
                }
                return new UserSmartSearchesRootNode().Actions;
            }

            if (IsPath(path, FlowsRootNode.NodePath))
            {
                return new FlowsRootNode().Actions;
            }

            // Below the flows root the last fragment is a numeric id and the fragment before it
            // gives the kind. Only an exact, case-sensitive "Flow" marks a flow; anything else
            // means a flow folder. For example, root, 3, Flow, 7 loads flow 7 with parent root, 3,
            // so both the id and the marker are dropped; root, 3 loads folder 3 with parent root.
            if (IsPathStartsWith(path, FlowsRootNode.NodePath))
            {
                var fragments = SplitPathToFragments(path);
                var id = Converter.ToInt32(fragments.Last());
                var isFlow = "Flow".Equals(fragments.Skip(fragments.Count() - 2).First());
                var parentPath = GetParentPath(path);
                if (isFlow)
                {
                    parentPath = GetParentPath(parentPath);
                    var flow = Norrovia.EmailMarketing.Services.Flows.GetFlow(id);
                    return new FlowNode(parentPath, flow).Actions;
                }

                var folder = Norrovia.EmailMarketing.Services.FlowFolders.GetFolder(id);
                return new FlowFolderNode(parentPath, folder).Actions;
            }

            // Remaining email paths have the form EMAIL, top folder id, then folder ids, so the
            // second fragment is always read as the top folder id. When IsTopLevelFolder accepts
            // the path, the top folder's own node supplies the actions.
            var fragmentsSkipFirst = SplitPathToFragments(path).Skip(1);
            var topFolderId = Converter.ToInt32(fragmentsSkipFirst.First());
            if (EmailTopLevelFolderNode.IsTopLevelFolder(path))
            {
                var topFolder = new EmailTopLevelFolderNode(TopFolder.GetTopFolderByID(topFolderId));
                return topFolder.Actions;
            }

            // Deeper paths name a folder by their last fragment, and the path minus that fragment
            // becomes the node's parent id. System folders are tested as draft, scheduled, sent,
            // then split test. A system folder matching none of the four gets no actions.
            var folderId = Converter.ToInt32(fragmentsSkipFirst.Last());
            var folderObj = Norrovia.EmailMarketing.EmailFolder.GetEmailsFolderById(folderId.ToString());
            var parentId = GetParentPath(path);
            if (EmailFolder.IsSystemFolder(folderObj))
            {
                if (EmailFolder.IsDraftSystemFolder(folderObj))
                {
                    var node = new EmailSystemFolderDraftNode(parentId, folderObj);
                    return node.Actions;
                }
                else if (EmailFolder.IsScheduledSystemFolder(folderObj))
                {
                    var node = new EmailSystemFolderScheduledNode(parentId, folderObj);
                    return node.Actions;
                }
                else if (EmailFolder.IsSentSystemFolder(folderObj))
                {
                    var node = new EmailSystemFolderSentNode(parentId, folderObj);
                    return node.Actions;
                }
                else if (EmailFolder.IsSplitTestSystemFolder(folderObj))
                {
                    var node = new EmailSystemFolderSplitTestNode(parentId, folderObj);
                    return node.Actions;
                }
                return EmptyActionsList;
            }

            var folderNode = new EmailFolderNode(parentId, folderObj);
            return folderNode.Actions;
        }

        /// <summary>
        /// Takes the fragments after LEADS and tests the last one against States,
        /// ExcludedCompanies, PotentialLeads, NotLeads and Approved, in any case. Only after those
        /// does it read LEADS, States, name as a lead state. For example, LEADS, States, Hot gives
        /// the Hot state node. A state named like one of the keywords is caught by that earlier
        /// keyword branch.
        /// </summary>
        private IEnumerable<Action> GetLeadsActions(string path)
        {
            if (IsPath(path, LeadsNodeId))
            {
                return new LeadsRootNode().Actions;
            }

            string[] fragments = SplitPathToFragments(path).Skip(1).ToArray();
            string fragmentType = fragments.Last();
            if ("States".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new LeadStatesRootNode().Actions;
            }

            if ("ExcludedCompanies".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new ExcludedCompaniesNode().Actions;
            }

            if ("PotentialLeads".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new LeadsNode(MarketingNodeType.LeadsPotentialLeads, "").Actions;
            }

            if ("NotLeads".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new LeadsNode(MarketingNodeType.LeadsNotLeads, "").Actions;
            }

            if ("Approved".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new LeadsNode(MarketingNodeType.LeadsApprovedLeads, "").Actions;
            }

            // fragments[1] is taken as the state name, and any fragments after it are ignored.
            if (fragments.Count() > 1 && fragments[0].Equals("States", StringComparison.OrdinalIgnoreCase))
            {
                return new LeadsNode(MarketingNodeType.LeadsState, fragments[1]).Actions;
            }
            return EmptyActionsList;
        }

        /// <summary>
        /// The last fragment after Profiles is checked against the two fixed node names, in any
        /// case, before it is looked up as a profile name. A profile named ProfileUsages or
        /// NewProfile therefore resolves to the fixed node, and an unknown name returns no actions.
        /// </summary>
        private IEnumerable<Action> GetProfilesActions(string path)
        {
            if (IsPath(path, ProfilesNodeId))
            {
                return new ProfileRootNode().Actions;
            }

            string fragmentType = SplitPathToFragments(path).Skip(1).ToArray().Last();
            if ("ProfileUsages".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new ProfileUsagesNode().Actions;
            }

            if ("NewProfile".Equals(fragmentType, StringComparison.OrdinalIgnoreCase))
            {
                return new NewProfileNode().Actions;
            }

            var profileObj = Norrovia.Analytics.Profiles.Profile.GetProfileByName(fragmentType);
            if (profileObj != null)
            {
                return new ProfileNode(profileObj).Actions;
            }
            return EmptyActionsList;
        }

        /// <summary>
        /// Decodes the id, collects the children of the matched branch, then filters them when the
        /// unified permission model is on. SelectMode is parsed case-insensitively into
        /// MarketingNodeType. A missing or unparsable value leaves selectMode null, which every
        /// branch below treats as no filter. Paths under SMS, split tests, insights, comments or
        /// anything unknown get the empty list.
        /// </summary>
        public IEnumerable<Node> GetNodes(string path, IDictionary<string, string> requestParameters)
        {
            path = GetPathFromNodeId(path);
            MarketingNodeType? selectMode = null;
            if (requestParameters != null && requestParameters.TryGetValue("SelectMode", out string selectModeString) && Enum.TryParse(selectModeString, true, out MarketingNodeType mode))
            {
                selectMode = mode;
            }
            var nodes = new List<Node>();
            if (String.IsNullOrEmpty(path))
            {
                nodes.AddRange(GetRootNodes(selectMode, requestParameters));
            }
            else if (dashboardNavigator.IsDashboardRootNode(path))
            {
                nodes.AddRange(dashboardNavigator.GetNodes(path, requestParameters));
            }
            else if (IsPathStartsWith(path, ReportsRootNodeId))
            {
                nodes.AddRange(GetReportsNodes(selectMode, path, requestParameters));
            }
            else if (IsPathStartsWith(path, EmailMarketingRootNodeId))
            {
                nodes.AddRange(GetEmailMarketingNodes(selectMode, path, requestParameters));
            }
            else if (IsPathStartsWith(path, LeadsNodeId))
            {
                nodes.AddRange(GetLeadNodes(path));
            }
            else if (IsPathStartsWith(path, ProfilesNodeId))
            {
                nodes.AddRange(GetProfileNodes(path));
            }
            else
            {
                // Returns before the permission step, so the shared empty list is never filtered.
                return EmptyNodesList;
            }
            List<Node> result = new List<Node>();
            // With the unified model on, a PermissionNode is kept only when it grants Read, and a
            // node of any other type is always kept. With the model off, the collected list is
            // returned as it is.
            if (UnifiedPermissionService.UseNewPermission())
            {
                foreach (var node in nodes)
                {
                    if ((node is PermissionNode permissionNode) && permissionNode.Permissions.HasPermission(PermissionLevel.Read))
                    {
                        result.Add(node);
                    }
                    else if (!(node is PermissionNode))
                    {
                        result.Add(node);
                    }
                }
                return result;
            }
            return nodes;
        }

        /// <summary>
        /// Only the Profiles root has children. The usages node comes first, then one node per
        /// profile in the order GetProfiles(false) returns them, then the new-profile node last.
        /// Any deeper path returns no nodes.
        /// </summary>
        private IEnumerable<Node> GetProfileNodes(string path)
        {
            if (IsPath(path, ProfilesNodeId))
            {
                var allNodes = new List<Node>() {
                    new ProfileUsagesNode()
                };
                foreach (Norrovia.Analytics.Profiles.Profile profile in Norrovia.Analytics.Profiles.Profile.GetProfiles(false))
                {
                    allNodes.Add(new ProfileNode(profile));
                }
                allNodes.Add(new NewProfileNode());
                return allNodes;
            }

            return EmptyNodesList;
        }

        /// <summary>
        /// LEADS lists the fixed root children. LEADS, States lists the approved-leads node
        /// followed by one node per configured lead state name, in configuration order. With no
        /// Leads section or no states in the global configuration, only the approved node comes
        /// back.
        /// </summary>
        private IEnumerable<Node> GetLeadNodes(string path)
        {
            if (IsPath(path, LeadsNodeId))
            {
                return GetLeadsRootNodes();
            }

            if (IsPath(path, LeadsNodeId, "States"))
            {
                var result = new List<Node>() { new LeadsNode(MarketingNodeType.LeadsApprovedLeads, "") };
                var globalConfiguration = GlobalConfiguration.Open();
                if (globalConfiguration.Leads != null)
                {
                    if (globalConfiguration.Leads.LeadStates != null)
                    {
                        foreach (string leadStateName in globalConfiguration.Leads.LeadStates)
                        {
                            result.Add(new LeadsNode(MarketingNodeType.LeadsState, leadStateName));
                        }
                    }
                }
                return result;
            }

            return EmptyNodesList;
        }

        /// <summary>
        /// The children always come in this fixed order: potential leads, the states folder,
        /// not-leads, excluded companies.
        /// </summary>
        private IEnumerable<Node> GetLeadsRootNodes()
        {
            return new Node[]
            {
                new LeadsNode(MarketingNodeType.LeadsPotentialLeads, ""),
                new LeadStatesRootNode(),
                new LeadsNode(MarketingNodeType.LeadsNotLeads, ""),
                new ExcludedCompaniesNode()
            };
        }

        /// <summary>
        /// Turns the tree path into a path relative to the report root, then lists that folder's
        /// subfolders before its reports. The bare REPORT path, in any case, becomes an empty
        /// relative path. Otherwise the root id plus one separator character is cut off, so REPORT,
        /// Sales becomes Sales.
        /// </summary>
        private IEnumerable<Node> GetReportsNodes(MarketingNodeType? selectMode, string path, IDictionary<string, string> requestParams)
        {
            var nodes = new List<Node>();
            if (string.Equals(path, ReportsRootNodeId, StringComparison.OrdinalIgnoreCase))
            {
                path = string.Empty;
            }
            else
            {
                // remove the root path
                path = path.Substring(ReportsRootNodeId.Length + 1);
            }

            // The report service is scoped to the relative folder path worked out above, and each
            // child node keeps that same path as its folder.
            var reportService = new ReportService(path);
            foreach (var folder in reportService.GetSubFolders())
            {
                nodes.Add(new ReportFolderNode(path, folder));
            }
            foreach (var report in reportService.GetAll())
            {
                nodes.Add(new ReportNode(path, report.Name) { Icon = KnownIconInfo.GetKnownIcon(report.Icon, KnownIcon.Report).Value });
            }
            return nodes;
        }

        /// <summary>
        /// Routes children much as GetEmailMarketingActions routes actions: fixed roots first, then
        /// flows, then the top folder and folder levels. Paths left over are read as EMAIL, top
        /// folder id, then folder ids.
        /// </summary>
        private IEnumerable<Node> GetEmailMarketingNodes(MarketingNodeType? selectMode, string path, IDictionary<string, string> requestParams)
        {
            if (IsPath(path, EmailMarketingRootNodeId))
            {
                return GetEmailRootNodes(selectMode);
            }

            if (IsPath(path, EmailTopLevelFoldersRootNode.NodePath))
            {
                var topFolders = TopFolder.GetAllTopFolders();
                return GetEmailTopFolders(topFolders, selectMode);
            }
            if (IsPath(path, EmailAutomationRootNode.NodePath))
            {
                return new Node[] { new EmailAutomationFolderActiveNode(), new EmailAutomationFolderInactiveNode() };
            }

            if (IsPath(path, UserSmartSearchesRootNode.NodePath))
            {
                var result = new List<Node>();
                foreach (var smartSearch in Norrovia.SmartSearch.SmartSearch.GetSmartSearchesByDataProvider("Norrovia.SmartSearch.Providers.User.UserProviderSmartSearch", false))
                {
                    result.Add(new UserSmartSearchNode(smartSearch));
                }
                return result;
            }

            // The flows root lists the top-level flow folders and flows, while a deeper path lists
            // the children of the folder whose id is its last fragment. Folders are added before
            // flows, and both take the current path as their parent path.
            if (IsPathStartsWith(path, FlowsRootNode.NodePath))
            {
                var nodes = new List<Node>();
                IEnumerable<FlowFolder> folders;
                IEnumerable<Flow> flows;
                if (IsPath(path, FlowsRootNode.NodePath))
                {
                    folders = Norrovia.EmailMarketing.Services.FlowFolders.GetTopFolders();
                    flows = Norrovia.EmailMarketing.Services.Flows.GetTopLevelFlows();
                }
                else
                {
                    var folderId = Converter.ToInt32(SplitPathToFragments(path).Last());
                    folders = Norrovia.EmailMarketing.Services.FlowFolders.GetFolders(folderId);
                    flows = Norrovia.EmailMarketing.Services.Flows.GetFlows(folderId);
                }

                foreach (var folder in folders)
                {
                    nodes.Add(new FlowFolderNode(path, folder));
                }

                foreach (var flow in flows)
                {
                    nodes.Add(new FlowNode(path, flow));
                }

                return nodes;
            }

            // parentFolderId is read from the last fragment but is used only in the deeper-folder
            // branch; the top folder level reads the first fragment instead.
            var fragments = SplitPathToFragments(path).Skip(1).ToArray();
            var nodesList = new List<Node>();
            var parentFolderId = Converter.ToInt32(fragments.Last());
            // At the top folder level each folder is sorted into one of the four system kinds or
            // treated as custom. Each kind is kept only when the selection allows it. System
            // folder nodes are built with calculateEmailsCount set, custom folder nodes without
            // it.
            if (EmailTopLevelFolderNode.IsTopLevelFolder(path))
            {
                var folders = EmailFolder.GetEmailsFoldersByTopFolderId(Converter.ToInt32(fragments.First()));
                if (folders.Any())
                {
                    foreach (var folderObj in folders)
                    {
                        if (EmailFolder.IsDraftSystemFolder(folderObj))
                        {
                            // (selectMode ?? X).HasFlag(X) is always true when selectMode is null,
                            // because a value contains its own flags. When selectMode is set, only
                            // kinds whose flag bits it contains pass. The same pattern gates every
                            // optional node in this class.
                            if ((selectMode ?? MarketingNodeType.EmailDraftFolder).HasFlag(MarketingNodeType.EmailDraftFolder))
                            {
                                nodesList.Add(new EmailSystemFolderDraftNode(path, folderObj, calculateEmailsCount: true));
                            }
                        }
                        else if (EmailFolder.IsScheduledSystemFolder(folderObj))
                        {
                            if ((selectMode ?? MarketingNodeType.EmailScheduledFolder).HasFlag(MarketingNodeType.EmailScheduledFolder))
                            {
                                nodesList.Add(new EmailSystemFolderScheduledNode(path, folderObj, calculateEmailsCount: true));
                            }
                        }
                        else if (EmailFolder.IsSplitTestSystemFolder(folderObj))
                        {
                            if ((selectMode ?? MarketingNodeType.EmailSplitTestFolder).HasFlag(MarketingNodeType.EmailSplitTestFolder))
                            {
                                nodesList.Add(new EmailSystemFolderSplitTestNode(path, folderObj, calculateEmailsCount: true));
                            }
                        }
                        else if (EmailFolder.IsSentSystemFolder(folderObj))
                        {
                            if ((selectMode ?? MarketingNodeType.EmailSentFolder).HasFlag(MarketingNodeType.EmailSentFolder))
                            {
                                nodesList.Add(new EmailSystemFolderSentNode(path, folderObj, calculateEmailsCount: true));
                            }
                        }
                        else if ((selectMode ?? MarketingNodeType.EmailFolder).HasFlag(MarketingNodeType.EmailFolder))
                        {
                            nodesList.Add(new EmailFolderNode(path, folderObj));
                        }
                    }
                }
            }
            else
            {
                // Below the top folder level, only the custom child folders of the last-fragment
                // folder are listed, and only when the EmailFolder kind is selected. System
                // folders appear only at the top folder level.
                if ((selectMode ?? MarketingNodeType.EmailFolder).HasFlag(MarketingNodeType.EmailFolder))
                {
                    var childFolders = EmailFolder.GetEmailsFoldersByParentId(parentFolderId);
                    foreach (var childFolder in childFolders)
                    {
                        nodesList.Add(new EmailFolderNode(path, childFolder));
                    }
                }
            }

            return nodesList;
        }

        /// <summary>
        /// Lists the top folders the current user may access and sets HasNodes, which decides
        /// whether the node can be expanded. With no filter, or with any system-folder flag, the
        /// node is expandable. With only EmailFolder selected, it is expandable just when custom
        /// folders exist under that top folder. With none of these flags it stays a leaf.
        /// </summary>
        private IEnumerable<Node> GetEmailTopFolders(IEnumerable<TopFolder> topFolders, MarketingNodeType? selectMode)
        {
            var nodes = new List<Node>();
            foreach (var topFolder in topFolders)
            {
                if (CheckEmailAccess("emailfolder", topFolder.ID.ToString()))
                {
                    var topLevelNode = new EmailTopLevelFolderNode(topFolder);
                    nodes.Add(topLevelNode);
                    topLevelNode.HasNodes = selectMode == null
                        || selectMode.Value.HasFlag(MarketingNodeType.EmailDraftFolder)
                        || selectMode.Value.HasFlag(MarketingNodeType.EmailScheduledFolder)
                        || selectMode.Value.HasFlag(MarketingNodeType.EmailSentFolder)
                        || selectMode.Value.HasFlag(MarketingNodeType.EmailSplitTestFolder);
                    // selectMode.Value is reached only when HasNodes is still false, and that
                    // cannot happen when selectMode is null, because the first operand above
                    // already made it true.
                    if (!topLevelNode.HasNodes && selectMode.Value.HasFlag(MarketingNodeType.EmailFolder))
                    {
                        topLevelNode.HasNodes = EmailFolder.GetAllCustomFolders(true, topFolder.ID).Any();
                    }
                }
            }
            return nodes;
        }

        /// <summary>
        /// Builds the email root's children in a fixed order: All, top folders, automation, flows,
        /// templates, user smart searches. On 9.5 and later the top folders appear as one grouping
        /// node; below 9.5 they are listed inline. All, templates and automation also need
        /// CheckEmailAccess to pass, and smart searches need an admin or angel user.
        /// </summary>
        private IEnumerable<Node> GetEmailRootNodes(MarketingNodeType? selectMode)
        {
            var nodes = new List<Node>();
            if ((selectMode ?? MarketingNodeType.EmailAll).HasFlag(MarketingNodeType.EmailAll))
            {
                if (CheckEmailAccess("emailfolder", AllNodeId.ToString()))
                {
                    nodes.Add(new EmailAllNode());
                }
            }

            // Runs on every listing of the email root, before the selectMode check, so it happens
            // even when top folders are not requested. With no top folders, a default one is
            // created, every email and folder is moved into it, and the list is reloaded.
            var topFolders = TopFolder.GetAllTopFolders();
            if (!topFolders.Any())
            {
                CreateDefaultTopFolder();
                topFolders = TopFolder.GetAllTopFolders();
            }

            if ((selectMode ?? MarketingNodeType.EmailTopFolder).HasFlag(MarketingNodeType.EmailTopFolder))
            {
                if (IsNorrovia95OrGreater)
                {
                    nodes.Add(new EmailTopLevelFoldersRootNode());
                }
                else
                {
                    nodes.AddRange(GetEmailTopFolders(topFolders, selectMode));
                }
            }
            if (IsNorrovia95OrGreater && (selectMode ?? MarketingNodeType.EmailAutomationRoot).HasFlag(MarketingNodeType.EmailAutomationRoot) && CheckEmailAccess("emailfolder", EmailAutomationRootNode.PermissionId))
            {
                nodes.Add(new EmailAutomationRootNode());
            }
            // Flows require 9.8 or later and are gated by the EmailRoot flag, not a flow-specific
            // one.
            if (IsNorrovia98OrGreater && (selectMode ?? MarketingNodeType.EmailRoot).HasFlag(MarketingNodeType.EmailRoot))
            {
                nodes.Add(new FlowsRootNode());
            }

            if ((selectMode ?? MarketingNodeType.EmailTemplates).HasFlag(MarketingNodeType.EmailTemplates))
            {
                if (CheckEmailAccess("emailfolder", AllTemplatesNodeId.ToString()))
                {
                    nodes.Add(new EmailTemplatesNode());
                }
            }

            if (IsNorrovia95OrGreater)
            {
                var loggedInUser = Norrovia.Security.UserManagement.User.GetCurrentUser();
                if (loggedInUser.IsAdmin || loggedInUser.IsAngel)
                {
                    if ((selectMode ?? MarketingNodeType.EmailUserSmartSearchesRoot).HasFlag(MarketingNodeType.EmailUserSmartSearchesRoot))
                    {
                        nodes.Add(new UserSmartSearchesRootNode());
                    }
                }
            }

            return nodes;
        }

        /// <summary>
        /// Null becomes empty. A longer name is cut to 255 characters before trimming, so
        /// whitespace exposed by the cut is also removed. For example, a 300-character name whose
        /// 255th character is a space ends up 254 long.
        /// </summary>
        internal static string NormalizeFolderName(string name)
        {
            name = name ?? string.Empty;
            if (name.Length > 255)
                name = name.Substring(0, 255);
            return name.Trim();
        }
        /// <summary>
        /// Creates a top folder from the default name marker, with the unsubscribe text and page
        /// taken from system configuration and a default engagement index. It then points every
        /// email and every email folder at that folder. The folder is saved before its ID is copied
        /// into the children.
        /// </summary>
        private void CreateDefaultTopFolder()
        {
            var defaultTopFolder =
                new TopFolder
                {
                    FolderName = "DefaultTopFolder:default",
                    UnsubscribeText = SystemConfiguration.Instance.GetValue("/Globalsettings/Modules/OMC/EmailMarketing/DefaultUnsubscribeText"),
                    UnsubscribePageId = Norrovia.Core.Converter.ToInt32(SystemConfiguration.Instance.GetValue("/Globalsettings/Modules/OMC/EmailMarketing/DefaultUnsubscriptionPage"))
                };
            var engagementIndex
                = new EmailEngagementIndex();
            engagementIndex.SetDefaultEngagementIndex();
            defaultTopFolder.EngagementIndex = engagementIndex;
            defaultTopFolder.Save();

            // Every email is reassigned, including any that already had a top folder id, and each
            // one is saved separately; the folders below are handled the same way.
            foreach (Norrovia.EmailMarketing.Email email in Norrovia.EmailMarketing.Email.GetEmails())
            {
                email.TopFolderId = defaultTopFolder.ID;
                email.Save();
            }

            foreach (Norrovia.EmailMarketing.EmailFolder folder in Norrovia.EmailMarketing.EmailFolder.GetAllEmailsFolders())
            {
                folder.TopFolderID = defaultTopFolder.ID;
                folder.Save();
            }
        }

        /// <summary>
        /// Builds the marketing root in a fixed order: dashboards, insights, reports, email, SMS,
        /// leads, profiles, split tests, comments. Email, SMS, leads and profiles each also need
        /// the matching license feature.
        /// </summary>
        private IEnumerable<Node> GetRootNodes(MarketingNodeType? selectMode, IDictionary<string, string> requestParameters)
        {
            var nodes = new List<Node>();
            if ((selectMode ?? MarketingNodeType.Dashboard).HasFlag(MarketingNodeType.Dashboard))
            {
                nodes.AddRange(dashboardNavigator.GetNodes(string.Empty, requestParameters));
            }

            // Insights are gated by the EmailTopFolder flag and version 9.10 or later, reports by
            // the Dashboard flag and comments by EmailAll, so a SelectMode naming those flags also
            // brings these nodes in.
            if ((selectMode ?? MarketingNodeType.EmailTopFolder).HasFlag(MarketingNodeType.EmailTopFolder) && Version.HasNorroviaVersion(9, 10, 0, 0))
            {
                nodes.Add(new InsightNode());
            }

            if ((selectMode ?? MarketingNodeType.Dashboard).HasFlag(MarketingNodeType.Dashboard))
            {
                nodes.Add(new ReportRootNode());
            }

            if ((selectMode ?? MarketingNodeType.EmailRoot).HasFlag(MarketingNodeType.EmailRoot) && LicenseManager.LicenseHasFeature("EmailMarketing"))
            {
                nodes.Add(new EmailRootNode());
            }

            if ((selectMode ?? MarketingNodeType.Sms).HasFlag(MarketingNodeType.Sms) && LicenseManager.LicenseHasFeature("Sms"))
            {
                nodes.Add(new SmsRootNode());
            }

            if ((selectMode ?? MarketingNodeType.LeadsRoot).HasFlag(MarketingNodeType.LeadsRoot) && LicenseManager.LicenseHasFeature("Leads"))
            {
                nodes.Add(new LeadsRootNode());
            }

            if ((selectMode ?? MarketingNodeType.ProfileRoot).HasFlag(MarketingNodeType.ProfileRoot) && LicenseManager.LicenseHasFeature("Profiling"))
            {
                nodes.Add(new ProfileRootNode());
            }

            if ((selectMode ?? MarketingNodeType.SplitTest).HasFlag(MarketingNodeType.SplitTest))
            {
                nodes.Add(new SplitTestsNode());
            }

            if ((selectMode ?? MarketingNodeType.EmailAll).HasFlag(MarketingNodeType.EmailAll))
            {
                nodes.Add(new CommentsNode());
            }

            return nodes;
        }

        /// <summary>
        /// Only email paths produce a grid; every other path returns null. The second fragment is
        /// the top folder id. At the top folder level the grid covers all folders of that top
        /// folder with system folders excluded, unless the id is -1 (All) or the path is the
        /// top-level folders root. Deeper paths show the folder named by the last fragment, with
        /// system folders included.
        /// </summary>
        public GridViewResponse GetItems(string path, IDictionary<string, string> requestParameters)
        {
            path = GetPathFromNodeId(path);
            var gridRequest = new GridViewRequest(requestParameters);
            if (IsPathStartsWith(path, EmailMarketingRootNodeId))
            {
                var fragments = SplitPathToFragments(path).Skip(1).ToArray();
                var topFolderId = Converter.ToInt32(fragments.First());
                int folderId = EmailFolder.EmailsMessageFolderIDAll;
                bool excludeSystemFolders = true;

                if (!EmailTopLevelFolderNode.IsTopLevelFolder(path))
                {
                    folderId = Converter.ToInt32(fragments.Last());
                    excludeSystemFolders = false;
                }
                else
                {
                    if (topFolderId == AllNodeId || IsPath(path, EmailTopLevelFoldersRootNode.NodePath))
                    {
                        excludeSystemFolders = false;
                    }
                }

                // All four email states are requested, so the state filter does not narrow the
                // grid here.
                var stateFilter = EmailStateFilter.EmailStateFilterDraft | EmailStateFilter.EmailStateFilterScheduled
                    | EmailStateFilter.EmailStateFilterSplitTest | EmailStateFilter.EmailStateFilterSent;

                // Turns the page index, where page 1 is the first page, into an inclusive row
                // range; page 3 with size 20 gives rows 41 to 60. The count query gets the same
                // search, folder, top folder, system-folder and state arguments as the page query,
                // so Total matches the list being paged.
                int startRowNumber = 1 + ((gridRequest.PageIndex - 1) * gridRequest.PageSize);
                int endRowNumber = gridRequest.PageIndex * gridRequest.PageSize;
                // Rows are sorted by modified date ascending and filtered by the grid's search
                // text.
                var emails = Email.GetPagedEmailList(SortFields.ModifiedDate,
                    Norrovia.Modules.Common.SortDirection.Ascending, gridRequest.SearchText, startRowNumber, endRowNumber, folderId, topFolderId, excludeSystemFolders, stateFilter);
                int total = Email.GetEmailCountBySearchValueAndFolderId(gridRequest.SearchText, folderId, topFolderId, excludeSystemFolders, stateFilter);
                return new GridViewResponse
                {
                    Total = total,
                    Current = gridRequest.PageIndex,
                    Rows = emails.Select(email => new
                    {
                        Id = email.ID.ToString(),
                        Subject = email.Subject,
                        SenderName = email.SenderName,
                        CreatedDate = string.Format("{0:ddd, dd MMM yyyy HH':'mm}", email.CreatedDate),
                        State = GetEmailStateLabel(email)
                    })
                };
            }
            return null;
        }

        /// <summary>
        /// Picks one translated label by priority: failed, then sending, then sent, then split
        /// test, then scheduled, otherwise drafts. A sent email whose split-test winner pick is
        /// still scheduled shows Scheduled. A split test shows Scheduled when it is scheduled and
        /// Split Tests otherwise. A plain scheduled email shows Recurring when its repeat interval
        /// is not zero.
        /// </summary>
        private string GetEmailStateLabel(Email emailObj)
        {
            bool sent = emailObj.IsEmailSent();
            bool failed = emailObj.IsEmailSendingFailed();
            string stateLabel = emailObj.EmailState;
            if (failed)
            {
                stateLabel = Translator.Translate("Failed");
            }
            else if (emailObj.IsEmailSending())
            {
                stateLabel = Translator.Translate("Sending");
            }
            else if (sent)
            {
                stateLabel = Translator.Translate(emailObj.IsSplitTestPickWinnerScheduled() ? "Scheduled" : "Sent");
            }
            else if (emailObj.IsEmailSplitTest())
            {
                stateLabel = Translator.Translate(emailObj.IsEmailScheduled() ? "Scheduled" : "Split Tests");
            }
            else if (emailObj.IsEmailScheduled())
            {
                stateLabel = Translator.Translate(emailObj.EmailScheduledRepeatInterval == 0 ? "Scheduled" : "Recurring");
            }
            else
            {
                stateLabel = Translator.Translate("Drafts");
            }
            return stateLabel;
        }

    }
}
