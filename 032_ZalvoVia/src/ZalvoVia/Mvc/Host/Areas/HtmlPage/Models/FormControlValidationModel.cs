/*
 * Builds the validation display settings for a single form control from that control's own
 * FormValidationSetting, and only when that setting overrides the defaults. In every other case
 * the properties keep their type defaults, such as false, null and the zero enum value.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Design;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class FormControlValidationModel : BaseFormValidationModel
    {
        public FormControlValidationModel(SilverFormComponentBase componentModel)
        {
            // Components that do not implement ISilverFormValidationSettingSource skip all
            // copying.
            if (componentModel is ISilverFormValidationSettingSource)
            {
                ISilverFormValidationSettingSource formValidationSettingSource = (ISilverFormValidationSettingSource)componentModel;

                // A missing setting or a cleared override flag also leaves everything at its
                // defaults.
                if (formValidationSettingSource.FormValidationSetting != null && formValidationSettingSource.FormValidationSetting.OverrideValidationsSettings)
                {
                    // The flag is always true at this point, because the condition above required
                    // it.
                    this.OverrideValidationSettings = formValidationSettingSource.FormValidationSetting.OverrideValidationsSettings;
                    // Each color goes through GetColor, so an unset color ends up as an empty
                    // string rather than null.
                    this.WarningBorderColor = GetColor(formValidationSettingSource.FormValidationSetting.WarningBorderColor);
                    this.WarningBackgroundColor = GetColor(formValidationSettingSource.FormValidationSetting.WarningBackgroundColor);
                    this.BreakBorderColor = GetColor(formValidationSettingSource.FormValidationSetting.BreakBorderColor);
                    this.BreakBackgroundColor = GetColor(formValidationSettingSource.FormValidationSetting.BreakBackgroundColor);
                    this.NoIssueBorderColor = GetColor(formValidationSettingSource.FormValidationSetting.NoIssueBorderColor);
                    this.NoIssueBackgroundColor = GetColor(formValidationSettingSource.FormValidationSetting.NoIssueBackgroundColor);
                    this.DisplayNoIssueValidation = formValidationSettingSource.FormValidationSetting.DisplayNoIssueValidation;
                    this.IsValidMessage = formValidationSettingSource.FormValidationSetting.IsValidMessage;
                    this.OnlyShowValidMessageWhenFilledIn = formValidationSettingSource.FormValidationSetting.OnlyShowValidMessageWhenFilledIn;
                    this.DisplayType = formValidationSettingSource.FormValidationSetting.DisplayType;
                    this.OutlineType = formValidationSettingSource.FormValidationSetting.OutlineType;
                }
            }
        }

        
    }
}
