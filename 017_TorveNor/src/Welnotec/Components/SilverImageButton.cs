/*
 * Defines a form-designer component that shows a clickable image and acts as a button. The button
 * can ask for a yes/no confirmation before it acts, and each confirmation text (message, Yes
 * caption, No caption) comes either from a fixed designer property or from a named form data item.
 * Designer properties raise OnPropertyChanged, and most of them skip the notification when the
 * value is unchanged. ConsumeData and SetControlValue copy data values into the private text
 * fields, while ControlValues and InputData report the same data names back out. OutcomePathName
 * falls back to ComponentName, validation flags a missing image or empty data names, and export
 * appends the image's stored document.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Core;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Logging;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Utilities.Data;
using System.Xml.Serialization;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Data.ORMapper;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;


namespace Welnotec.Components
{
    /// <summary>
    /// An image button that reports a single outcome, reads its confirmation texts from form data
    /// and exports its image.
    /// </summary>
    [LegacyComponent("WelnotecComponents", "ImageButton", TorveNor.Design.Form.PreferredTab.None, "Images/silverfox/ImageButton.png", "Images/silverfox/ImageButtonGrey.png", false, "Welnotec.Components, Welnotec.Components.Test", true, "uo5hdWJi1DYJK5ZCTxcyYw==", false, "This control is a clickable image, to be used as a button.", true)]
    public class SilverImageButton :
                         ContentBase<object>,
                         IConfigurableComponent,
                         IComponentReplacement,
                         IActionableFormComponent,
                         NorbeTix.UI.Core.FormDesignerModel.ISilverFormOutcomePathProvider,
                         ISilverFormDataConsumer,
                         IElementLinkProvider,
                         IExportable
    {

        /// <summary>
        /// Backing field for AltText; the WritableValue attribute sits on this field, not on the
        /// AltText property.
        /// </summary>
        [WritableValue]
        private String altText = String.Empty;

        /// <summary>
        /// Backs ConfirmationMessage, but ConsumeData and SetControlValue also overwrite it with a
        /// data value, so at run time a message set in the designer can be replaced by form data.
        /// </summary>
        private String confirmMessage = String.Empty;
        private String confirmMessageDataName = String.Empty;
        private String confirmDialogYesButtonText = String.Empty;
        private String confirmDialogNoButtonText = String.Empty;
        private String confirmationText = String.Empty;
        /// <summary>
        /// Captions read from form data; they are separate from the designer-set
        /// ConfirmDialogYesButtonText and ConfirmDialogNoButtonText, and ControlValues reports
        /// these data-read values.
        /// </summary>
        private String yesButtonText = String.Empty;
        private String noButtonText = String.Empty;


        private ImageInfo imageInfo;
        private string outcomePathName;
        private string cssClass;

        private bool needsConfirm = false;
        /// <summary>
        /// Each flag picks, for one text, whether it comes from the fixed property or from the data
        /// item named by the matching DataName field.
        /// </summary>
        private bool isConfirmMessageFromDataName;
        private bool isYesButtonTextFromDataName;
        private string yesButtonTextDataName;
        private bool isNoButtonTextFromDataName;
        private string noButtonTextDataName;

        public SilverImageButton()
        {
            Initialize();
        }

        /// <summary>
        /// Gives each new instance a fresh GUID as its id, the default name "Image Button" and a
        /// requested size of 120 by 30.
        /// </summary>
        private void Initialize()
        {
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Image Button";
            RequestedWidth = 120;
            RequestedHeight = 30;

        }

        /// <summary>
        /// Image Button Image Info
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Image", "Common Properties")]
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
        [PropertyClassification(2, "Alt Text", "Common Properties")]
        public String AltText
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
        
        
        [WritableValue]
        [EmptyStringRule(TorveNor.BreakLevel.Warning)]
		[PropertyHidden()]
		[PropertyClassification(1, "Text", "Common Properties")]
        public String Text
        {
            // Text is an alias for ComponentName, so setting Text renames the component and goes
            // through the overridden setter that raises the ComponentName notification.
            get { return ComponentName; }
            set { ComponentName = value; }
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

        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", "Behavior")]
        public bool NeedsConfirm
        {
            get
            {
                return needsConfirm;
            }
            set
            {
                // Returning on an equal value keeps listeners from getting a notification that
                // changes nothing; the other confirmation properties follow the same pattern.
                if(needsConfirm == value)
                {
                    return;
                }
                needsConfirm = value;
                OnPropertyChanged("NeedsConfirm");
            }
        }

        /// <summary>
        /// The message that will be shown in a yes/no dialog should the button be clicked
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", true, true)]
        public string ConfirmationMessage
        {
            get
            {
                return confirmMessage;
            }
            set
            {
                if (confirmMessage == value)
                {
                    return;
                }
                confirmMessage = value;
                OnPropertyChanged("ConfirmationMessage");
            }
        }

        /// <summary>
        /// When true, the designer hides ConfirmationMessage and shows ConfirmMessageDataName, and
        /// ConsumeData, ControlValues and InputData then use the data name.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(121, "Confirmation Message From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsConfirmMessageFromDataName
        {
            get => isConfirmMessageFromDataName;
            set
            {
                if (isConfirmMessageFromDataName == value)
                {
                    return;
                }
                isConfirmMessageFromDataName = value;
                OnPropertyChanged("IsConfirmMessageFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(122, "Confirmation Message Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsConfirmMessageFromDataName", false, true)]
        [FormDataPickerEditor(false)]
        public string ConfirmMessageDataName
        {
            get
            {
                return confirmMessageDataName;
            }
            set
            {
                if (confirmMessageDataName == value)
                {
                    return;
                }
                confirmMessageDataName = value;
                OnPropertyChanged("ConfirmMessageDataName");
            }
        }

        /// <summary>
        /// The caption will appear on the Yes button on the confirmation dialog.  If empty the default 'Yes' is used
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(123, "Yes Button Text On Confirm Dialog", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", true, true)]
        public string ConfirmDialogYesButtonText
        {
            get
            {
                return confirmDialogYesButtonText;
            }
            set
            {
                if (confirmDialogYesButtonText == value)
                {
                    return;
                }
                confirmDialogYesButtonText = value;
                OnPropertyChanged("ConfirmDialogYesButtonText");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(124, "Yes Button Text From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsYesButtonTextFromDataName
        {
            get => isYesButtonTextFromDataName;
            set
            {
                if (isYesButtonTextFromDataName == value)
                {
                    return;
                }
                isYesButtonTextFromDataName = value;
                OnPropertyChanged("IsYesButtonTextFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(125, "Yes Button Text Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsYesButtonTextFromDataName", false, true)]
        [FormDataPickerEditor(false)]
        public string YesButtonTextDataName
        {
            get
            {
                return yesButtonTextDataName;
            }
            set
            {
                if (yesButtonTextDataName == value)
                {
                    return;
                }
                yesButtonTextDataName = value;
                OnPropertyChanged("YesButtonTextDataName");
            }
        }

        /// <summary>
        /// The caption will appear on the No button on the confirmation dialog.  If empty the default 'No' is used
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(126, "No Button Text On Confirm Dialog", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", true, true)]
        public string ConfirmDialogNoButtonText
        {
            get
            {
                return confirmDialogNoButtonText;
            }
            set
            {
                if (confirmDialogNoButtonText == value)
                {
                    return;
                }
                confirmDialogNoButtonText = value;
                OnPropertyChanged("ConfirmDialogNoButtonText");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(127, "No Button Text From Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        public bool IsNoButtonTextFromDataName
        {
            get => isNoButtonTextFromDataName;
            set
            {
                if (isNoButtonTextFromDataName == value)
                {
                    return;
                }
                isNoButtonTextFromDataName = value;
                OnPropertyChanged("IsNoButtonTextFromDataName");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(128, "No Button Text Data Name", "Behavior")]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [PropertyHiddenByValue("IsNoButtonTextFromDataName", false, true)]
        [FormDataPickerEditor(false)]
        public string NoButtonTextDataName
        {
            get
            {
                return noButtonTextDataName;
            }
            set
            {
                if (noButtonTextDataName == value)
                {
                    return;
                }
                noButtonTextDataName = value;
                OnPropertyChanged("NoButtonTextDataName");
            }
        }

        

        /// <summary>
        /// The name of the component
        /// </summary>
        [EmptyStringRule]
        [WritableValue]
        [PropertyClassification(0, "Name", "Common Properties")]
        public override string ComponentName
        {
            get { return base.ComponentName; }
            set
            {
                // While outcomePathName is still blank, renaming here also changes the
                // OutcomePathName the getter falls back to.
                base.ComponentName = value;
                this.OnPropertyChanged("ComponentName");
            }
        }

        

        [ClientOption]
        [WritableValue]
        [OutcomePathNameValidation]
        [PropertyClassification(1, "Outcome Name", "Common Properties")]
        public String OutcomePathName
        {
            get
            {
                // The getter stores the fallback in the field, so it sticks. For example, if the
                // name is "Image Button" and no outcome is set, the first read stores "Image
                // Button", and a later rename to "Save" leaves the outcome as "Image Button".
                if (string.IsNullOrWhiteSpace(outcomePathName))
                {
                    outcomePathName = ComponentName;
                }

                return outcomePathName;
            }
            set
            {
                // This is the raw field value taken before ChangeProperty overwrites it; it can
                // still be null if the getter was never read.
                var oldValue = outcomePathName;
                // The rename event fires only when ChangeProperty reports a change; for a blank
                // value it passes the name the getter reports, not the blank value.
                if (this.ChangeProperty(ref outcomePathName, value, "OutcomePathName"))
                    this.OnOutComePathChanged(oldValue, string.IsNullOrWhiteSpace(value) ? OutcomePathName : value);
            }
        }

        public String[] PossibleOutcomeNames
        {
            get
            {
                // Returns an empty array only when the outcome field is blank and ComponentName is
                // null or empty, because otherwise the getter's fallback supplies a name.
                if (string.IsNullOrEmpty(OutcomePathName))
                {
                    return new String[] { };
                }
                return new String[] { OutcomePathName };
            }
        }

        /// <summary>
        /// Returns null when no image is selected.
        /// </summary>
        public TorveNor.Design.ElementUsageData[] GetElementUsages()
        {
            return this.ImageInfo?.GetElementUsages();
        }

        /// <summary>
        /// Only a string stored under "imageId" sets the image, as a stored-image reference; other
        /// keys are ignored, and a missing or non-string value leaves ImageInfo unchanged. data
        /// must not be null, because ContainsKey is called on it.
        /// </summary>
        public void Configure(Dictionary<string, object> data)
        {
            if(data.ContainsKey("imageId") && data["imageId"] != null && data["imageId"] is string)
            {
                this.ImageInfo = new ImageInfo()
                {
                    ImageType = ImageInfoType.StoredImage,
                    ImageId = (string)data["imageId"]
                };
            }
        }

        /// <summary>
        /// Lists OutcomePathName as the single property returned for IComponentReplacement merging.
        /// </summary>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[] { "OutcomePathName" };
        }


        /// <summary>
        /// Starts with the base issues, then adds a Fatal issue for a missing image. The three
        /// data-name checks run only when NeedsConfirm is set. For example, with NeedsConfirm and
        /// IsYesButtonTextFromDataName both true and YesButtonTextDataName set to "", the method
        /// adds one Fatal issue for YesButtonTextDataName.
        /// </summary>
        public override TorveNor.ValidationIssue[] GetValidationIssues()
        {
            var result = new List<ValidationIssue>();
            result.AddRange(base.GetValidationIssues());
            if (ImageInfo == null)
            {
                result.Add(new TorveNor.ValidationIssue(ImageInfo, "Image not selected", null, TorveNor.BreakLevel.Fatal, "ImageInfo"));
            }
            if (NeedsConfirm)
            {
                if (IsConfirmMessageFromDataName && string.IsNullOrEmpty(ConfirmMessageDataName)) { result.Add(new ValidationIssue(ConfirmMessageDataName, "Confirmation Message Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "ConfirmMessageDataName")); }
                if (IsYesButtonTextFromDataName && string.IsNullOrEmpty(YesButtonTextDataName)) { result.Add(new ValidationIssue(YesButtonTextDataName, "Yes Button Text Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "YesButtonTextDataName")); }
                if (IsNoButtonTextFromDataName && string.IsNullOrEmpty(NoButtonTextDataName)) { result.Add(new ValidationIssue(NoButtonTextDataName, "No Button Text Data Name cannot be empty", null, TorveNor.BreakLevel.Fatal, "NoButtonTextDataName")); }
            }
            return result.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Copies a value only when the text's flag is on, its data name is non-empty and the key
        /// is present. A null value becomes "", and a missing key keeps the previous text.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(confirmMessageDataName))
            {
                if (data.ContainsKey(confirmMessageDataName))
                {
                    var dataValue = data[confirmMessageDataName];
                    confirmMessage = (dataValue ?? string.Empty).ToString();
                }
            }
            if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName))
            {
                if (data.ContainsKey(YesButtonTextDataName))
                {
                    var dataValue = data[YesButtonTextDataName];
                    yesButtonText = (dataValue ?? string.Empty).ToString();
                }
            }
            if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName))
            {
                if (data.ContainsKey(NoButtonTextDataName))
                {
                    var dataValue = data[NoButtonTextDataName];
                    noButtonText = (dataValue ?? string.Empty).ToString();
                }
            }
        }

        /// <summary>
        /// Unlike ConsumeData, this reads a value whenever a data name is set, whatever the
        /// IsXFromDataName flags say, and a null value keeps the previous text instead of clearing
        /// it.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            // A null or empty dictionary leaves all three texts as they are.
            if (dataDictionary == null || dataDictionary.Count == 0)
            {
                return;
            }
            if(!string.IsNullOrEmpty(ConfirmMessageDataName))
            {
                var value = dataDictionary[ConfirmMessageDataName];
                if(value != null)
                {
                    confirmMessage = value?.ToString();
                }
            }
            if (!string.IsNullOrEmpty(YesButtonTextDataName))
            {
                var value = dataDictionary[YesButtonTextDataName];
                if(value != null)
                {
                    yesButtonText = value?.ToString();
                }
            }
            if (!string.IsNullOrEmpty(NoButtonTextDataName))
            {
                var value = dataDictionary[NoButtonTextDataName];
                if(value != null)
                {
                    noButtonText = value?.ToString();
                }
            }
        }

        /// <summary>
        /// Builds a new list from the given entities, so the input array is not modified, and
        /// appends the image's Document when the helper returns one. A null entities array makes
        /// the List constructor throw.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            List<IORMEntity> result = new List<IORMEntity>(entities);
            Document entity = ImageInfoHelper.GetExportEntityFromImageInfo(this.ImageInfo);
            if (entity != null)
            {
                result.Add(entity);
            }
            return result.ToArray();
        }


        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // Adds a pair only for a text whose flag is on and whose name is non-empty, and
                // sends a null text as "". For example, with only the confirm flag on, the name
                // "msg" and a null confirmMessage, the result is the single pair ("msg", "").
                List<DataPair> result = new List<DataPair>();
                if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(ConfirmMessageDataName))
                {
                    result.Add(new DataPair(ConfirmMessageDataName, confirmMessage ?? string.Empty));
                }
                if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName))
                {
                    result.Add(new DataPair(YesButtonTextDataName, yesButtonText ?? string.Empty));
                }
                if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName))
                {
                    result.Add(new DataPair(NoButtonTextDataName, noButtonText ?? string.Empty));
                }
                // Returns an empty array when nothing qualifies, whereas InputData returns null in
                // that case.
                return result.Count <= 0 ? new DataPair[0] : result.ToArray();
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                // Uses the same selection as ControlValues, and declares each qualifying data name
                // with the string type.
                List<DataDescription> result = new List<DataDescription>();
                if (IsConfirmMessageFromDataName && !string.IsNullOrEmpty(ConfirmMessageDataName))
                {
                    result.Add(new DataDescription((QuameVex)typeof(string), ConfirmMessageDataName, false, false, true));
                }
                if (IsYesButtonTextFromDataName && !string.IsNullOrEmpty(YesButtonTextDataName))
                {
                    result.Add(new DataDescription((QuameVex)typeof(string), YesButtonTextDataName, false, false, true));
                }
                if (IsNoButtonTextFromDataName && !string.IsNullOrEmpty(NoButtonTextDataName))
                {
                    result.Add(new DataDescription((QuameVex)typeof(string), NoButtonTextDataName, false, false, true));
                }
                return result.Count <= 0 ? null : result.ToArray();
            }
        }
    }
}
