/*
 * Backs the form for creating or editing a repository project (module) and writes its settings to
 * the stored RepositoryModule. The constructor chosen sets the mode: the parameterless and
 * parent-aware ones prepare a new project. The one taking a RepositoryModule copies an existing
 * project and sets IsEditAction, which hides the name and shows Force Copy. Setters raise
 * PropertyChanged so the form can re-evaluate its PropertyHiddenByValue rules, and
 * GetValidationIssues checks the values. Create makes the project under RealModuleName and then
 * calls Edit, which finds the project again, copies the form's settings onto it and stores it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Decisions.DesignerRepository;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Utilities;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    [Writable]
    public class ModuleContext : INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// Folder in which a new project is checked for a name clash. Only the constructors for new
        /// projects set it, so in edit mode it stays null and the clash check is skipped.
        /// </summary>
        string parentFolderId;
        /// <summary>
        /// When set, it becomes a dotted prefix of the project name; see RealModuleName.
        /// </summary>
        string parentModuleName;

        string moduleName;
        string descriptionURL;
        string description;
        string[] requiredProjects;
        ImageInfo projectImage;
        /// <summary>
        /// Default color a new project starts with unless the form changes it.
        /// </summary>
        string color = "#799ac7";
        ImageInfo image;
        bool isInAppStore;
        ApplicationState applicationState;
        string appSupportedOnVersion;
        string disclaimerText;
        bool category;
        bool forceCopy;
        string fromFolder;
        FileData[] previewImages;
        /// <summary>
        /// Maps each folder resource id to its display path. It is filled only by RefreshFolderList
        /// and read in both directions: by FromFolder for id lookup and by FromFolders for the
        /// dropdown.
        /// </summary>
        Dictionary<string, string> fromFolders = new Dictionary<string, string>();
        string rootFolderId;
        bool canBeOnAppStore;


        public ModuleContext() 
        {
            // A new top-level project: with no parent module name, RealModuleName is just
            // ModuleName, and the store options are shown.
            this.parentFolderId = ServiceRepositoryConstants.ROOT_FOLDER_ID;
            this.IsEditAction = false;
            CanBeOnAppStore = true;
        }

        /// <summary>
        /// A new sub-project: its full name becomes parentModuleName.ModuleName, and the caller
        /// decides whether store options are shown.
        /// </summary>
        public ModuleContext(string parentFolderId, string parentModuleName, bool canBeOnStore, ApplicationState applicationState)
        {
            this.parentFolderId = parentFolderId;
            this.parentModuleName = parentModuleName; 
            this.CanBeOnAppStore = canBeOnStore;
            this.ApplicationState = applicationState;
            this.IsEditAction = false;
        }

        /// <summary>
        /// Edit mode copies the stored project's settings into the form. parentFolderId stays
        /// unset, so validation does not flag the project's own name as a duplicate.
        /// </summary>
        public ModuleContext(RepositoryModule module)
        {
            ModuleName = module.ModuleName;
            ProjectImage = module.ProjectImage;
            Image = module.Image;
            Color = module.Color;
            DescriptionURL = module.DescriptionURL;
            Description = module.ModuleDescription;
            RequiredProjects = module.ProjectDependencies;
            ContactInfo = module.ContactInfo;
            VideoLink = module.VideoLink;
            DisclaimerText = module.DisclaimerText;
            PreviewImages = module.PreviewImagesFileData;
            IsInAppStore = module.IsInAppStore;
            AppSupportedOnVersion = module.AppSupportedOnVersion;
            ApplicationState = module.ApplicationState;
            this.ForceCopy = module.ForceCopy;
            CheckinNotificationToEmails = module.CheckinNotificationToEmails;
            this.RootFolderId = module.RootFolderId;
            this.CanBeOnAppStore = module.CanBeOnAppStore;
            this.IsEditAction = true;
            this.Category = module.Category;

            // ModuleName is assigned first because RefreshFolderList reads the project's resources
            // by that name. The stored root folder id is then turned back into its path so the
            // dropdown shows the current choice.
            if(this.ForceCopy)
            {
                this.RefreshFolderList();

                if(!string.IsNullOrEmpty(module.RootFolderId) && fromFolders.Any(kv => kv.Key == module.RootFolderId))
                {
                    this.FromFolder = fromFolders.FirstOrDefault(kv => kv.Key == module.RootFolderId).Value;
                }
            }
        }

        /// <summary>
        /// Reads the project's Trunk resources as the system user and keeps those whose type name
        /// is Folder, matched by full or short name. Each id must be unique, because Dictionary.Add
        /// throws on a repeated key; the only caller is the edit constructor, which calls it once.
        /// </summary>
        void RefreshFolderList()
        {
            IEnumerable<ModuleInfoFile> folders = BaseDesignerRepositoryService.Instance.GetModuleResources(new SystemUserContext(), moduleName, "Trunk")
                                                     .Where(r => r.TypeName == typeof(Folder).FullName || r.TypeName == typeof(Folder).Name);

            foreach (ModuleInfoFile folderInfoFile in folders)
            {
                // Path "Apps" with Name "Forms" gives "Apps/Forms"; an empty Path gives just
                // "Forms".
                string path = string.IsNullOrEmpty(folderInfoFile.Path) ? folderInfoFile.Name : string.Join("/", folderInfoFile.Path, folderInfoFile.Name);
                fromFolders.Add(folderInfoFile.Id, path);
            }
        }

        /// <summary>
        /// True only after the RepositoryModule constructor; it decides which fields the form
        /// hides, such as ModuleName in edit mode and ForceCopy otherwise.
        /// </summary>
        [PropertyHidden]
        bool IsEditAction { get; set; }

        [PropertyClassification(new string[] { "Repository Project" }, "Project Name", 1)]
        [RequiredProperty("Project Name is Required Field")]
        [PropertyHiddenByValue("IsEditAction", true)]
        [WritableValue]
        public string ModuleName
        {
            get
            {
                return moduleName;
            }
            set
            {
                // Skips the change notification when the name is unchanged.
                if (moduleName == value)
                {
                    return;
                }

                moduleName = value;
                OnPropertyChanged("ModuleName");
            }
        }

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Description URL", 2)]
        [WritableValue]
        public string DescriptionURL
        {
            get
            {
                return descriptionURL;
            }
            set
            {
                // Also notifies Description because validation needs at least one of the two, so
                // editing either can add or remove an issue on the other.
                descriptionURL = value;
                OnPropertyChanged("DescriptionURL");
                OnPropertyChanged("Description");
            }
        }

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Description", 3)]
        [LongTextPropertyEditor]
        [WritableValue]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Also notifies DescriptionURL, for the same either-or rule.
                description = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("DescriptionURL");
            }
        }

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Depends on Projects", 4)]
        [WritableValue]
        public string[] RequiredProjects
        {
            get
            {
                return requiredProjects;
            }
            set
            {
                requiredProjects = value;
                OnPropertyChanged("RequiredProjects");
            }
        }

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Project Icon ", 5)]
        [WritableValue]
        public ImageInfo ProjectImage
        {
            get
            {
                return projectImage;
            }
            set
            {
                projectImage = value;
                OnPropertyChanged("ProjectImage");
            }
        }

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Color", 6)]
        [WritableValue]
        [ColorPickerEditor]
        public string Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
                OnPropertyChanged("Color");
            }
        }        

        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Project Image ", 7)]
        [WritableValue]
        public ImageInfo Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                OnPropertyChanged("Image");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Details" }, "Video Link", 8)]
        public string VideoLink { get; set; }

        /// <summary>
        /// Hidden while CanBeOnAppStore is false; when true it reveals the store fields that are
        /// hidden by IsInAppStore.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Available on Application Store", 0)]
        [PropertyHiddenByValue("CanBeOnAppStore", false)]
        public bool IsInAppStore
        {
            get
            {
                return isInAppStore;
            }
            set
            {
                isInAppStore = value;
                OnPropertyChanged("isInAppStore");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Application State", 1)]
        [PropertyHiddenByValue("IsInAppStore", false)]
        public ApplicationState ApplicationState
        {
            get
            {
                return applicationState;
            }
            set
            {
                applicationState = value;
                OnPropertyChanged("ApplicationState");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Supported On Version", 2)]
        [PropertyHiddenByValue("IsInAppStore", false)]
        [PropertyHiddenByValue("CanBeOnAppStore", false)]
        public string AppSupportedOnVersion
        {
            get
            {
                return appSupportedOnVersion;
            }
            set
            {
                appSupportedOnVersion = value;
                OnPropertyChanged("AppSupportedOnVersion");             
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Disclaimer Text", 3)]
        [PropertyHiddenByValue("IsInAppStore", false)]
        [PropertyHiddenByValue("CanBeOnAppStore", false)]
        public string DisclaimerText
        {
            get
            {
                return disclaimerText;
            }
            set
            {
                disclaimerText = value;
                OnPropertyChanged("DisclaimerText");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Category", 4)]
        [PropertyHiddenByValue("IsInAppStore", false)]
        public bool Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
                OnPropertyChanged("Category");
            }
        }

        /// <summary>
        /// Shown only while editing a project that is on the store; Edit keeps the value only while
        /// IsInAppStore is true.
        /// </summary>
        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Force Copy", 5)]
        [PropertyHiddenByValue("IsInAppStore", false)]
        [PropertyHiddenByValue("IsEditAction", false)]
        public bool ForceCopy
        {
            get
            {
                return forceCopy;
            }
            set
            {
                forceCopy = value;
                OnPropertyChanged("ForceCopy");
            }
        }
        
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "From Folder", 6)]
        [SelectStringEditor("FromFolders", SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ForceCopy", false)]
        public string FromFolder
        {
            get => fromFolder;
            // Looks up the id whose path equals the chosen value. With no match, the default
            // pair's null key clears RootFolderId; if two ids share a path, the first one found
            // wins.
            set
            {
                fromFolder = value;
                this.RootFolderId = fromFolders.FirstOrDefault(f => f.Value == fromFolder).Key;
                OnPropertyChanged("FromFolder");
            }
        }

        [WritableValue]
        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Contact Info", 7)]
        public string ContactInfo { get; set; }

        [PropertyClassification(new string[] { "Repository Project", "Application Store" }, "Preview Images", 8)]
        [MultiFilePickerEditor]
        [WritableValue]
        [LinkArrayEditor(false, false, true, ArraySortOrder.Ascending, false)]
        public FileData[] PreviewImages
        { 
            get
            {
                return previewImages;
            }
            set
            {
                previewImages = value;
                OnPropertyChanged("previewImages");
            }
        }

         [WritableValue]
         [PropertyClassification(new string[] { "Repository Project", "Notification" }, "Notify users by checkin:", 0)]
         public string CheckinNotificationToEmails { get; set; }

        /// <summary>
        /// Paths offered by the From Folder dropdown, in the dictionary's enumeration order.
        /// </summary>
        [PropertyHidden(true)]
        public string[] FromFolders => fromFolders.Values.ToArray();

        /// <summary>
        /// Folder id behind FromFolder; Edit stores it only when ForceCopy is kept.
        /// </summary>
        [PropertyHidden]
        public string RootFolderId
        {
            get => rootFolderId;
            set
            {
                rootFolderId = value;
                OnPropertyChanged("RootFolderId");
            } 
        }

        [PropertyHidden]
        public bool CanBeOnAppStore
        {
            get => canBeOnAppStore;
            set
            {
                canBeOnAppStore = value;
                OnPropertyChanged("CanBeOnAppStore");
            }
        }

        /// <summary>
        /// Full project name: parent "Sales" with name "Orders" gives "Sales.Orders"; without a
        /// parent it is just ModuleName. Create, Edit and the clash check all use it.
        /// </summary>
        string RealModuleName => string.IsNullOrEmpty(parentModuleName) ? ModuleName : string.Join(".", parentModuleName, ModuleName);
        

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // The name clash check needs both a name and a parent folder, and edit mode has no
            // parent folder.
            if (!string.IsNullOrEmpty(ModuleName) && !string.IsNullOrEmpty(parentFolderId))
            {
                if (RepositoryHelper.ModuleExistsInRepository(RealModuleName, parentFolderId))
                {
                    string message = string.Format("Project with name {0} already exists in repository", RealModuleName);
                    issues.Add(new ValidationIssue(this, message, message, BreakLevel.Fatal, nameof(ModuleName)));
                }
            }            
            
            // At least one of Description and Description URL is required. A URL, if given, must
            // be absolute, so a relative path such as docs/page is rejected.
            if (string.IsNullOrEmpty(Description) && string.IsNullOrEmpty(DescriptionURL))
            {
                issues.Add(new ValidationIssue(this, "The Description or Description URL should be specified!", "The Description or Description URL should be specified!", BreakLevel.Fatal, nameof(DescriptionURL)));
            }
            else if (!string.IsNullOrEmpty(DescriptionURL) && !Uri.IsWellFormedUriString(DescriptionURL, UriKind.Absolute))
            {
                issues.Add(new ValidationIssue(this, "URL is not valid!", "URL is not valid!", BreakLevel.Fatal, nameof(DescriptionURL)));
            }
            // Force Copy needs a source folder chosen from the dropdown.
            if(ForceCopy && string.IsNullOrEmpty(FromFolder))
            {
                issues.Add(new ValidationIssue(this, "The Folder should be specified", "The Folder should be specified", BreakLevel.Fatal, nameof(FromFolder)));
            }

            // Only checked while the project is on the store. Version.TryParse needs at least
            // major and minor parts, so "1.2" passes while "1" or "v1" fail.
            if(IsInAppStore && !string.IsNullOrEmpty(AppSupportedOnVersion))
            {
                System.Version version = null;

                if(!System.Version.TryParse(AppSupportedOnVersion, out version))
                {
                    issues.Add(new ValidationIssue(this, "Version number is not valid.", "Version number is not valid.", BreakLevel.Fatal, nameof(AppSupportedOnVersion)));
                }
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Creates the project under its full name in the current server session, then reuses Edit
        /// to apply the form's details. Edit must therefore find the new project in the entity
        /// cache.
        /// </summary>
        public void Create()
        {
            BaseDesignerRepositoryService.Instance.CreateModule(UserContextHolder.GetCurrent(), RepositoryHelper.GetServerSessionInfo(), RealModuleName);
            Edit();
        }

        public void Edit()
        {
            // Finds the project by its full name among the cached RepositoryModule entities; if
            // none is found, it throws.
            RepositoryModule module = EntityCache<RepositoryModule>.GetCache().AllEntities.FirstOrDefault(m => m.ModuleName == RealModuleName);
            if (module == null)
            {
                throw new LoggedException(string.Format("Module {0}  does not exist in repository", ModuleName));
            }
            module.DescriptionURL = DescriptionURL;
            module.ModuleDescription = this.Description;
            module.ProjectDependencies = RequiredProjects;
            module.ProjectImage = ProjectImage;
            module.Image = Image;
            module.Color = Color;
            module.ContactInfo = ContactInfo;
            module.VideoLink = VideoLink;
            module.IsInAppStore = IsInAppStore;
            module.ApplicationState = this.applicationState;
            module.AppSupportedOnVersion = AppSupportedOnVersion;
            module.DisclaimerText = DisclaimerText;
            // Force Copy and its root folder are kept only for store projects; otherwise both are
            // cleared, whatever the form holds.
            module.ForceCopy = IsInAppStore && ForceCopy;
            module.RootFolderId = module.ForceCopy ? RootFolderId : null;
            module.Category = Category;
            module.CheckinNotificationToEmails = CheckinNotificationToEmails;
            
            // Store preview images live in a sub-folder of the project, created once with a new
            // sequential id and reused afterwards. It must exist before the upload below writes
            // into it.
            if(isInAppStore && string.IsNullOrEmpty(module.PreviewImagesFolderID))
            {
                string previewImagesFolderID = FolderService.Instance.CreateSubFolder(new SystemUserContext(), SequentialGuid.NewGuid().ToString(), $"Preview Images", typeof(DefaultFolderBehavior).FullName, module.EntityId);
                module.PreviewImagesFolderID = previewImagesFolderID;
            }

            // The arrays are compared by reference, so any newly assigned array, even one with the
            // same files, triggers a full replace: the folder is emptied and every image is added
            // again.
            if (isInAppStore && module.PreviewImagesFileData != previewImages)
            {
                AbstractUserContext ctx = UserContextHolder.GetCurrent();
                FolderService.Instance.DeleteFolderContent(ctx, module.PreviewImagesFolderID);
                List<string> imagesURLs = new List<string>();
                
                // A null list uploads nothing, leaving the folder empty and the URL list empty.
                foreach(FileData img in this.previewImages ?? new FileData[0])
                {
                    // Each image becomes a document titled with the module name and the file name,
                    // such as "Orders_shot.png". Its data URL is collected in upload order.
                    string previewImageDocID = DocumentService.Instance.AddDocument(ctx,
                        module.PreviewImagesFolderID,
                        new TitleDescriptionAndFile()
                        {
                            File = img,
                            Title = moduleName + "_" + img.FileName
                        });

                    string url = DocumentService.Instance.GetDocumentDataURL(ctx, previewImageDocID, null);
                    imagesURLs.Add(url);
                }

                module.PreviewImagesUrl = imagesURLs.ToArray();
                module.PreviewImagesFileData = this.PreviewImages;
            }

            // Persists all the changes assigned above.
            module.Store();
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The empty default handler lets OnPropertyChanged raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
