/*
 * Holds the designer settings of the folder activity view: the two reports that supply comments
 * and entities, the field names in those reports for id, type, date, author and details, and the
 * CSS classes for its regions. Report and field-name setters return early when the value is
 * unchanged and otherwise store it and raise OnPropertyChanged; CSS setters always notify.
 * GetElementUsages exposes the two chosen report ids as ElementUsageData links with their roles.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using NorbeTix.UI.Forms;



namespace Welnotec.Components.Page.Activity
{	
	/// <summary>
	/// Derives from SilverFormComponentBase rather than SilverPart like the activity panels, and
	/// implements IElementLinkProvider through GetElementUsages below.
	/// </summary>
	public class FolderActivityViewPart : SilverFormComponentBase, IElementLinkProvider
	{
        /// <summary>
        /// Both report ids start filled with fixed ids, so GetElementUsages returns two links until
        /// a designer clears them.
        /// </summary>
        private string commentsReportId = "e51ebabc-b610-4e05-b8d7-3971b27a8917";
        private string allEntitiesReportId = "1e67c51b-31c5-4538-b083-90446aec4ae2";
        /// <summary>
        /// Default field names are used as given until changed; nothing in this class checks that
        /// the chosen reports contain these columns.
        /// </summary>
        private string idFieldName = "id";
        private string shortTypeNameFieldName = "entity_type_short_name";
        private string dateFieldName = "modified_date"; 
        private string authorFieldName = "created_by"; 
        private string detailsFieldName = "entity_description";

        private string cssClass;
        private string headerCssClass;
        private string headerTextCssClass;
        private string richTextAreaCssClass;
        private string buttonsCssClass;

        /// <summary>
        /// The equality guard skips OnPropertyChanged when the same id is assigned again, so
        /// listeners only hear real changes; the other report and field-name setters follow the
        /// same pattern.
        /// </summary>
        [WritableValue, PropertyClassification(0, "Comments report", new string[] { "Reports" ,})]
        [ReportPickerEditor]
        public String CommentsReportId {
            get { return commentsReportId; } 
            set {
                if (commentsReportId == value) return;
                commentsReportId = value;
                OnPropertyChanged("CommentsReportId");    
            } 
        }

        [WritableValue, PropertyClassification(1, "All entities report", new string[] { "Reports" })]
        [ReportPickerEditor]
        public String AllEntitiesReportId {
            get { return allEntitiesReportId; } 
            set {
                if (allEntitiesReportId == value) return;
                allEntitiesReportId = value;
                OnPropertyChanged("AllEntitiesReportId");    
            } 
        }

        /// <summary>
        /// Orders restart in each subcategory: Date, Author and Details take 10 to 12 under Fields
        /// - Display, while ID and Short type name take 10 and 11 under Fields - Actions.
        /// </summary>
        [WritableValue, PropertyClassification(10, "Date field name", new string[] { "Reports", "Fields - Display" })]
        public String DateFieldName {
            get { return dateFieldName; } 
            set {
                if (dateFieldName == value) return;
                dateFieldName = value;
                OnPropertyChanged("DateFieldName");    
            } 
        }

        [WritableValue, PropertyClassification(11, "Author field name", new string[] { "Reports", "Fields - Display" })]
        public String AuthorFieldName {
            get { return authorFieldName; } 
            set {
                if (authorFieldName == value) return;
                authorFieldName = value;
                OnPropertyChanged("AuthorFieldName");    
            } 
        }

        [WritableValue, PropertyClassification(12, "Details field name", new string[] { "Reports", "Fields - Display" })]
        public String DetailsFieldName {
            get { return detailsFieldName; } 
            set {
                if (detailsFieldName == value) return;
                detailsFieldName = value;
                OnPropertyChanged("DetailsFieldName");    
            } 
        }

        [WritableValue, PropertyClassification(10, "ID field name", new string[] { "Reports", "Fields - Actions" })]
        public String IdFieldName {
            get { return idFieldName; } 
            set {
                if (idFieldName == value) return;
                idFieldName = value;
                OnPropertyChanged("IdFieldName");    
            } 
        }

        [WritableValue, PropertyClassification(11, "Short type name field name", new string[] { "Reports", "Fields - Actions" })]
        public String ShortTypeNameFieldName {
            get { return shortTypeNameFieldName; } 
            set {
                if (shortTypeNameFieldName == value) return;
                shortTypeNameFieldName = value;
                OnPropertyChanged("ShortTypeNameFieldName");    
            } 
        }
        
        /// <summary>
        /// CSS class setters have no equality guard and always notify; all five share order -5
        /// under View / Css Classes and pick from the CssClassList dropdown.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Css Class", new String[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Header Css Class", new String[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string HeaderCssClass
        {
            get { return headerCssClass; }
            set
            {
                headerCssClass = value;
                OnPropertyChanged("HeaderCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Header Text Css Class", new String[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string HeaderTextCssClass
        {
            get { return headerTextCssClass; }
            set
            {
                headerTextCssClass = value;
                OnPropertyChanged("HeaderTextCssClass");
            }
        }

        /// <summary>
        /// Its display name reads "Rich Text Area Class" without "Css", unlike the other four,
        /// though the property name still ends in CssClass.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Rich Text Area Class", new String[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string RichTextAreaCssClass
        {
            get { return richTextAreaCssClass; }
            set
            {
                richTextAreaCssClass = value;
                OnPropertyChanged("RichTextAreaCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Buttons Css Class", new String[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ButtonsCssClass
        {
            get { return buttonsCssClass; }
            set
            {
                buttonsCssClass = value;
                OnPropertyChanged("ButtonsCssClass");
            }
        }

       
        #region IElementLinkProvider Implementation

        /// <summary>
        /// Adds a CommentsReport link for CommentsReportId and then an EntitiesReport link for
        /// AllEntitiesReportId, skipping any id that is null, empty or whitespace. With both
        /// defaults the result has two entries in that order; with both cleared it is an empty
        /// array, never null.
        /// </summary>
        public ElementUsageData[] GetElementUsages()
        {
            List<ElementUsageData> retval = new List<ElementUsageData>();
            if (!String.IsNullOrWhiteSpace(CommentsReportId))
                retval.Add(new ElementUsageData() { ToEntityId = CommentsReportId, Role = ElementUsageRole.CommentsReport });
            if (!String.IsNullOrWhiteSpace(AllEntitiesReportId))
                retval.Add(new ElementUsageData() { ToEntityId = AllEntitiesReportId, Role = ElementUsageRole.EntitiesReport });
            // ToArray builds a new array on each call, so a caller changing the result does not
            // change the list built here.
            return retval.ToArray();
        }
        #endregion

	}
}
