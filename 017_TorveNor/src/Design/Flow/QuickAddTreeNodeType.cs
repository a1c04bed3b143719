/*
 * Node kinds in the quick-add tree, from toolbox to favorites.
 */
namespace TorveNor.Design.Flow
{
    public enum QuickAddTreeNodeType
    {
        Toolbox,
        Data,
        Integrations,
        Registrations,
        Existing,
        Recent,
        Favorite
    }
}
