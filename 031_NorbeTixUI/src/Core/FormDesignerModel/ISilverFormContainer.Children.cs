/*
 * Defines how a form container manages its children: placing them at a global point plus an
 * offset, removing them, listing them, showing hover feedback, raising add and remove events, and
 * pasting. The extended interface swaps the property context provider used for one child.
 */
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public partial interface ISilverFormContainer : ISilverFormComponent
    {
        bool AddChild(ISilverFormComponent child, GlobalPoint location, Point offset);
        void RemoveChild(ISilverFormComponent child);
        IEnumerable<ISilverFormComponent> Children { get; }
        /// <summary>
        /// Takes the same arguments as AddChild, so feedback can be shown for the spot a later
        /// AddChild call would use.
        /// </summary>
        bool ShowHoverFeedback(ISilverFormComponent component, GlobalPoint location, Point offset);
        void HideHoverFeedback();

        event SilverFormContainerEventHandler ComponentAdded;
        event SilverFormContainerEventHandler ComponentRemoved;

        string GetChildInformation(ISilverFormComponent child);

        bool CanPaste { get; }
        void Paste(ISilverFormComponent component);
    }

    public delegate void SilverFormContainerEventHandler(ISilverFormContainer sender, SilverFormContainerEventArgs args);

    public interface ISilverFormContainerEx : ISilverFormContainer
    {
        TorveNor.Design.Properties.IContextProvider OverrideContextProvider(ISilverFormComponent child, TorveNor.Design.Properties.IContextProvider original);
    }
}
