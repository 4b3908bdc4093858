/*
 * Reuses the user smart-searches root, with an id taken from the EMAIL/EMAIL_UserSmartSearches
 * path in the Marketing navigator.
 */
namespace Norrovia.Management.Marketing.Nodes.EmailMarketing
{
    using Norrovia.Management.Users.Nodes;

    public class UserSmartSearchesRootNode : Norrovia.Management.Users.Nodes.UserSmartSearchesRootNode
    {
        internal static readonly string NodePath = MarketingNavigator.MakePath("EMAIL", "EMAIL_UserSmartSearches");

        public UserSmartSearchesRootNode()
        {
            Id = MarketingNavigator.GetNodeIdFromPath(NodePath);
        }
    }
}
