/*
 * Holds a settable ControlValidationSetting exposed as FormValidationSetting.
 */
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormValidationSettingSource
    {
        ControlValidationSetting FormValidationSetting { get; set; }
    }
}
