/*
 * Adapts the inherited timer exit for simple forms. It sets a "Timer Exit" name and a 150 by 80
 * size, and gives quick edit and replacement support. Quick edit goes through the shared helper.
 * The size overrides reuse the vertical stack rules of the composite button: width reads 1,
 * maximum width is unbounded and minimum width is 0 while stacked. Setting the maximum height also
 * updates the requested height.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.ActionControls
{
    public class CompositeTimerExit : SilverTimerExit, IComponentQuickEdit, IComponentReplacement
    {
        /// <summary>
        /// ComponentName is assigned before defaultComponentName copies it, so both hold "Timer
        /// Exit".
        /// </summary>
        public CompositeTimerExit()
        {
            ComponentName = "Timer Exit";
            RequestedWidth = 150;
            RequestedHeight = 80;
            defaultComponentName = ComponentName;
        }

        /// <summary>
        /// Always false, so quick edit never offers to generate a label for this control.
        /// </summary>
        public bool CanGenerateLabel
        {
            get { return false; }
        }

        public void SetQuickEditValue(string value)
        {
			// Only the helper handles the value, since there are no sub-providers to forward to.
			CompositeControlHelper.SetQuickEditValue(this, value);
        }

        public string EditorWatermark
        {
            get
            {
                return "Set Name";
            }
        }
        /// <summary>
        /// Explicit implementation, reachable only through IComponentReplacement; the empty array
        /// means no properties are merged.
        /// </summary>
        string[] IComponentReplacement.GetMergeProperties()
        {
            return new string[0];
        }

        [ClientOption]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        [WritableValue]
        public override double RequestedHeight { get => base.RequestedHeight; set => base.RequestedHeight = value; }

        [ClientOption]
        [PropertyClassification(10, "Width", new string[] { "Size and Tabs" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedWidth { get => IsVerticalStack ? 1 : base.RequestedWidth; set => base.RequestedWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedMaxWidth { get => IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth; set => base.RequestedMaxWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(10, "Minimum Width", new[] { "Size and Tabs", "Minimum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedMinWidth { get => IsVerticalStack ? 0 : base.RequestedMinWidth; set => base.RequestedMinWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(20, "Maximum Height", new string[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        public override double RequestedMaxHeight { get => base.RequestedMaxHeight; set { base.RequestedMaxHeight = value; SetControlRequestedHeight(value); } }
    }
}
