/*
 * Defines the navigator nodes for the leads section. LeadsNode covers four lists chosen by
 * MarketingNodeType: approved leads, one named lead state, potential leads and not leads. Each
 * gets its own title, path under LEADS, list query and icon. LeadStatesRootNode is the parent that
 * shows state nodes as children, and ExcludedCompaniesNode opens the excluded companies screen.
 * Every node passes a "Marketing/LEADS/..." permission id to PermissionNode and exposes only
 * permission actions.
 */
using System;
using System.Linq;
using System.Web;
using Norrovia.Core.UI.Icons;
using Norrovia.Management.Actions;
using Norrovia.Management.Common;
using CoreUiActions = Norrovia.Core.UI.Actions;
using Translator = Norrovia.SystemTools.Translator;

namespace Norrovia.Management.Marketing.Nodes.Leads
{
    /// <summary>
    /// Represents type of leads
    /// </summary>
    public class LeadsNode : PermissionNode
    {
        /// <summary>
        /// These serve as path fragments; ApprovedLeads is also the translation key for the
        /// approved title.
        /// </summary>
        internal const string ApprovedLeads = "Approved";
        internal const string PotentialLeads = "PotentialLeads";
        internal const string NotLeads = "NotLeads";

        /// <summary>
        /// Initializes a new instance of <see cref="LeadsNode"/> class.
        /// </summary>
        /// <param name="nodeType">Represents type of <see cref="LeadsNode"/></param>
        /// <param name="state">lead state</param>
        public LeadsNode(MarketingNodeType nodeType, string state = "") : base(CreateNodePath(nodeType, state), MarketingNavigator.SystemName)
        {
            string title = "";
            string path = "";
            // A node type not handled by the switch keeps an empty title, path and query and the
            // All icon.
            KnownIcon icon = KnownIcon.All;
            string query = "";
            switch (nodeType)
            {
                case MarketingNodeType.LeadsApprovedLeads:
                    title = Translator.Translate(ApprovedLeads);
                    path = MarketingNavigator.MakePath("LEADS", "States", ApprovedLeads);
                    // The query value is written out literally and matches the ApprovedLeads
                    // constant.
                    query = "?State=Approved";
                    icon = KnownIcon.LeadApproved;
                    break;
                case MarketingNodeType.LeadsState:                   
                    if (string.IsNullOrWhiteSpace(state))
                    {
                        throw new ArgumentException("State cannot be empty", nameof(state));
                    }                  
                    title = Translator.Translate(state);
                    path = MarketingNavigator.MakePath("LEADS", "States", state);
                    // The state is URL-encoded in the query but used unencoded as a path fragment.
                    query = "?State=" + HttpUtility.UrlEncode(state);
                    icon = KnownIcon.LeadApproved;
                    break;       
                case MarketingNodeType.LeadsPotentialLeads:
                    title = Translator.Translate("Potential leads");
                    // No query string is added for potential leads.
                    path = MarketingNavigator.MakePath("LEADS", PotentialLeads);
                    break;
                case MarketingNodeType.LeadsNotLeads:
                    title = Translator.Translate("Not leads");
                    path = MarketingNavigator.MakePath("LEADS", NotLeads);
                    query = "?NotLeads=true";
                    break;
            }

	        Id = MarketingNavigator.GetNodeIdFromPath(path);
            Title = title;
			Icon = icon;
            HasNodes = false;

            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // The list holds the LEADS id, the parent path id and this node's id; when the parent
            // is LEADS itself, as for potential and not leads, Distinct drops the repeated id.
            OpenScreenAction defaultAction = new OpenScreenAction("/Admin/Module/OMC/Leads/LeadsList.aspx" + query)
            {
                Ancestors = new []
                {
                    MarketingNavigator.GetNodeIdFromPath("LEADS"),
                    MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.GetParentPath(path)),
                    Id
                }.Distinct().ToArray()
            };
            DefaultAction = defaultAction;
        }

        /// <summary>
        /// The permission id uses the enum name, e.g. LeadsPotentialLeads gives
        /// "Marketing/LEADS/LeadsPotentialLeads"; approved leads map to "States/ApprovedLeads",
        /// which differs from its node path fragment "Approved".
        /// </summary>
        private static string CreateNodePath(MarketingNodeType nodeType, string state)
        {
            string systemName = Enum.GetName(typeof(MarketingNodeType), nodeType);  
            if (nodeType == MarketingNodeType.LeadsApprovedLeads)
            {
                systemName = "States/ApprovedLeads";
            }
            else if (nodeType == MarketingNodeType.LeadsState)
            {
                systemName = "States/" + state;
            }

            return "Marketing/LEADS/" + systemName;
        }
    }

    /// <summary>
    /// Lead states root node
    /// </summary>
    public class LeadStatesRootNode : PermissionNode
    {
	    internal const string NodeSystemName = "States";
        private static readonly string PermissionId = $"Marketing/LEADS/{NodeSystemName}";

        /// <summary>
        /// Initializes a new instance of the <see cref="LeadStatesRootNode"/> class.
        /// </summary>
        public LeadStatesRootNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            // The path LEADS/States is the parent path of every state node built by LeadsNode.
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("LEADS", NodeSystemName));
            Title = Translator.Translate("Lead states");
            Icon = KnownIcon.LeadApproved;
	        HasNodes = true;

            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            // Selecting this node lists its state children rather than opening a screen.
            DefaultAction = new OpenChildNodesScreenAction(MarketingNavigator.SystemName, Id, Title);
        }

        /// <summary>
        /// Gets instance of <see cref="LeadStatesRootNode"/> class.
        /// </summary>
        [Obsolete("This is no longer used.")]
        public static LeadStatesRootNode Instance
        {
            // Each read builds a new node; nothing is cached.
            get { return new LeadStatesRootNode(); }
        }
    }

    /// <summary>
    /// Excluded companies node
    /// </summary>
    public class ExcludedCompaniesNode : PermissionNode
    {
	    internal const string NodeSystemName = "ExcludedCompanies";
        private static readonly string PermissionId = $"Marketing/LEADS/{NodeSystemName}";

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcludedCompaniesNode"/> class.
        /// </summary>
        public ExcludedCompaniesNode() : base(PermissionId, MarketingNavigator.SystemName)
        {
            // The path sits directly under LEADS, beside States.
            Id = MarketingNavigator.GetNodeIdFromPath(MarketingNavigator.MakePath("LEADS", NodeSystemName));
            Title = Translator.Translate("Excluded companies");
            Icon = KnownIcon.Ban;
	        HasNodes = false;

            Actions = GetPermissionAction();
            HasActions = Actions.Any();

            DefaultAction = new OpenScreenAction("/Admin/Module/OMC/Leads/ExcludedCompanies.aspx");
        }

        /// <summary>
        /// Gets instance of <see cref="ExcludedCompaniesNode"/> class.
        /// </summary>
        [Obsolete("This is no longer used.")]
        public static ExcludedCompaniesNode Instance
        {
            // Like LeadStatesRootNode.Instance, each read returns a new node.
            get { return new ExcludedCompaniesNode(); }
        }
    }

}
