/*
 * Quick-add entries that supply a mini wizard step for a context.
 */
using NorbeTix.UI.Controls.MiniWizard;

namespace NorbeTix.UI.Forms
{
    public interface IFormQuickAddWizardItem: IFormQuickAddItem
    {
        IMiniWizardStep GetStep(FormQuickAddContext context);
    }
}
