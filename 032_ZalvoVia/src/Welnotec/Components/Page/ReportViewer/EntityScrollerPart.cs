/*
 * Holds the report that supplies the scroller's entities and a CSS class, both saved with the
 * part. GetElementUsages turns a non-blank report id into an element link.
 */
namespace Welnotec.Components.Page.ReportViewer
{
    using TorveNor;
    using TorveNor.Design;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using NorbeTix.UI.Controls;

    public class EntityScrollerPart : SilverPart, IElementLinkProvider
    {
        /// <summary>
        /// Starts empty, so a new part reports no usages.
        /// </summary>
        private string entitiesReportId = string.Empty;
        private string controlCssClass;

        [WritableValue]
        [PropertyClassification(0, "Entities report", new[] { TorveNor.Design.Form.FormDesignerTabs.Reports })]
        [ReportPickerEditor]
        public string EntitiesReportId
        {
            get
            {
                return entitiesReportId;
            }
            set
            {
                // Returns early on an unchanged value, so no notification is raised then.
                if (entitiesReportId == value)
                    return;

                entitiesReportId = value;
                OnPropertyChanged("EntitiesReportId");
            }
        }

        [WritableValue]
        [PropertyClassification(100, "Control Css Class", new[] { TorveNor.Design.Form.FormDesignerTabs.View })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ControlCssClass
        {
            get { return this.controlCssClass; }
            set
            {
                this.controlCssClass = value;
                this.OnPropertyChanged("ControlCssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // The role is passed as the literal string "Entities Report". Null is returned when
            // the id is blank.
            return string.IsNullOrWhiteSpace(this.EntitiesReportId) ? null : new[] { new ElementUsageData { ToEntityId = this.EntitiesReportId, Role = "Entities Report" } };
        }
    }
}
