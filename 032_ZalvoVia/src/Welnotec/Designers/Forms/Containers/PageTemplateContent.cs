/*
 * Sealed form component that, when printed or exported, becomes a template-content element sized
 * in pixels to the component's requested width and height.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Welnotec.Components;
using TorveNor.Design.Properties;
using System.Windows;
using TorveNor.Design.Page;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page.Layouts;

namespace Welnotec.Designers.Forms.Containers
{
    public sealed class PageTemplateContent : NorbeTix.UI.Forms.SilverFormComponentBase, IPrintExport
    {
        public TorveNor.Design.Page.Layouts.ExportElement Export(TorveNor.Design.Page.PrintExportContext context)
        {
            ExportTemplateContent etc = new ExportTemplateContent();
            // The int cast truncates, so a requested width of 120.7 becomes 120 pixels, and the
            // height is treated the same way.
            etc.Width = ExportDimension.FromPixels((int)RequestedWidth);
            etc.Height = ExportDimension.FromPixels((int)RequestedHeight);
            return etc;
        }
    }
}
