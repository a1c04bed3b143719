/*
 * Defines an image close-button component on top of BaseCloseButton that adds an image, alt text
 * and a CSS class, with its own NeedsConfirm backed by a local field. The confirmation data-name
 * properties that validation checks are inherited from the base class, because this class does not
 * declare them. Validation and element usages follow the same rules as the image button, except
 * that this class adds no missing-image issue.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;

namespace Welnotec.Components
{
    [LegacyComponent("WelnotecComponents", "ImageCloseButton", TorveNor.Design.Form.PreferredTab.Basic, "Images/silverfox/Close.png", "Images/silverfox/Grey-close.png", false, "Welnotec.Components, Welnotec.Components.Test", true, "Bu65NsueslVVZ/1zdvDSvQ==", false, "", true)]
    [EmptyStringRule]
    public class SilverImageCloseButton : TorveNor.Design.Form.ComponentData.BaseCloseButton, IActionableFormComponent, IElementLinkProvider
    {
        /// <summary>
        /// Backing field for AltText; the WritableValue attribute is on this field rather than on
        /// the property.
        /// </summary>
        [WritableValue]
        private string altText = string.Empty;

        private ImageInfo imageInfo;
        private string cssClass;

        /// <summary>
        /// Image Button Image Info
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Image", "Data")]
        public ImageInfo ImageInfo
        {
            get
            {
                return imageInfo;
            }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        /// <summary>
        /// Image Button Alt Text
        /// </summary>
        [ClientOption]
        [PropertyClassification(2, "Alt Text", "Data")]
        public string AltText
        {
            get
            {
                return altText;
            }
            set
            {
                altText = value;
                OnPropertyChanged("AltText");
            }
        }

        /// <summary>
        /// The name of the css style that is applied to the button.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// Adds the base issues first, then one Fatal issue for each text that is switched to come
        /// from data but has an empty data name; these checks run only while NeedsConfirm is set.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.GetValidationIssues());
            if (NeedsConfirm)
            {
                if (IsConfirmMessageFromDataName && string.IsNullOrEmpty(ConfirmMessageDataName)) { issues.Add(new ValidationIssue(ConfirmMessageDataName, "Confirmation Message Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "ConfirmMessageDataName")); }
                if (IsYesButtonTextFromDataName && string.IsNullOrEmpty(YesButtonTextDataName)) { issues.Add(new ValidationIssue(YesButtonTextDataName, "Yes Button Text Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "YesButtonTextDataName")); }
                if (IsNoButtonTextFromDataName && string.IsNullOrEmpty(NoButtonTextDataName)) { issues.Add(new ValidationIssue(NoButtonTextDataName, "No Button Text Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "NoButtonTextDataName")); }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Returns null when no image is selected.
        /// </summary>
        public TorveNor.Design.ElementUsageData[] GetElementUsages()
        {
            return this.ImageInfo?.GetElementUsages();
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Action Confirmation" })]

        public bool NeedsConfirm
        {
            get { return needsConfirm; }
            // Raises the change notification only when the value actually changes.
            set
            {
                if (needsConfirm != value)
                {
                    needsConfirm = value;
                    OnPropertyChanged("NeedsConfirm");
                }
            }
        }

        /// <summary>
        /// Backing field for NeedsConfirm; it starts as false, so no confirmation is asked until it
        /// is turned on.
        /// </summary>
        bool needsConfirm = false;
    }
}
