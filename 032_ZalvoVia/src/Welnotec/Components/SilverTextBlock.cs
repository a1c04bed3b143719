/*
 * Static text label component whose text can be translated and exported for printing. After the
 * saved form is read, ReadComplete fills DisplayText with either a translation of Text or Text
 * itself, depending on the translate flag. Export then uses DisplayText, falling back to Text if
 * it was never filled, and maps the label alignments onto near, middle and far export alignments.
 * Translate lacks the WritableValue mark the other settings carry, and is instead written and read
 * by hand in Save and Read on top of the base data.
 */
using System;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;

using TorveNor;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Utilities.validation.Rules;

namespace Welnotec.Components
{
    public class SilverTextBlock : ContentBase<object>, IPrintExport, IReadComplete
    {
        private bool useFormFont = false;
        /// <summary>
        /// Protected and used by virtual members, so subclasses can work with the same stored
        /// attributes.
        /// </summary>
        protected LabelAttributes labelAttributes;
        private string text;
        private LabelAlignment alignment;
        private LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        private string cssClass;
        /// <summary>
        /// Translation is on by default, and this stays the value when a stored form has no
        /// Translate key.
        /// </summary>
        private bool translate = true; 

        [WritableValue]
        [EmptyStringRule]
        [PropertyClassification(1, "Text", "Data")]
        public virtual string Text
        {
            get { return text; }
            set
            {
                // An equality guard, so setting the same text raises no notification.
                if (text != value)
                {
                    text = value;
                    OnPropertyChanged("Text");
                }
            }

        }
        
        [PropertyClassification(40, "Translate Text", "Data")]
        public bool Translate
        {
            get
            {
                return translate;
            }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public virtual LabelAttributes Attributes
        {
            get
            {
                // The field is passed by ref so the helper can fill or replace it. The result
                // depends on useFormFont.
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                // Null is replaced by a new instance, so this setter never stores null.
                if (value == null)
                    this.labelAttributes = new LabelAttributes();
                else
                    this.labelAttributes = value;
                OnPropertyChanged("Attributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public virtual bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }

            set
            {
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "Attributes");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Alignment", "View")]
        public LabelAlignment LabelAlignment
        {
            get
            {
                // Maps Default to Left, so Default never reaches Export. Other values pass through
                // unchanged.
                return alignment == LabelAlignment.Default ? LabelAlignment.Left : alignment;
            }
            set
            {
                alignment = value;
                OnPropertyChanged("LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                // Maps Default to Middle, which is also the field's starting value.
                return labelVerticalAlignment == LabelVerticalAlignment.Default ? LabelVerticalAlignment.Middle : labelVerticalAlignment;
            }
            set
            {
                labelVerticalAlignment = value;
                OnPropertyChanged("LabelVerticalAlignment");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public string DisplayText { get; set; }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public virtual String CssClass
        {
            get => cssClass;
            set
            {
                cssClass = value;
                OnPropertyChanged(nameof(CssClass));
            }
        }

        public ExportElement Export(PrintExportContext context)
        {
            // DisplayText is null if ReadComplete has not run, and the raw Text is used then.
            string displayText = DisplayText ?? Text;
            
            ExportText returnval = new ExportText() { Text = displayText };
            
            // Only Left, Center and Right set a horizontal alignment. Any other value leaves
            // ExportText's own default in place.
            switch (LabelAlignment)
            {
                case LabelAlignment.Left:
                    returnval.HorizontalAlignment = ExportTextAlignment.Near;
                    break;
                case LabelAlignment.Center:
                    returnval.HorizontalAlignment = ExportTextAlignment.Middle;
                    break;
                case LabelAlignment.Right:
                    returnval.HorizontalAlignment = ExportTextAlignment.Far;
                    break;
            }

            // Top, Middle and Bottom map to near, middle and far. Any other value leaves the
            // vertical alignment unset.
            switch (LabelVerticalAlignment)
            {
                case LabelVerticalAlignment.Top:
                    returnval.VerticalAlignment = ExportTextAlignment.Near;
                    break;
                case LabelVerticalAlignment.Middle:
                    returnval.VerticalAlignment = ExportTextAlignment.Middle;
                    break;
                case LabelVerticalAlignment.Bottom:
                    returnval.VerticalAlignment = ExportTextAlignment.Far;
                    break;
            }
            return returnval;
        }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Read only when the key is present. The value goes through the setter, so it is
            // stored by ChangeProperty.
            if (stream.ContainsValue("Translate"))
                Translate = stream.GetValue<bool>("Translate");
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            // Always written, even when it equals the default true.
            stream.Add("Translate", Translate);
        }

        /// <summary>
        /// Must run after Read so that Text and translate are loaded. Later changes to Text do not
        /// update DisplayText until this runs again.
        /// </summary>
        public void ReadComplete()
        {
            if (translate)
            {
                DisplayText = TranslationServiceHelper.GetMyTranslatedText(Text);
            }
            else
            {
                DisplayText = Text;
            }
        }
    }
}
