/*
 * Contract for objects exposing a ControlValidationSetting that can be read and replaced.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormValidationSettingSource
    {
        ControlValidationSetting FormValidationSetting { get; set; }
    }
}
