/*
 * Handler signature for a popup requested by a property editor.
 */
namespace NorbeTix.UI.Core
{
    public delegate void ContextPopupHandler(IPropertyEditor editor, ContextPopupArgs args);
}
