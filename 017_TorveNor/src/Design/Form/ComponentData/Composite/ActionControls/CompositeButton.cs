/*
 * Adapts the inherited button for simple forms. It sets a default "Button" name, a new GUID id and
 * a 120 by 40 size. It hides several inherited settings from the property editor, and reports
 * "Button" as the default outcome name.
 */
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using Welnotec.Components;

namespace TorveNor.Design.Form.ComponentData.Composite.ActionControls
{
    public class CompositeButton : SilverButton
    {
        public CompositeButton()
        {
            defaultComponentName = "Button";
            ComponentId = System.Guid.NewGuid().ToString();
            RequestedWidth = 120;
            RequestedHeight = 40;
        }

        /// <summary>
        /// Like the overrides below it, this only passes through to the base and exists to add
        /// PropertyHidden.
        /// </summary>
        [PropertyHidden]
        public override ButtonActionType ButtonActionType { get => base.ButtonActionType; set => base.ButtonActionType = value; }

        [PropertyHidden]
        public override string CssClass { get => base.CssClass; set => base.CssClass = value; }

        [PropertyHidden]
        public override bool OverrideRequiredMessage { get => base.OverrideRequiredMessage; set => base.OverrideRequiredMessage = value; }

        [PropertyHidden]
        public override bool UseFormFont { get => base.UseFormFont; set => base.UseFormFont = value; }

        [PropertyHidden]
        public override bool SpecifyVisibility { get => base.SpecifyVisibility; set => base.SpecifyVisibility = value; }

        [PropertyHidden]
        public override bool OverrideBackgroundColor { get => base.OverrideBackgroundColor; set => base.OverrideBackgroundColor = value; }

        [PropertyHidden]
        public override LabelAttributes TextFont { get => base.TextFont; set => base.TextFont = value; }

        /// <summary>
        /// Fixes the default outcome name to "Button" whatever the component is named.
        /// </summary>
        protected override string GetDefaultOutcomeName()
        {
            return "Button";
        }
    }
}
