/*
 * Defines a checkbox component configured in a designer, whose stored value is a nullable bool
 * kept in DefaultValue. IsChecked and IsNullableChecked are two views of that one value, and their
 * BooleanPropertyHidden attributes both key on IsThreeState. Unless IsThreeState is on,
 * DefaultValue turns null into false. TextFont comes from GetLabelAttributes using useFormFont and
 * the local field, and switches such as UseFormFont also name the property they affect when they
 * change. Translate is stored under its own key by Read and Save.
 */
using Welnotec.Components;
using TorveNor.ServiceLayer;
using System;
using TorveNor.Design.Properties;
using TorveNor;
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using System.Web.UI;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace Welnotec.Components
{
    public sealed class SilverCheckBox : DataContentBase<object, bool?>
    {
        /// <summary>
        /// Local font settings; TextFont's setter never leaves this null, but the getter may still
        /// see null before any set.
        /// </summary>
        private LabelAttributes labelAttributes;
        private string text;
        private bool isThreeState;
        private string cssClass;
        private bool useFormFont = false;
        private bool translate = true;
        private bool resizeCheckWithControl = false;
        /// <summary>
        /// Starts at 5 and may be set negative; CheckPadding reads any negative value back as 0.
        /// </summary>
        private int checkPadding = 5;

        [PropertyHidden]
        public override bool StaticInput { get; set; }

        [WritableValue]
        [PropertyClassification(20, "CheckBox Font Attributes", new string[] { ToolboxConstants.TabView })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes TextFont
        {
            // The field is passed by ref together with useFormFont, so GetLabelAttributes can
            // decide whether the local attributes or form-level ones are returned, and may assign
            // the field.
            get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
            // A null assignment is replaced with a fresh LabelAttributes, so a later read never
            // works from a null local value.
            set { if (value == null) labelAttributes = new LabelAttributes(); else labelAttributes = value; OnPropertyChanged("TextFont"); }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { ToolboxConstants.TabView })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            // TextFont is passed along with UseFormFont because TextFont's getter depends on this
            // flag.
            set { this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont"); }
        }

        [WritableValue]
        [PropertyClassification(5, "Text", new string[] { ToolboxConstants.TabCommonProperties })]
        [ClientOption]
        public string Text { get { return text; } set { text = value; OnPropertyChanged("Text"); } }

        [PropertyClassification(40, "Translate Text", new string[] { ToolboxConstants.TabView })]
        public bool Translate
        {
            get { return translate; }
            set { this.ChangeProperty(ref translate, value, "Translate"); }
        }

        [WritableValue]
        [ClientOption]
        [PropertyClassification(6, "Is Three State", new string[] { ToolboxConstants.TabBehavior })]
        public bool IsThreeState { get { return isThreeState; } set { isThreeState = value; OnPropertyChanged("IsThreeState"); } }

        [PropertyClassification(7, "Is Checked", new string[] { "Data" })]
        [BooleanPropertyHidden("IsThreeState", true)]
        public bool IsChecked
        {
            // Reads through the overridden DefaultValue, so a stored null gives false here whether
            // or not three-state is on.
            get { return DefaultValue.GetValueOrDefault(); }
            set { DefaultValue = value; OnPropertyChanged("IsChecked"); }
        }

        [PropertyClassification(7, "Is Checked", new string[] { "Data" })]
        [BooleanPropertyHidden("IsThreeState", false)]
        public bool? IsNullableChecked
        {
            // Unlike IsChecked, this passes null through when IsThreeState is true.
            get { return DefaultValue; }
            set { DefaultValue = value; }
        }

        [ClientOption]
        [WritableValue]
        [PropertyHidden]
        public override bool? DefaultValue 
        { 
            get
            {
                // Example: a stored null returns null when IsThreeState is true, but false when it
                // is false. The stored value itself is never rewritten.
                return this.IsThreeState ? base.DefaultValue : base.DefaultValue.GetValueOrDefault();
            }
            set
            {
                // Stores null as given; the two-state collapse happens only on read.
                base.DefaultValue = value;
            }
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Older saved data without the key keeps the field default of true.
            if (stream.ContainsValue("Translate"))
                Translate = stream.GetValue<bool>("Translate");
        }

        /// <summary>
        /// Used to persist any xml configuration data for this
        /// component class
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);

            // Translate has no WritableValue attribute, so it is written here explicitly, under
            // the same key that Read looks for.
            stream.Add("Translate", this.Translate);
        }

        [WritableValue]
        [PropertyClassification(100, "Resize Check With Control", new string[] { "Size and Tabs" })]
        public bool ResizeCheckWithControl
        {
            get { return resizeCheckWithControl; }
            // CheckPadding is passed as well because its PropertyHiddenByValue attribute refers to
            // this flag.
            set { this.ChangeProperty(ref resizeCheckWithControl, value, "ResizeCheckWithControl", "CheckPadding"); }
        }

        [WritableValue]
        [PropertyClassification(110, "Check Padding", new string[] { "Size and Tabs" })]
        [PropertyHiddenByValue("ResizeCheckWithControl", true, false)]
        public int CheckPadding
        {
            // Example: a stored -3 reads as 0; the field keeps -3 until it is set again.
            get { return Math.Max(0, checkPadding);}
            set { this.ChangeProperty(ref checkPadding, value, "CheckPadding"); }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[] { ToolboxConstants.TabView })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        [ClientOption]
        public string CssClass
        {
            get { return cssClass; }
            set { cssClass = value; OnPropertyChanged("CssClass"); }
        }

        [PropertyHidden]
        public override bool OverrideRequiredMessage
        {
            // Only forwards to the base property; the override exists to add PropertyHidden.
            get { return base.OverrideRequiredMessage; }
            set { base.OverrideRequiredMessage = value; }
        }
    }
}
