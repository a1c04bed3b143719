/*
 * Configuration for a page part that shows entities taken from a chosen report. It holds the
 * report id, the names of the report fields carrying each row's id, short type name, display name
 * and hidden flag, a switch for the hidden link, and a CSS class. Every setter except CssClass
 * returns early when the value is unchanged, so a notification is raised only on a real change.
 * GetElementUsages reports the selected report as a usage with the entities-report role.
 */
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page.Resources
{
    public class ResourcesViewer : SilverPart, IElementLinkProvider
    {
        /// <summary>
        /// Empty rather than null by default. GetElementUsages treats empty or whitespace as no
        /// report chosen.
        /// </summary>
        private string entitiesReportId = string.Empty;
        /// <summary>
        /// These are the default field names looked up in the report's rows. Each one can be
        /// overridden in the designer when the report uses other column names.
        /// </summary>
        private string idFieldName = "id";
        private string shortTypeNameFieldName = "entity_type_short_name";
        private string entityFieldName = "entity_name";
        private string hiddenFieldName = "hidden";

        [WritableValue]
        [PropertyClassification(0, "Entities report", new[] { "Reports" })]
        [ReportPickerEditor]
        public string EntitiesReportId
        {
            get { return entitiesReportId; }
            set
            {
                // The static object.Equals compares the strings by value, so reassigning the same
                // id raises no notification.
                if (Equals(entitiesReportId, value))
                    return;

                entitiesReportId = value;
                OnPropertyChanged("EntitiesReportId");
            }
        }

        [WritableValue]
        [PropertyClassification(10, "ID field name", new[] { "Reports", "Fields - Actions" })]
        public string IdFieldName
        {
            get { return idFieldName; }
            set
            {
                if (Equals(idFieldName, value))
                    return;

                idFieldName = value;
                OnPropertyChanged("IdFieldName");
            }
        }

        [WritableValue]
        [PropertyClassification(11, "Short type name field name", new[] { "Reports", "Fields - Actions" })]
        public string ShortTypeNameFieldName
        {
            get { return shortTypeNameFieldName; }
            set
            {
                if (Equals(shortTypeNameFieldName, value))
                    return;

                shortTypeNameFieldName = value;
                OnPropertyChanged("ShortTypeNameFieldName");
            }
        }

        [WritableValue]
        [PropertyClassification(12, "Entity field name", new[] { "Reports", "Fields - Display" })]
        public string EntityFieldName
        {
            get { return entityFieldName; }
            set
            {
                if (Equals(entityFieldName, value))
                    return;

                entityFieldName = value;
                OnPropertyChanged("EntityFieldName");
            }
        }

        /// <summary>
        /// False by default. HiddenFieldName's visibility in the property editor is tied to this
        /// value through its attribute.
        /// </summary>
        private bool showHiddenLink;

        [WritableValue]
        [PropertyClassification(13, "Show Hidden Link", new[] { "Reports", "Fields - Display" })]
        public bool ShowHiddenLink
        {
            get { return showHiddenLink; }
            set
            {
                if (Equals(showHiddenLink, value))
                    return;

                showHiddenLink = value;
                OnPropertyChanged("ShowHiddenLink");
            }
        }

        [WritableValue]
        [PropertyClassification(14, "Hidden field name", new[] { "Reports", "Fields - Display" })]
        [PropertyHiddenByValue("ShowHiddenLink", true)]
        public string HiddenFieldName
        {
            get { return hiddenFieldName; }
            set
            {
                if (Equals(hiddenFieldName, value))
                    return;

                hiddenFieldName = value;
                OnPropertyChanged("HiddenFieldName");
            }
        }

        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string CssClass
        {
            get
            {
                return cssClass;
            }
            set
            {
                // This setter has no equality check, so assigning the same class again still
                // raises a notification.
                this.cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null, not an empty array, when the report id is null, empty or only
            // whitespace; callers must handle null. Otherwise it returns a single usage that
            // points at the report with the EntitiesReport role.
            return string.IsNullOrWhiteSpace(EntitiesReportId)
                ? null
                : new[] {new ElementUsageData() {ToEntityId = EntitiesReportId, Role = ElementUsageRole.EntitiesReport}};
        }
    }
}
