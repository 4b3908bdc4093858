/*
 * Reuses the user smart-search node but gives it an id under EMAIL/EMAIL_UserSmartSearches/<search
 * ID>, so it sits in the Marketing tree.
 */
namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    using Norrovia.Management.Users.Nodes;
    using Norrovia.SmartSearch;

    public class UserSmartSearchNode : Norrovia.Management.Users.Nodes.UserSmartSearchNode
    {
        public UserSmartSearchNode(SmartSearch smartSearch) : base(smartSearch)
        {
            var nodePath = MarketingNavigator.MakePath("EMAIL", "EMAIL_UserSmartSearches", smartSearch.ID.ToString());
            Id = MarketingNavigator.GetNodeIdFromPath(nodePath);
        }
    }
}
