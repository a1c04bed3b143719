/*
 * Adds two flags to a category generator: whether it is a popup editor and whether it starts
 * collapsed.
 */
namespace TorveNor.Design.Properties.Internal {
    public interface ICategoryGeneratorEx : System.ComponentModel.INotifyPropertyChanged, TorveNor.Design.Properties.Internal.ICategoryGenerator, TorveNor.Design.Properties.Internal.IGenerator {
        bool IsPopupEditor { get; }
        bool IsInitiallyCollapsed { get; }
    }
}
