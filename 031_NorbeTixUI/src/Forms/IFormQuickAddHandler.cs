/*
 * Supplies the root of the quick-add item tree.
 */
namespace NorbeTix.UI.Forms
{
    public interface IFormQuickAddHandler
    {
        IFormQuickAddItem RootQuickAddItem { get; }
    }
}
