/*
 * Supplies hints and shows one, returning a bool result.
 */
using TorveNor.Design.Hints;

namespace NorbeTix.UI.LocalServices
{
    public interface IHintsHandler
    {
        HintsSearchResult GetHints();
        bool ShowHint(AbstractHintData hint);
    }
}
