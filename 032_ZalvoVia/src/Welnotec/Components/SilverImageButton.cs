/*
 * Defines two designer form components based on ContentBase<object>: an image button that reports
 * one outcome path, and a close button for dialogs. Each exposes its settings as properties marked
 * WritableValue and, for client-side use, ClientOption. Each setter stores its field and raises
 * OnPropertyChanged with the property's own name. The image button routes both Text and
 * OutcomePathName to the inherited ComponentName, so its single outcome is named by the button
 * text. Its confirmation settings come in literal/data-name pairs, and boolean flags switch which
 * half of each pair is shown through PropertyHiddenByValue attributes.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design;
using System.Drawing.Design;

namespace Welnotec.Components
{
    /// <summary>
    /// The SilverImageButton component provides a decorated "button" that the user can click like a button.
    /// </summary>
    public sealed class SilverImageButton : ContentBase<object>, ISilverFormOutcomePathProvider, IElementLinkProvider
    {
        /// <summary>
        /// Backing fields for ImageInfo and CssClass. Their setters assign and notify on every set,
        /// even when the value is unchanged, unlike the confirmation setters below, which compare
        /// first.
        /// </summary>
        ImageInfo imageInfo;
        string cssClass;

        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Common Properties" })]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [WritableValue]
        [PropertyHidden]
        [PropertyClassification(1, "Text", new string[] { "Common Properties" })]
        [EmptyStringRule]
        public string Text
        {
            // Text has no field of its own: it reads and writes the inherited ComponentName, the
            // same storage OutcomePathName uses, so renaming the button also renames its outcome.
            get { return ComponentName; }
            set { ComponentName = value; }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList")]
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
        /// Confirmation state. Each text (message, yes label, no label) comes either from a literal
        /// string or from a form data name, chosen by the matching Is...FromDataName flag. The
        /// literal strings start as empty strings, but yesButtonTextDataName and
        /// noButtonTextDataName start as null, so readers of those two must allow for null until
        /// they are set.
        /// </summary>
        bool needsConfirm = false;
        string confirmMessage = string.Empty;
        bool isConfirmMessageFromDataName = false;
        string confirmMessageDataName = string.Empty;

        string confirmDialogYesButtonText = string.Empty;
        bool isYesButtonTextFromDataName = false;
        string yesButtonTextDataName;

        string confirmDialogNoButtonText = string.Empty;
        bool isNoButtonTextFromDataName = false;
        string noButtonTextDataName;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Behavior" })]        
        public bool NeedsConfirm
        {
            get { return needsConfirm; }
            set
            {
                // Notification fires only on a real change, so assigning the current value again
                // raises no PropertyChanged. All the confirmation setters in both classes follow
                // this pattern.
                if (needsConfirm != value)
                {
                    needsConfirm = value;
                    OnPropertyChanged("NeedsConfirm");
                }
            }
        }

        /// <summary>
        /// These attributes hide the literal message when confirmation is off or when
        /// IsConfirmMessageFromDataName is true. ConfirmMessageDataName carries the opposite
        /// condition on that flag, so with confirmation on the two properties take turns in the
        /// property grid.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { "Behavior" })]        
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", true)]
        public string ConfirmationMessage
        {
            get { return confirmMessage; }
            set
            {
                if (confirmMessage != value)
                {
                    confirmMessage = value;
                    OnPropertyChanged("ConfirmationMessage");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Confirmation Message From Data Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        public bool IsConfirmMessageFromDataName
        {
            get { return isConfirmMessageFromDataName; }
            set
            {
                if (isConfirmMessageFromDataName != value)
                {
                    isConfirmMessageFromDataName = value;
                    OnPropertyChanged("IsConfirmMessageFromDataName");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Confirmation Message Data Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", false)]
        [TorveNor.Design.Properties.Attributes.FormDataPickerEditor]
        public string ConfirmMessageDataName
        {
            get { return confirmMessageDataName; }
            set
            {
                if (confirmMessageDataName != value)
                {
                    confirmMessageDataName = value;
                    OnPropertyChanged("ConfirmMessageDataName");
                }
            }
        }

        /// <summary>
        /// The yes-label pair works like the message pair: this property and YesButtonTextDataName
        /// carry opposite IsYesButtonTextFromDataName conditions. The no-label pair repeats the
        /// pattern with IsNoButtonTextFromDataName.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Yes Button Text On Confirm Dialog", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", true)]
        public string ConfirmDialogYesButtonText
        {
            get { return confirmDialogYesButtonText; }
            set
            {
                if (confirmDialogYesButtonText != value)
                {
                    confirmDialogYesButtonText = value;
                    OnPropertyChanged("ConfirmDialogYesButtonText");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Yes Button Text From Data Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        public bool IsYesButtonTextFromDataName
        {
            get { return isYesButtonTextFromDataName; }
            set
            {
                if (isYesButtonTextFromDataName != value)
                {
                    isYesButtonTextFromDataName = value;
                    OnPropertyChanged("IsYesButtonTextFromDataName");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(125, "Yes Button Text Data Name", new string[] { "Behavior" })]        
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", false)]
        [TorveNor.Design.Properties.Attributes.FormDataPickerEditor]
        public string YesButtonTextDataName
        {
            get { return yesButtonTextDataName; }
            set
            {
                if (yesButtonTextDataName != value)
                {
                    yesButtonTextDataName = value;
                    OnPropertyChanged("YesButtonTextDataName");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(126, "No Button Text On Confirm Dialog", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", true)]
        public string ConfirmDialogNoButtonText
        {
            get { return confirmDialogNoButtonText; }
            set
            {
                if (confirmDialogNoButtonText != value)
                {
                    confirmDialogNoButtonText = value;
                    OnPropertyChanged("ConfirmDialogNoButtonText");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(127, "No Button Text From Data Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        public bool IsNoButtonTextFromDataName
        {
            get { return isNoButtonTextFromDataName; }
            set
            {
                if (isNoButtonTextFromDataName != value)
                {
                    isNoButtonTextFromDataName = value;
                    OnPropertyChanged("IsNoButtonTextFromDataName");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(128, "No Button Text Data Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", false)]
        [TorveNor.Design.Properties.Attributes.FormDataPickerEditor]
        public string NoButtonTextDataName
        {
            get { return noButtonTextDataName; }
            set
            {
                if (noButtonTextDataName != value)
                {
                    noButtonTextDataName = value;
                    OnPropertyChanged("NoButtonTextDataName");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", new string[] { "Common Properties" })]
        public string OutcomePathName
        {
            // This is the same ComponentName that Text exposes. This view is checked by
            // OutcomePathNameValidation, while Text carries EmptyStringRule, so one stored value
            // meets different rules depending on which property is edited.
            get { return ComponentName; }
            set { ComponentName = value; }
        }

        public string[] PossibleOutcomeNames
        {
            get
            {
                // We don't need a list of outcomes in this component because it will only have 1 outcome.
                if (string.IsNullOrEmpty(OutcomePathName)) return new string[0];
                // A null or empty name yields an empty array rather than an array holding an empty
                // string, so callers see zero outcomes until a name is set. For example, the name
                // "Submit" gives {"Submit"}.
                return new string[] { OutcomePathName };
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null, not an empty array, when no image is assigned; otherwise the usages
            // come straight from the ImageInfo.
            return ImageInfo == null ? null : ImageInfo.GetElementUsages();
        }
    }

    /// <summary>
    /// The SilverImageCloseButton component provides an "X" to exit and close a dialog from within a dialog container 
    /// </summary>
    public class SilverImageCloseButton : ContentBase<object>, IElementLinkProvider
    {
        /// <summary>
        /// Close-button variant: it keeps only an image and a plain confirmation message, with no
        /// data-name alternatives, no CSS class and no outcome path. Its settings are grouped under
        /// the Data and Action Confirmation categories.
        /// </summary>
        ImageInfo imageInfo;

        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Data" })]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        bool needsConfirm = false;
        string confirmMessage = string.Empty;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { "Action Confirmation" })]
        
        public bool NeedsConfirm
        {
            get { return needsConfirm; }
            set
            {
                if (needsConfirm != value)
                {
                    needsConfirm = value;
                    OnPropertyChanged("NeedsConfirm");
                }
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { "Action Confirmation" })]
        [PropertyHiddenByValue("NeedsConfirm", false)]
        public string ConfirmationMessage
        {
            get { return confirmMessage; }
            set
            {
                if (confirmMessage != value)
                {
                    confirmMessage = value;
                    OnPropertyChanged("ConfirmationMessage");
                }
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Same rule as SilverImageButton.GetElementUsages: null when there is no image.
            return ImageInfo == null ? null : ImageInfo.GetElementUsages();
        }
    }
}
