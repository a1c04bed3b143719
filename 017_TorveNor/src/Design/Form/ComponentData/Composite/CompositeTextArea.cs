/*
 * Extends the text box into a multi-line text area. Its Text uses a long-text property editor, and
 * it adds two client options, SpecifyMaxRows and MaxRows, with MaxRows shown in the designer
 * according to SpecifyMaxRows. Values, length limits and validation all come from
 * CompositeTextBox.
 */
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.Utils;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using Welnotec.Components;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Form.ComponentData.Composite
{
    [PersistChildren(false)]
    [AutoRegisterMethodsOnClass(true, "Data", "Editable - TextArea")]
    [ProvidesTriggerAction(typeof(FocusFormAction), FormTriggerType.Exit)]
    [ProvidesTriggerAction(typeof(ClearControlAction), FormTriggerType.Clear)]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.ValueChanged)]
    [ProvidesTriggerAction(typeof(ValueChangedAction), FormTriggerType.StoppedTyping)]
    public class CompositeTextArea : CompositeTextBox
    {
        public CompositeTextArea()
            : base()
        {
            ComponentName = "TextArea";
        }

        /// <summary>
        /// Backing fields, starting at false and 0.
        /// </summary>
        bool specifyMaxRows;
        int maxRows;

        /// <summary>
        /// Overridden only to swap in LongTextPropertyEditor(70); storage still goes through the
        /// text box's DefaultValue.
        /// </summary>
        [PropertyClassification(5, "Text", "Common Properties")]
        [PropertyHiddenByValue(nameof(StaticInput), true, false)]
        [LongTextPropertyEditor(70)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Virtual so subclasses can replace it; the rich-text box does so with hidden
        /// auto-properties.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Specify Max Rows", "Common Properties")]
        public virtual bool SpecifyMaxRows
        {
            get { return specifyMaxRows; }
            set { specifyMaxRows = value; OnPropertyChanged(nameof(SpecifyMaxRows)); }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Max Rows", "Common Properties")]
        [PropertyHiddenByValue(nameof(SpecifyMaxRows), true, false)]
        public virtual int MaxRows
        {
            get { return maxRows; }
            set { maxRows = value; OnPropertyChanged(nameof(MaxRows)); }
        }
    }
}
