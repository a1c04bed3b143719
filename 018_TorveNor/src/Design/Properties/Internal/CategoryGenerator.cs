using System.ComponentModel;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Internal
{
    /// <summary>
    /// This is a structural node that can either have PropertyGenerator descendants, CategoryGenerator descendants, or some mixture.
    /// </summary>
    public interface ICategoryGenerator : IGenerator, INotifyPropertyChanged
    {
        /// <summary>
        /// Children may hold property generators, category generators or both, so test each child's
        /// type before using it.
        /// </summary>
        IGenerator[] Children { get; }
        event PropertyGeneratorEventHandler PropertyValueChanged;
        event CategoryGeneratorEventHandler StructureChanged;
    }

    public delegate void CategoryGeneratorEventHandler(object sender, CategoryGeneratorEventArgs args);

    /// <summary>
    /// Adds two display hints: editing in a popup and starting collapsed.
    /// </summary>
    public interface ICategoryGeneratorEx : ICategoryGenerator
    {
        bool IsPopupEditor { get; }
        bool IsInitiallyCollapsed { get; }
    }
}
