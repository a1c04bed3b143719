/*
 * Exposes a settable ControlValidationSetting for the form.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormValidationSettingSource
    {
        ControlValidationSetting FormValidationSetting { get; set; }
    }
}
