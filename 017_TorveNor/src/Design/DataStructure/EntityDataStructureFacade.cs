/*
 * Three designer facades for entity data structures, stacked on SimpleDataStructureFacade.
 * EntityDataStructureFacade swaps the superclass to AbstractEntity and exposes add, delete and
 * edit flags stored on the wrapped structure. The folder variant swaps the superclass again and
 * adds the entity-service flag, and the folder-extension variant keeps its own typed reference and
 * adds action and behavior flags. Each constructor body runs after its base's, so the last
 * SuperClass assignment in the chain wins. No property keeps state of its own: getters and setters
 * go straight to the wrapped structure, and some setters also call OnPropertyChanged.
 */
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using System;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.DataStructure
{
    public class EntityDataStructureFacade : SimpleDataStructureFacade
    {
        /// <summary>
        /// Runs SimpleDataStructureFacade's constructor first, which sets DatabaseStored and
        /// BaseORMEntity, then replaces only the superclass, so the storage option stays
        /// DatabaseStored. Because the superclass is no longer BaseORMEntity, the null result in
        /// SimpleDataStructureFacade.SuperClass does not apply unless it is set back.
        /// </summary>
        public EntityDataStructureFacade(DefinedDataStructure definedDataStructure)
            : base(definedDataStructure)
        {
            this.SuperClass = typeof(AbstractEntity).FullName;
        }

        #region Available Actions
        
        /// <summary>
        /// Virtual so FolderExtensionDataStructureFacade can override it with its own
        /// PropertyClassification label and a change notification.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Actions" }, "Show Add Action", 0)]
        public virtual bool ShowAddAction
        {
            get
            {
                return _definedDataStructure.AddAction;
            }
            set
            {
                _definedDataStructure.AddAction = value;
            }
        }

        [DataMember]
        [PropertyClassification(new[] { "Actions" }, "Show Delete Action", 3)]
        public bool ShowDeleteAction
        {
            get
            {
                return _definedDataStructure.DeleteAction;
            }
            set
            {
                _definedDataStructure.DeleteAction = value;
            }
        }

        [DataMember]
        [PropertyClassification(new[] { "Actions" }, "Show Edit Action", 4)]
        public bool ShowEditAction
        {
            get
            {
                return _definedDataStructure.EditAction;
            }
            set
            {
                _definedDataStructure.EditAction = value;
            }
        }

        #endregion
    }


    public class FolderEntityDataStructureFacade : EntityDataStructureFacade
    {
        /// <summary>
        /// SimpleDataStructureFacade sets BaseORMEntity, EntityDataStructureFacade sets
        /// AbstractEntity, and this body sets AbstractDefinedFolderEntity last, so that is the
        /// value left in place.
        /// </summary>
        public FolderEntityDataStructureFacade(FolderEntityDataStructure definedDataStructure)
            : base(definedDataStructure)
        {
            this.SuperClass = typeof(AbstractDefinedFolderEntity).FullName;
        }

           
        /// <summary>
        /// Forwards to the structure's GenerateEntityServiceFor through the base's
        /// _definedDataStructure rather than through a typed FolderEntityDataStructure reference.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Service" }, "Generate Entity Service", 0)]
        public bool GenerateEntityService
        {
            get
            {
                return _definedDataStructure.GenerateEntityServiceFor;
            }
            set
            {
                _definedDataStructure.GenerateEntityServiceFor = value;
            }
        }

    }


    public class FolderExtensionDataStructureFacade : EntityDataStructureFacade
    {
        /// <summary>
        /// Typed reference to the same object passed to the base constructor; this class's
        /// properties use it to reach members specific to FolderExtensionDataStructure.
        /// </summary>
        private FolderExtensionDataStructure folderExtensionDataStructure;
        public FolderExtensionDataStructureFacade(FolderExtensionDataStructure folderExtensionDataStructure)
            : base(folderExtensionDataStructure)
        {
            this.folderExtensionDataStructure = folderExtensionDataStructure;
            // Last in the constructor chain, so AbstractDefinedFolderExtention's full name
            // replaces the AbstractEntity value set by EntityDataStructureFacade.
            this.SuperClass = typeof(AbstractDefinedFolderExtention).FullName;
        }

        #region Actions sections

        /// <summary>
        /// Overrides the base property to relabel it and to raise a change notification.
        /// OverrideCreateActionName carries a PropertyHiddenByValue that names ShowAddAction, so
        /// that attribute depends on this value.
        /// </summary>
        [DataMember]
        [PropertyClassification( new string[]{"Actions"}, "Show Add With Data", 0)]
        public override bool ShowAddAction
        {
            get
            {
                return folderExtensionDataStructure.AddAction;
            }
            set
            {
                folderExtensionDataStructure.AddAction = value;
                OnPropertyChanged("ShowAddAction");
            }
        }

        [DataMember]
        [PropertyClassification( new string[] { "Actions" }, "Can Be Set By User", 1)]
        public bool CanBeSetByUser
        {
            get
            {
                return folderExtensionDataStructure.CanBeSetByUser;
            }
            set
            {
                folderExtensionDataStructure.CanBeSetByUser = value;
                OnPropertyChanged("CanBeSetByUser");
            }
        }

        /// <summary>
        /// Has two links: its visibility is tied to ShowAddAction being true, and
        /// CreateActionName's visibility is tied to this property, which is why its setter calls
        /// OnPropertyChanged.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Actions" }, "Override Create Action Name", 2)]
        [PropertyHiddenByValue("ShowAddAction", true)]
        public bool OverrideCreateActionName
        {
            get
            {
                return folderExtensionDataStructure.OverrideCreateActionName;
            }
            set
            {
                folderExtensionDataStructure.OverrideCreateActionName = value;
                OnPropertyChanged("OverrideCreateActionName");
            }
        }

        /// <summary>
        /// Tied to OverrideCreateActionName being true. Its setter sends no change notification,
        /// and no property here names it in PropertyHiddenByValue.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Actions" }, " Create Action Name", 3)]
        [PropertyHiddenByValue("OverrideCreateActionName", true)]
        public string CreateActionName
        {
            get
            {
                return folderExtensionDataStructure.CreateActionName;
            }
            set
            {
                folderExtensionDataStructure.CreateActionName = value;
            }
        }

        /// <summary>
        /// Each simple flag from here to ChangeNameAction forwards to the member of the same name
        /// on the wrapped structure and raises no change notification.
        /// </summary>
        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Add Comment", 5)]
        public bool AddCommentAction
        {
            get
            {
                return folderExtensionDataStructure.AddCommentAction;
            }
            set
            {
                folderExtensionDataStructure.AddCommentAction = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Add Document", 6)]
        public bool AddDocumentAction
        {
            get
            {
                return folderExtensionDataStructure.AddDocumentAction;
            }
            set
            {
                folderExtensionDataStructure.AddDocumentAction = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Manage Permissions", 7)]
        public bool ManagePermissions
        {
            get
            {
                return folderExtensionDataStructure.ManagePermissions;
            }
            set
            {
                folderExtensionDataStructure.ManagePermissions = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Move Folder", 8)]
        public bool MoveAction
        {
            get
            {
                return folderExtensionDataStructure.MoveAction;
            }
            set
            {
                folderExtensionDataStructure.MoveAction = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Add Sub Folder", 9)]
        public bool AddSubFolder
        {
            get
            {
                return folderExtensionDataStructure.AddSubFolder;
            }
            set
            {
                folderExtensionDataStructure.AddSubFolder = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Add ToDo", 10)]
        public bool AddToDo
        {
            get
            {
                return folderExtensionDataStructure.AddToDo;
            }
            set
            {
                folderExtensionDataStructure.AddToDo = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Actions" }, "Show Change Name", 11)]
        public bool ChangeNameAction
        {
            get
            {
                return folderExtensionDataStructure.ChangeNameAction;
            }
            set
            {
                folderExtensionDataStructure.ChangeNameAction = value;
            }
        }

        #endregion

        #region Behavior sections

        /// <summary>
        /// The behavior flags follow the same pass-through pattern, and only DefineDefaultPageName
        /// notifies on change.
        /// </summary>
        [DataMember]
        [PropertyClassification( new[] { "Behavior" }, "Lock Screen On Timeout", 0)]
        public bool LockScreenOnTimeout
        {
            get
            {
                return folderExtensionDataStructure.LockScreenOnTimeout;
            }
            set
            {
                folderExtensionDataStructure.LockScreenOnTimeout = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Behavior" }, "Show In Tree", 1)]
        public bool ShowInTree
        {
            get
            {
                return folderExtensionDataStructure.ShowInTree;
            }
            set
            {
                folderExtensionDataStructure.ShowInTree = value;
            }
        }

        [DataMember]
        [PropertyClassification( new[] { "Behavior" }, "Show Default Folder Pages", 1)]
        public bool ShowDefaultFolderPages
        {
            get
            {
                return folderExtensionDataStructure.ShowDefaultFolderPages;
            }
            set
            {
                folderExtensionDataStructure.ShowDefaultFolderPages = value;
            }
        }

        /// <summary>
        /// DefaultPageName's PropertyHiddenByValue names this property with true, so the setter
        /// calls OnPropertyChanged after storing.
        /// </summary>
        [DataMember]
        [PropertyClassification( new[] { "Behavior" }, "Define Default Page Name", 2)]
        public bool DefineDefaultPageName
        {
            get
            {
                return folderExtensionDataStructure.DefineDefaultPageName;
            }
            set
            {
                folderExtensionDataStructure.DefineDefaultPageName = value;
                OnPropertyChanged("DefineDefaultPageName");
            }
        }

        /// <summary>
        /// Stored as given, with no check that DefineDefaultPageName is true or that the string is
        /// non-empty.
        /// </summary>
        [DataMember]
        [PropertyClassification( new[] { "Behavior" }, "Default Page Name", 3)]
        [PropertyHiddenByValue("DefineDefaultPageName", true)]
        public string DefaultPageName
        {
            get
            {
                return folderExtensionDataStructure.DefaultPageName;
            }
            set
            {
                folderExtensionDataStructure.DefaultPageName = value;
            }
        }

        #endregion
    }
}
