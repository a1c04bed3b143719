/*
 * A designer component for a button that provides a Click form event. It holds the button text,
 * label styling, an option to take the text from a data name, an optional background colour
 * override and a CSS class. Most setters go through ChangeProperty with the names to notify.
 * UseFormFont also names LabelAttributes, because the LabelAttributes getter takes its result from
 * GetLabelAttributes using useFormFont. The component reports that it needs no data name.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Utilities;


namespace Welnotec.Components
{
    [Writable]
    public class SilverEventButton :ContentBase<object>, ISilverFormPostbackComponent,ISilverFormEventsProvider, IFormComponent
    {
        /// <summary>
        /// A public field, not a property, so assigning it calls no change notification. The
        /// PropertyHidden attribute marks it as hidden.
        /// </summary>
        [PropertyHidden]
        public string DisplayText;
        /// <summary>
        /// This default is the initial Text. The EmptyStringRule on Text is set at the Fatal break
        /// level.
        /// </summary>
        private string text = "Raise Event";

        /// <summary>
        /// The getter passes this backing field by ref to GetLabelAttributes, so that call can read
        /// or replace the stored value.
        /// </summary>
        LabelAttributes labelAttributes;


        [WritableValue]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(TorveNor.BreakLevel.Fatal)]
        public string Text
        {
            get { return text; }
            set
            {
                this.ChangeProperty(ref this.text, value, new string[] { "Text" });
            }
        }

        private bool useFormFont = false;

        [WritableValue]
        [PropertyClassification(2, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The result depends on useFormFont as well as on the stored attributes.
                return this.GetLabelAttributes(useFormFont, ref labelAttributes);
            }
            set
            {
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return this.useFormFont; }
            set
            {
                // LabelAttributes is named together with UseFormFont because changing the flag
                // changes what the LabelAttributes getter returns.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        /// <summary>
        /// The WritableValue attribute sits on this private field, while the public
        /// TextFromDataName property carries the ClientOption and classification attributes.
        /// </summary>
        [WritableValue]
        private bool _textFromDataName = false;

        [ClientOption]
        [PropertyClassification(16, "Text From Data Name", "View")]
        public bool TextFromDataName
        {
            get { return _textFromDataName; }
            set { _textFromDataName = value; this.OnPropertyChanged("TextFromDataName"); }
        }

        [WritableValue]
        private string _textDataName;

        [ClientOption]
        [PropertyHiddenByValue("TextFromDataName", true, false)]
        [PropertyClassification(17, "Data Name", "View")]
        [FormDataPickerEditor]
        public string TextDataName
        {
            get { return _textDataName; }
            set { _textDataName = value; this.OnPropertyChanged("TextDataName"); }
        }

        /// <summary>
        /// Builds a new one-element array on each read, holding only Click.
        /// </summary>
        public TorveNor.ComponentData.FormTriggerType[] ProvidedEvents
        {
            get
            {
                return new TorveNor.ComponentData.FormTriggerType[] { TorveNor.ComponentData.FormTriggerType.Click};
            }

        }

        private bool overrideBackgroundColor = false;
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", "View")]
        public bool OverrideBackgroundColor { get { return this.overrideBackgroundColor; } set { this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor"); } }

        /// <summary>
        /// Null means no colour has been chosen.
        /// </summary>
        private DesignerColor backgroundColor = null;
        [WritableValue]
        [PropertyClassification(50, "Background Color", "View")]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor { get { return backgroundColor; } set { this.ChangeProperty(ref this.backgroundColor, value, "BackgroundColor"); } }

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
        /// Always false, and marked hidden.
        /// </summary>
        [PropertyHidden]
        public override bool IsDataNameRequired
        {
            get
            {
                return false;
            }
        }
                
    }
}
