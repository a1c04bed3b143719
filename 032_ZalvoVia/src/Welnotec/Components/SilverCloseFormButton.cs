/*
 * Defines a button component for closing a form. Its caption is kept in ComponentName, and an
 * EmptyStringRule marks an empty caption as fatal. Font, CSS class, background color and an
 * optional confirmation prompt can be set on it. Several setters name dependent properties when
 * they change, such as ConfirmationMessage with NeedsConfirm and BackgroundColor with
 * OverrideBackgroundColor. Translate is stored under its own key by Read and Save.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public sealed class SilverCloseFormButton : ContentBase<object>
    {
        private LabelAttributes buttonFontAttributes;
        private string cssClass;
        private bool useFormFont = false;
        private bool translate = true;
        private bool needsConfirm = false;
        private string confirmMessage = string.Empty;
        private bool overrideBackgroundColor = false;
        /// <summary>
        /// Null until set; nothing here supplies a default color.
        /// </summary>
        private DesignerColor backgroundColor = null;

        [WritableValue]
        [PropertyClassification(1, "Button Text", new string[] { ToolboxConstants.TabCommonProperties })]
        [EmptyStringRule(BreakLevel.Fatal)]
        public string Text { get { return this.ComponentName; } set { this.ComponentName = value; } }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { ToolboxConstants.TabView })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // Whether the local attributes or form-level ones come back depends on
                // useFormFont, and the field is passed by ref so GetLabelAttributes may assign it.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }

            set
            {
                // A null font is replaced with a new LabelAttributes, so the stored value is never
                // null after a set.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;

                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { ToolboxConstants.TabView })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // TextFont is passed as well because its getter depends on this flag.
            set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont"); }
        }

        [PropertyClassification(40, "Translate Text", new string[] { ToolboxConstants.TabView })]
        public bool Translate
        {
            get { return translate; }
            set { this.ChangeProperty(ref translate, value, "Translate"); }
        }

        [WritableValue]
        [PropertyClassification(10, "Needs Confirmation", new string[] { ToolboxConstants.TabBehavior })]
        [ClientOption]
        public bool NeedsConfirm
        {
            get { return needsConfirm; }
            // Nothing is raised when the value is unchanged. On a change, ConfirmationMessage is
            // raised as well because its PropertyHiddenByValue attribute refers to NeedsConfirm.
            set { if (needsConfirm != value) { needsConfirm = value; OnPropertyChanged("NeedsConfirm"); OnPropertyChanged("ConfirmationMessage"); } }
        }

        [WritableValue]
        [PropertyClassification(20, "Confirmation Message", new string[] { ToolboxConstants.TabBehavior })]
        [PropertyHiddenByValue("NeedsConfirm", false, true)]
        [ClientOption]
        public string ConfirmationMessage
        {
            get { return confirmMessage; }
            // Compared with string inequality, so assigning the same text raises no change. The
            // message starts as an empty string, not null.
            set { if (confirmMessage != value) { confirmMessage = value; OnPropertyChanged("ConfirmationMessage"); } }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { ToolboxConstants.TabView })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Stored data without the key keeps the default of true.
            if (stream.ContainsValue("Translate"))
                Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            // Translate has no WritableValue attribute and is written here explicitly, under the
            // same key that Read checks.
            stream.Add("Translate", this.Translate);
        }

        [PropertyClassification(45, "Override Background Color", new string[] { ToolboxConstants.TabView })]
        [WritableValue]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set 
            { 
                // BackgroundColor is included in the names because its attribute ties it to this
                // flag.
                this.ChangeProperty(ref overrideBackgroundColor, value, 
                    new string[] { "OverrideBackgroundColor", "BackgroundColor"}); 
            }
        }

        [PropertyClassification(50, "Background Color", new string[] { ToolboxConstants.TabView })]
        [WritableValue]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            // The change goes through ChangeProperty with only its own name.
            set { this.ChangeProperty(ref backgroundColor, value, new string[] { "BackgroundColor" }); }
        }
    }
}
