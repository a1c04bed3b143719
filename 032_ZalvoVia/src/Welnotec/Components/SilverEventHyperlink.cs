/*
 * A designer component for a hyperlink that provides a Click form event. It stores the link text,
 * whether to translate it, label font settings, the underline option, horizontal and vertical
 * alignment, and a CSS class. The LabelAttributes getter delegates to GetLabelAttributes using the
 * useFormFont flag. For that reason, the UseFormFont setter also names LabelAttributes when it
 * changes. The component reports that no data name is required.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Utilities;


namespace Welnotec.Components
{
    [Writable]
    public class SilverEventHyperlink : ContentBase<object>, ISilverFormPostbackComponent,ISilverFormEventsProvider, IFormComponent
    {
        /// <summary>
        /// Passed by ref to GetLabelAttributes from the LabelAttributes getter, so that call can
        /// read or assign it.
        /// </summary>
        LabelAttributes labelAttributes;

        /// <summary>
        /// The initial link text. The Text property carries an EmptyStringRule at the Fatal break
        /// level.
        /// </summary>
        private string text = "Raise Event";
        [WritableValue]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(TorveNor.BreakLevel.Fatal)]
        public string Text
        {
            get { return this.text; }
            set { this.ChangeProperty(ref this.text, value, new string[] { "Text" }); }
        }

        /// <summary>
        /// Translation starts on.
        /// </summary>
        private bool translate = true;
        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get { return this.translate; }
            set { this.ChangeProperty(ref this.translate, value, "Translate"); }
        }

        private bool useFormFont = false;
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The returned attributes depend on useFormFont, so they can differ from the
                // stored field.
                return this.GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        /// <summary>
        /// No initializer, so this starts at the enum's zero value.
        /// </summary>
        private ShowUnderlineOptions showUnderline;
        [WritableValue]
        [PropertyClassification(21, "Show Underline", "View")]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return this.showUnderline; }
            set { this.showUnderline = value; OnPropertyChanged("ShowUnderline"); }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // Names LabelAttributes as well because its getter reads useFormFont.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

                
        public TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                // A new array holding the single Click trigger is built on each read.
                return new TorveNor.ComponentData.FormTriggerType[] { TorveNor.ComponentData.FormTriggerType.Click };
            }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }

        /// <summary>
        /// The link text starts left-aligned horizontally.
        /// </summary>
        LabelAlignment alignment = LabelAlignment.Left;

        [WritableValue]
        [PropertyClassification(30, "Alignment", "View")]
        public LabelAlignment LabelAlignment 
        { 
            get { return alignment; } 
            set 
            {
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            } 
        }

        /// <summary>
        /// The default vertical alignment is Middle.
        /// </summary>
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;


        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get { return labelVerticalAlignment; }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        [PropertyHidden]
        public override bool IsDataNameRequired
        {
            get
            {
                // Fixed at false and hidden.
                return false;
            }
        }

    }
}
