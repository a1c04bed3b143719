/*
 * Produces the validation display settings for a whole form surface. It copies them from the
 * form's own FormValidationSetting when that setting overrides the defaults, and otherwise from
 * the designer-wide settings returned by ServerCache. Both branches fill the same colors,
 * messages, display types, images and break symbol. OverrideValidationSettings is not assigned
 * here, so it keeps its default of false.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class FormSurfaceValidationSetting : BaseFormValidationModel
    {
        public FormSurfaceValidationSetting(FormValidationSetting formValidationSetting)
        {
            // A null setting, or one whose override flag is cleared, takes the designer-wide
            // branch below.
            if (formValidationSetting != null && formValidationSetting.OverrideValidationsSettings)
            {
                this.WarningBorderColor = GetColor(formValidationSetting.WarningBorderColor);
                this.WarningBackgroundColor = GetColor(formValidationSetting.WarningBackgroundColor);
                this.BreakBorderColor = GetColor(formValidationSetting.BreakBorderColor);
                this.BreakBackgroundColor = GetColor(formValidationSetting.BreakBackgroundColor);
                this.NoIssueBorderColor = GetColor(formValidationSetting.NoIssueBorderColor);
                this.NoIssueBackgroundColor = GetColor(formValidationSetting.NoIssueBackgroundColor);
                this.DisplayNoIssueValidation = formValidationSetting.DisplayNoIssueValidation;
                this.IsValidMessage = formValidationSetting.IsValidMessage;
                this.OnlyShowValidMessageWhenFilledIn = formValidationSetting.OnlyShowValidMessageWhenFilledIn;
                this.DisplayType = formValidationSetting.DisplayType;
                this.OutlineType = formValidationSetting.OutlineType;
                // GetImage turns each configured image into the string stored in BreakImage,
                // WarningImage and ValidImage.
                this.BreakImage = formValidationSetting.BreakImage.GetImage();
                this.WarningImage = formValidationSetting.WarningImage.GetImage();
                this.ValidImage = formValidationSetting.ValidImage.GetImage();
                this.ValidationBreakSymbol = formValidationSetting.ValidationBreakSymbol;
            }
            else
            {
                // Fallback source, used for any form that has no override of its own.
                var designerSetting = ServerCache.GetDesignerSettings();
                this.WarningBorderColor = GetColor(designerSetting.WarningBorderColor);
                this.WarningBackgroundColor = GetColor(designerSetting.WarningBackgroundColor);
                this.BreakBorderColor = GetColor(designerSetting.BreakBorderColor);
                this.BreakBackgroundColor = GetColor(designerSetting.BreakBackgroundColor);
                this.NoIssueBorderColor = GetColor(designerSetting.NoIssueBorderColor);
                this.NoIssueBackgroundColor = GetColor(designerSetting.NoIssueBackgroundColor);
                this.DisplayNoIssueValidation = designerSetting.DisplayNoIssueValidation;
                this.IsValidMessage = designerSetting.IsValidMessage;
                this.OnlyShowValidMessageWhenFilledIn = designerSetting.OnlyShowValidMessageWhenFilledIn;
                this.DisplayType = designerSetting.DisplayType;
                this.OutlineType = designerSetting.OutlineType;
                this.BreakImage = designerSetting.BreakImage.GetImage();
                this.WarningImage = designerSetting.WarningImage.GetImage();
                this.ValidImage = designerSetting.ValidImage.GetImage();
                this.ValidationBreakSymbol = designerSetting.ValidationBreakSymbol;
            }
        }

        public string BreakImage { get; set; }
        public string WarningImage { get; set; }
        public string ValidImage { get; set; }
        public string ValidationBreakSymbol { get; set; }
    }
}
