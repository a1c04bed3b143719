/*
 * Designer-side start-flow button whose properties the form designer stores and shows in its
 * property grid. The caption has no field of its own and is kept in ComponentName. Font and
 * background colour each come as a pair: a flag, plus a value whose visibility in the grid follows
 * that flag through PropertyHiddenByValue. Setters either set the field and call
 * OnPropertyChanged, or go through ChangeProperty, which also receives the names of properties
 * tied to the one being changed.
 */
using System;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.ConfigurationStorage;

namespace Welnotec.Components
{
    public class SilverStartFlowButton : BaseStartFlowButton<Object>
    {
        /// <summary>
        /// Backing store for TextFont; GetLabelAttributes receives it by ref, so it may be filled
        /// or replaced there.
        /// </summary>
        LabelAttributes buttonFontAttributes;
        [WritableValue]
        [PropertyClassification(0, "Text", new string[] { "Common Properties" })]
        [EmptyStringRule(BreakLevel.SevereUsabilityIssue)]
        public string Text
        {
            get
            {
                // Reading or writing Text reads or writes ComponentName, so renaming the component
                // and editing the caption are the same change.
                return ComponentName;
            }
            set
            {
                ComponentName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            get
            {
                // Both the form-font flag and the stored attributes go to GetLabelAttributes,
                // which picks what to return; the ref lets it assign the field too.
                return GetLabelAttributes(useFormFont, ref buttonFontAttributes);
            }
            set
            {
                // A null value becomes a fresh LabelAttributes, so a set never leaves the field
                // null.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // TextFont is named along with UseFormFont because both the font property's
                // visibility and its getter depend on this flag.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        bool useFormFont = false;
        bool overrideBackgroundColor = false;
        /// <summary>
        /// Null until a colour is chosen.
        /// </summary>
        DesignerColor backgroundColor = null;

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", new string[] { "View" })]
        public bool OverrideBackgroundColor
        {
            get
            {
                return overrideBackgroundColor;
            }
            set
            {
                // BackgroundColor is named too, since its visibility in the grid follows this
                // flag.
                this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        [WritableValue]
        [PropertyClassification(50, "Background Color", new string[] { "View" })]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }
    }
}
