/*
 * Tree nodes that can be favorites and supply favorite actions.
 */
using TorveNor.ServiceLayer.Actions;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeFavoriteModel
    {
        bool CanBeFavorite { get; }
        bool IsFavorite { get; }
        BaseActionType[] GetFavoriteActions();
    }
}
