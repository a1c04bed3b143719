/*
 * A designer button component that keeps its label text, font, optional background colour and CSS
 * class as writable options. Text has no field of its own and reads and writes ComponentName, so
 * the initial "Post Back" serves as both name and label. Most setters go through ChangeProperty.
 * The UseFormFont and OverrideBackgroundColor setters also pass the name of the property whose
 * value or visibility depends on them. The font is resolved on each read through
 * GetLabelAttributes, using the useFormFont flag.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;

namespace Welnotec.Components
{
    public class SilverLoopBackButton : BaseLoopBackButton<object>, IActionableFormComponent, ITranslate
    {
        private bool useFormFont;
        private LabelAttributes buttonFontAttributes;
        private bool translate;
        private bool overrideBackgroundColor;
        /// <summary>
        /// Starts null and stays null until BackgroundColor is set.
        /// </summary>
        private DesignerColor backgroundColor;
        private string cssClass;

        public SilverLoopBackButton()
        {
            Initialize();
        }

        private void Initialize()
        {

            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Post Back";
            this.RequestedWidth = 120;
            this.RequestedHeight = 25;
            // Created here so the font field is non-null from construction. The TextFont setter
            // keeps it non-null afterwards.
            buttonFontAttributes = new LabelAttributes();
        }

        [TranslateValue]
        [HtmlEncodeValue]
        [TorveNor.Design.Properties.PropertyClassification(10, "Text", "Data")]
        [WritableValue]
        [ClientOption]
        [EmptyStringRule(TorveNor.BreakLevel.Fatal)]
        public string Text
        {
            // Aliases ComponentName. The EmptyStringRule at Fatal level flags empty text.
            get { return this.ComponentName; }
            set { this.ComponentName = value; }
        }


        [WritableValue]
        [TorveNor.Design.Properties.PropertyClassification(40, "Translate Text", "View")]
        public bool Translate
        {
            get { return translate; }
            set { this.ChangeProperty(ref translate, value, "Translate"); }
        }


        [ClientOption]
        [TorveNor.Design.Properties.PropertyClassification(20, "Button Font Attributes", "View")]
        [WritableValue]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes TextFont
        {
            // The field is passed by ref, so GetLabelAttributes can replace the stored object as
            // well as choose what to return.
            get { return this.GetLabelAttributes(useFormFont, ref buttonFontAttributes); }
            set
            {
                // Null input is replaced with a fresh default LabelAttributes, so the field never
                // holds null.
                if (value == null)
                {
                    buttonFontAttributes = new LabelAttributes();
                }
                else
                {
                    buttonFontAttributes = value;
                }
                OnPropertyChanged("TextFont");
            }
        }


        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // "TextFont" is passed as an extra name because the TextFont getter's result
                // depends on useFormFont.
                this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
            }
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(45, "Override Background Color", "View")]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set
            {
                // "BackgroundColor" is passed as an extra name because that property's visibility
                // is keyed to this flag.
                this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }


        [ClientOption]
        [TorveNor.Design.Properties.PropertyClassification(50, "Background Color", "View")]
        [WritableValue]
        [TorveNor.Design.Properties.PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }


        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                // Unlike the ChangeProperty setters, this assigns and notifies directly, so a
                // notification is raised even when the value is unchanged.
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

    }
}
