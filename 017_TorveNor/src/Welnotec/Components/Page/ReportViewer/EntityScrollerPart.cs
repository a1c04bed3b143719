/*
 * EntityScrollerPart holds two editable settings: the id of an entities report and a CSS class.
 * Each setter raises OnPropertyChanged with the property's name. GetElementUsages turns a
 * non-blank report id into a single usage entry with the EntitiesReport role.
 */
using NorbeTix.UI.Controls;
using System.Windows;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI;
using TorveNor.Design;

namespace Welnotec.Components.Page.ReportViewer
{
    public class EntityScrollerPart : SilverPart, IElementLinkProvider
    {
        /// <summary>
        /// Starts as an empty string rather than null, so GetElementUsages returns null until a
        /// report id is assigned.
        /// </summary>
        string entitiesReportId = string.Empty;
        [WritableValue]
        [PropertyClassification(0, "Entities report", new string[] { "Reports" })]
        [ReportPickerEditor()]
        public string EntitiesReportId 
        {
            get { return this.entitiesReportId; }
            set 
            {
                // An unchanged value returns early, so assigning the same id again raises no
                // change notification.
                if (this.entitiesReportId == value) 
                    return;
                this.entitiesReportId = value;
                OnPropertyChanged("EntitiesReportId");
            }
        }

        string controlCssClass;
        [WritableValue]
        [PropertyClassification(100, "Control Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string ControlCssClass
        {
            get { return controlCssClass; }
            set 
            { 
                // Unlike EntitiesReportId, this setter raises the notification even when the value
                // is the same.
                controlCssClass = value;
                OnPropertyChanged("ControlCssClass");
            }
        }

        public EntityScrollerPart() 
        {
            this.Title = "Entity Scroller";
        }

        public ElementUsageData[] GetElementUsages()
        {
            // A null, empty or whitespace-only id counts as no report, so "  " yields no usage.
            if (!string.IsNullOrWhiteSpace(EntitiesReportId))
            {
                return new[]
                {
                    new ElementUsageData {ToEntityId = EntitiesReportId, Role = ElementUsageRole.EntitiesReport}
                };
            }
            else
            {
                // With no report chosen the result is null, not an empty array.
                return null;
            }
        }
    }
}
