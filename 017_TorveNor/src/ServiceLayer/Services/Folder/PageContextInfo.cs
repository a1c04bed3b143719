/*
 * Form model for creating a page in a folder. The editor fills in the title, description,
 * template, target folder and platforms, and Name, Description, TemplateId and
 * ConfigurationStorageFolderId raise PropertyChanged. CreatePage then asks PageService for a
 * public page, placed under ConfigurationStorageFolderId, or a private one, depending on the flag
 * passed to the constructor. Validation adds a folder check for public pages only. The title
 * requirement comes from the RequiredProperty attribute.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    [ValidationRules]
    public class PageContextInfo : INotifyPropertyChanged, IValidationSource
    {
        private string name;
        private string description;
        private bool isPublicPage;
        private string templateId;
        private string folderId;

        public string ContextId { get; private set; }
        /// <summary>
        /// Platforms default to just the Silverlight action type name.
        /// </summary>
        private string[] displayTypes = new string[] { EntityActionType.Silverlight.ToString() };
        /// <summary>
        /// The target folder defaults to "COMPONENTS FOLDER", the same folder the picker is given.
        /// </summary>
        private string configurationStorageFolderid = "COMPONENTS FOLDER";
        public PageContextInfo(string contextId, string folderId, bool isPublicPage)
        {
            this.ContextId = contextId;
            this.IsPublicPage = isPublicPage;
            this.FolderId = folderId;
        }

        [DataMember, PropertyClassification(0, "Title", new string[] { "Create New Page" }), RequiredProperty("Title is required")]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }
        [DataMember, PropertyClassification(1, "Description", new string[] { "Create New Page" }), Design.Properties.Attributes.RichTextInputEditor]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        [DataMember, PropertyClassification(2, "Template", new string[] { "Create New Page" }), ElementRegistrationPickerEditor(ElementType.Page, ElementType.Template)]
        public string TemplateId
        {
            // Each read checks that the stored id still exists as an ElementRegistration and
            // returns null if it does not. The field itself is kept, so the id comes back if the
            // registration exists again. An empty id is returned as is, without a query.
            get
            {
                string s = templateId;
                if (!string.IsNullOrEmpty(s) && !new ORM<ElementRegistration>().Exists(s, false, false))
                {
                    return null;
                }
                return templateId;
            }
            set
            {
                // Skips the change notification when the value is unchanged; the other notifying
                // setters raise it every time.
                if (templateId == value) { return; }
                templateId = value;
                OnPropertyChanged("TemplateId");
            }
        }
        [DataMember, PropertyClassification(4, "Put In Folder", new string[] { "Create New Page" }),
            FolderPickerEditor("COMPONENTS FOLDER", PickerFolderVisibility.Visible),BooleanPropertyHidden("IsPublicPage", false)]

        public string ConfigurationStorageFolderId
        {
            get
            {
                return configurationStorageFolderid;
            }
            set
            {
                configurationStorageFolderid = value;
                OnPropertyChanged("ConfigurationStorageFolderId");
            }
        }

        [PropertyHidden]
        public string[] AllPlatforms
        {
            get
            {
                // Fetched from PageService on every read rather than cached.
                return PageService.GetAllPlatforms();
            }
        }

        [DataMember, PropertyClassification(5, "Display On Platforms", new string[] { "Create New Page" }), CheckboxListEditor("AllPlatforms")]
        public string[] DisplayTypes
        {
            get
            {
                return displayTypes;
            }
            // DisplayTypes, IsPublicPage and FolderId change without raising PropertyChanged.
            set
            {
                displayTypes = value;
            }
        }

        [PropertyHidden]
        public bool IsPublicPage
        {
            get
            {
                return isPublicPage;
            }
            set
            {
                isPublicPage = value;
            }
        }

        [PropertyHidden]
        public string FolderId
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        /// <summary>
        /// Returns whatever string PageService gives back. Both branches pass the current user
        /// context and the number 0. A private page ignores ConfigurationStorageFolderId.
        /// </summary>
        public string CreatePage()
        {
            PageService pageService = new PageService();

            if (isPublicPage)
            {
                // TemplateId is read through its getter, so a template that no longer exists is
                // passed as null.
                return pageService.CreatePublicPageForPlatforms(Utilities.UserContextHolder.GetCurrent(), FolderId, ConfigurationStorageFolderId, Name, 0, TemplateId, DisplayTypes);
            }
            else
            {
                return pageService.CreatePrivatePageForPlatforms(Utilities.UserContextHolder.GetCurrent(), FolderId, Name, 0, TemplateId, DisplayTypes);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> result = new List<ValidationIssue>();
            // Private pages never get this issue, even when no folder is set.
            if (isPublicPage && string.IsNullOrEmpty(ConfigurationStorageFolderId))
            {
               result.Add(new ValidationIssue(this, "Folder is required", string.Empty, BreakLevel.Fatal, "ConfigurationStorageFolderId"));
            }
            return result.ToArray();
        }
    }
}
