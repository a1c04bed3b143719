using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using NorbeTix.UI.Adorners;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// This interface defines how a group of layout elements, all of which must implement ISilverFormComponent, are organized. The most common way to organize them being a StackPanel
    /// </summary>
    public partial interface ISilverFormContainer
    {
        /// <summary>
        /// Called when selection changes in the interactive designer. Previous may be the prior
        /// selection.
        /// </summary>
        void InteractiveDesignerSelectionChanged(ISilverFormComponent previous, ISilverFormComponent selected);
        IEnumerable<ISilverFormComponent> Components { get; }
    }

    /// <summary>
    /// A container that adorns its children. FirstLevelOnly restricts this to direct children.
    /// </summary>
    public interface ISilverFormAdornerContainer : ISilverFormContainer, ISilverFormComponent, INotifyPropertyChanged
    {
        bool FirstLevelOnly { get; }

        void ShowAdorners(IAdornerLayer layer, ISilverFormComponent child);
        void HideAdorners(IAdornerLayer layer, ISilverFormComponent child);
    }

    public interface ISilverFormGridContainer : ISilverFormContainer, ISilverFormComponent, INotifyPropertyChanged
    {
        /// <summary>
        /// Tracks the selected grid column.
        /// </summary>
        int SelectedColumnIndex { get; set; }
    }

    /// <summary>
    /// Marker for containers that hold several data items.
    /// </summary>
    public interface ISilverFormMultipleDataContainer : ISilverFormContainer, ISilverFormComponent, INotifyPropertyChanged
    {
    }
}
