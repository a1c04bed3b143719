namespace NorbeTix.UI.Forms
{
    /// <summary>
    /// What a form quick add item is run in: handed to IFormQuickAddActionItem.Execute and
    /// IFormQuickAddWizardItem.GetStep.
    /// </summary>
    public class FormQuickAddContext
    {
    }
}
