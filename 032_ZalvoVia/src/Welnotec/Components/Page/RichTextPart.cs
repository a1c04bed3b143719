/*
 * Page part that holds rich text and a CSS class, and takes part in print export. Export wraps the
 * current RichText as the HTML of an export element tagged with the part's component id.
 */
using System;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Page;

namespace Welnotec.Components.Page
{
    public class RichTextPart : SilverPart, IPrintExport
    {
        private String richText;

        [WritableValueAttribute]
        [PropertyClassification(0, "Rich Text", "Label")]
        [RichTextInputEditor]
        public String RichText
        {
            get { return this.richText; }
            set
            {
                this.richText = value;
                this.OnPropertyChanged("RichText");
            }
        }

        private string cssClass;
        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }


        public ExportElement Export(PrintExportContext context)
        {
            // A new element is built on every call and returned even when RichText is null or
            // empty; this export never returns null.
            ExportHtmlText textBlock = new ExportHtmlText();
            textBlock.Id = this.ComponentId;
            textBlock.HtmlText = this.RichText;

            return textBlock;
        }
    }
}
