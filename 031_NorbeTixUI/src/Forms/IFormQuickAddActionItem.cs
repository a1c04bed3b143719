/*
 * Quick-add entries that act directly on a given context.
 */
namespace NorbeTix.UI.Forms
{
    public interface IFormQuickAddActionItem: IFormQuickAddItem
    {
        void Execute(FormQuickAddContext context);
    }
}
