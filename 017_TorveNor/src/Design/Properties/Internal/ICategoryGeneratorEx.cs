/*
 * Category generator that also tells whether it is a popup editor or starts collapsed.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface ICategoryGeneratorEx : ICategoryGenerator
    {
        bool IsPopupEditor { get; }
        bool IsInitiallyCollapsed { get; }
    }
}
