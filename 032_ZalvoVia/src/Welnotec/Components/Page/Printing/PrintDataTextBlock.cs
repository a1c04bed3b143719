/*
 * A form component that, on print export, emits a template data element. The element names which
 * kind of page template data to show and is sized to the component's requested dimensions.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.Printing
{
    [Writable]
    public class PrintDataTextBlock : SilverFormComponentBase, IPrintExport
    {
        /// <summary>
        /// Defaults to AsOf, so a newly placed block exports that data kind until it is changed.
        /// </summary>
        private PrintPageTemplateDataType dataType = PrintPageTemplateDataType.AsOf;

        [WritableValue]
        [PropertyClassification(10, "Data", new[] { "Print Template Data" })]
        public PrintPageTemplateDataType DataType
        {
            get
            {
                return dataType;
            }
            set
            {
                // Assigning the current value returns early and raises no change notification.
                if (dataType == value)
                    return;

                dataType = value;
                OnPropertyChanged("DataType");
            }
        }

        public ExportElement Export(PrintExportContext context)
        {
            var exportData = new ExportTemplateData() { ExportData = dataType };
            // The requested sizes are doubles, and the int cast truncates them to whole pixels.
            // For example, 120.7 becomes 120.
            exportData.Height = ExportDimension.FromPixels((int)RequestedHeight);
            exportData.Width = ExportDimension.FromPixels((int)RequestedWidth);

            return exportData;
        }
    }
}
