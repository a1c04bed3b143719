/*
 * Where a form's title comes from; UseFormTitle is pinned to 0, so it is also the default value of
 * this enum.
 */
using System.ComponentModel;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum FormTitleSource
    {
        [Description("Use Form Title")]
        UseFormTitle=0,
        [Description("Specify Title")]
        SpecifyTitle,
        [Description("Title From Flow")]
        TitleFromFlow,
        [Description("Use Flow Step Name")]
        UseFlowStepName,
    }
}
