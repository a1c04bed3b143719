/*
 * Designer context for forms that adds adorner access, quick-add, the selected component and a
 * refresh of the context editor.
 */
using NorbeTix.UI.Adorners;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Forms
{
    public interface IFormDesignerContext : ISilverContext, IAdornerLayerProvider
    {
        IFormQuickAddHandler QuickAddHandler { get; }

        void SelectComponent(ISilverFormComponent component);
        ISilverFormComponent SelectedComponent { get; }
        void RefreshContextEditor();
    }
}
