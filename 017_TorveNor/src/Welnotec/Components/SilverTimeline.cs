/*
 * Holds the designer-editable settings of a timeline component: an array of step labels, the step
 * marked as current, a CSS class for timeline items and label styling. The setters store the value
 * and raise change notifications by property name. UseFormFont also notifies LabelAttributes,
 * because the LabelAttributes getter computes its result from useFormFont through
 * GetLabelAttributes.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor;

namespace Welnotec.Components
{
    internal class SilverTimeline : ContentBase<object>
    {
        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Steps", new[] { "Timeline Data" })]
        [HtmlEncodeValue]
        public string[] Steps
        {
            get { return steps; }
            set
            {
                steps = value;
                OnPropertyChanged("Steps");
            }
        }
        string[] steps;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Current step", new[] { "Timeline Data" })]
        public string CurrentStep
        {
            get { return currentStep; }
            set
            {
                currentStep = value;
                OnPropertyChanged("CurrentStep");
            }
        }
        string currentStep;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The backing field is passed by ref together with the flag, so GetLabelAttributes can
            // assign labelAttributes while computing the result. What comes back therefore depends
            // on UseFormFont, not only on what was last set.
            get { return GetLabelAttributes(useFormFont, ref labelAttributes); }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // Both names are notified so anything bound to LabelAttributes re-reads it when
                // the flag flips, since that getter depends on useFormFont.
                ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "LabelAttributes" });
            }
        }
        bool useFormFont = false; // off by default
        LabelAttributes labelAttributes;

        [PropertyHidden]
        public override bool RespectTabbing
        {
            // Fixed at false and hidden from the property grid, so designers cannot switch it on
            // for this component.
            get { return false; }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Timeline Item Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ItemCssClass
        {
            get { return itemCssClass; }
            set
            {
                itemCssClass = value;
                OnPropertyChanged("ItemCssClass");
            }
        }
        string itemCssClass;

        public SilverTimeline() { }
    }

}
