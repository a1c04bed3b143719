/*
 * A report viewer that makes the inherited default report persisted and editable with a report
 * picker on the Behavior tab.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;

    public class FolderViewer : ReportViewerPart
    {
        [WritableValue]
        [ReportPickerEditor]
        [PropertyClassification(12, "Default Report", new[] { TorveNor.Design.Form.FormDesignerTabs.Behavior })]
        public override string DefaultReportID
        {
            get
            {
                return defaultReportId;
            }
            set
            {
                // Stores into the inherited field and raises a notification only when the value
                // actually changes.
                if (defaultReportId != value)
                {
                    defaultReportId = value;
                    OnPropertyChanged("DefaultReportID");
                }
            }
        }
    }
}
