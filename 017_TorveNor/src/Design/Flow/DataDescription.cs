/*
 * Models a design pattern's declared interface, a persisted entity holding lists of input and
 * output data descriptions plus an optional image, and exposes them to designers, storage and
 * entity actions. The arrays live in memory and are serialized into byte fields in BeforeSave,
 * then rebuilt from those bytes in AfterRead, with the image following the same pattern. Readers
 * get sanitized copies through InputData and OutputData. Saving refreshes the element
 * registrations that depend on this interface. Deletion is refused while any dependency still
 * points at it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Flow.Service.Edit.InputData;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Entity for one design pattern interface, addressed by a GUID string key and placed in a
    /// folder; EntityFolderID must be set by the time AfterSave runs.
    /// </summary>
    [Exportable]
    [Writable]
    [ORMEntity]
    [DataContract]
    [ORMDeclaredInterfaceTrigger]
    public class DeclaredInterface : AbstractFolderEntity, INotifyPropertyChanged, IPlatformEntityImageProvider, ICascadeDeleteEntity, IInputDataDesigner, IEntityPathProvider, IInputDataProvider, IOutputDataDesigner
    {
        /// <summary>
        /// Returned by GetEntityShortName as the label for this entity type.
        /// </summary>
        public const string SHORT_TYPE_NAME = "Design Pattern";

        /// <summary>
        /// Icon key GetDefaultImage uses when this pattern is the default for its folder;
        /// DesignPatternImage is used otherwise.
        /// </summary>
        private const string DefaultForFolderImage = "design-pattern-default";
        private const string DesignPatternImage = "design-pattern";

        public static string INTERFACE_ID_NAME = "__Interface_Id__";
        public static string INTERFACE_DATA = "__Interface_Data__";

        [WritableValue]
        [ORMPrimaryKeyField]
        private string id;

        /// <summary>
        /// Serialized copy of inputData. BeforeSave writes it and AfterRead reads it back, because
        /// the array field itself carries no ORMField attribute.
        /// </summary>
        [WritableValue]
        [ORMField]
        private byte[] inputDataValue;

        /// <summary>
        /// Serialized copy of image, kept in step with it by BeforeSave and AfterRead.
        /// </summary>
        [WritableValue]
        [ORMField]
        private byte[] imageData;
        
        /// <summary>
        /// Only a stored image is held here; null means the Image getter supplies a default icon.
        /// </summary>
        [WritableValue]
        private ServiceLayer.Services.Image.ImageInfo image;

        [WritableValue]
        [ORMField]
        private byte[] outputDataValue;

        /// <summary>
        /// Starts empty, but AfterRead can set it to null when the stored holder reads back as
        /// null, so every reader guards with ??.
        /// </summary>
        [WritableValue]
        private DataDescription[] inputData = new DataDescription[0];

        /// <summary>
        /// Created on first use in GetInputDataDesign and replaced wholesale by
        /// SaveInputDataDesign.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMWritableFieldConverter))]
        private DataDesignerSurface inputDataDesign;

        [WritableValue]
        [ORMField(typeof(ORMWritableFieldConverter))]
        private DataDesignerSurface outputDataDesign;

        [WritableValue]
        private DataDescription[] outputData = new DataDescription[0];

        public DeclaredInterface()
        {
            // Each new instance gets a fresh GUID, so two constructed interfaces never share a key
            // until Id is set explicitly.
            Id = Guid.NewGuid().ToString();
        }

        public DeclaredInterface(DataDescription[] inputs, DataDescription[] outputs) : this()
        {
            // The arrays are kept exactly as passed; sanitizing happens only when they are read
            // through InputData or OutputData.
            inputData = inputs;
            outputData = outputs;
        }

        public DataDescription[] InputData
        {
            get
            {
                // A null field yields an empty array, and every call builds a new array, so
                // callers cannot change the stored list through it.
                return (inputData ?? new DataDescription[0]).SanitizeDataDescriptions().ToArray();
            }
        }

        public DataDescription[] OutputData
        {
            get
            {
                return (outputData ?? new DataDescription[0]).SanitizeDataDescriptions().ToArray();
            }
        }

        [DataMember]
        public String Id
        {
            get { return id; }
            set { id = value; }
        }

        [DataMember]
        public override string EntityName 
        {
            get => base.EntityName;
            set
            {
                base.EntityName = value;
                OnPropertyChanged(nameof(EntityName));
            }
        }

        public bool IsDefaultForParentFolder
        {
            get
            {
                // With no folder ID this is false without consulting DesignPatternUtils.
                return !string.IsNullOrEmpty(EntityFolderID) && DesignPatternUtils.IsPatternDefaultForFolder(this, EntityFolderID);
            }
        }

        [DataMember]
        public ServiceLayer.Services.Image.ImageInfo Image
        {
            get
            {
                // The default icon is computed on each read and never stored, so HasImage stays
                // false and BeforeSave writes no image bytes.
                return image ?? GetDefaultImage(IsDefaultForParentFolder);
            }
            set 
            {
                image = value;
                OnPropertyChanged(nameof(Image));
            }
        }

        internal bool HasImage()
        {
            return image != null;
        }

        internal static ServiceLayer.Services.Image.ImageInfo GetDefaultImage(bool isDefault)
        {
            return PlatformEntityImageProvision.GetEntityIcon(isDefault ? DefaultForFolderImage : DesignPatternImage);
        }

        [Obsolete("This property will be removed in version 8")]
        public PlaceholderData[] InputDataDefinitions
        {
            get
            {
                // Null entries are dropped before sanitizing, then each description is wrapped as
                // a PlaceholderData.
                return (inputData ?? new DataDescription[0]).Where(dd => dd != null).SanitizeDataDescriptions().Select(PlaceholderData.Create).ToArray();
            }
            set
            {
                // A null value clears the inputs to an empty array. Null items are skipped, and no
                // sanitizing or name de-duplication is applied here.
                inputData = (value ?? new PlaceholderData[] { })
                    .Where(dd => dd != null)
                    .Select(dd => dd.ToDataDescription())
                    .ToArray();

                OnPropertyChanged(nameof(InputDataDefinitions));
            }
        }

        [Obsolete("This property will be removed in version 8")]
        public PlaceholderData[] Outputs
        {
            get
            {
                return (outputData ?? new DataDescription[0]).Where(dd => dd != null).SanitizeDataDescriptions().Select(PlaceholderData.Create).ToArray();
            }
            set
            {
                // Same conversion as InputDataDefinitions: null means empty and null items are
                // skipped.
                outputData = (value ?? new PlaceholderData[] { })
                    .Where(dd => dd != null)
                    .Select(dd => dd.ToDataDescription())
                    .ToArray();

                OnPropertyChanged(nameof(Outputs));
            }
        }

        public override void AfterRead()
        {
            base.AfterRead();

            // A null byte field leaves the current array in place, which for a new object is the
            // initial empty array.
            if (inputDataValue != null)
            {
                inputData = WritableHelper.Read<DataDefHolder>(inputDataValue)?.Value;
            }

            if (imageData != null)
            {
                image = WritableHelper.Read<ServiceLayer.Services.Image.ImageInfo>(imageData);
            }

            if (outputDataValue != null)
            {
                outputData = WritableHelper.Read<DataDefHolder>(outputDataValue)?.Value;
            }
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Entity name cannot be empty
            if (string.IsNullOrWhiteSpace(EntityName))
            {
                // The name check comes before any serialization, so a nameless entity throws
                // without its byte fields being changed.
                throw new BusinessRuleException("Name must be supplied");
            }

            // A null array leaves the previously serialized bytes as they were rather than
            // clearing them.
            if (inputData != null)
            {
                inputDataValue = WritableHelper.Write(new DataDefHolder { Value = inputData });
            }

            if (image != null)
            {
                imageData = WritableHelper.Write(image);
            }

            if (outputData != null)
            {
                outputDataValue = WritableHelper.Write(new DataDefHolder { Value = outputData });
            }
        }

        public override void AfterSave()
        {
            base.AfterSave();
            if (string.IsNullOrEmpty(EntityFolderID))
            {
                // Every saved interface has to live in a folder; the check runs after
                // base.AfterSave.
                throw new Exception("EntityFolderId has to be set on " + GetType().Name);
            }

            /* must check for Import session because of a chicken-egg issue; during import an Interface may be
             saved before its parent folder is saved, so calling GetHolder would throw an
             Exception which breaks the import.  During Import, the import code itself will handle
             refreshing the design patterns later, so this can be safely skipped here. */
            if (ObjectsImporter.IsInImportSession)
            {
                return;
            }

            // Update the Element Registration Input / Output
            var deps = RenroNix.ModuleResourceDependency.GetDependenciesToObject(typeof(DeclaredInterface).ToString(), id);

            var els = EntityCache<ServiceLayer.Services.ConfigurationStorage.ElementRegistration>.GetCache().FindAll(el => deps.Any(d => d.FromEntityId == el.ComponentRegistrationId));
            foreach (var el in els)
            {
                el.ForceInputsAndOutputsRefresh();
            }
        }

        public override ServiceLayer.Actions.BaseActionType[] GetActions(ServiceLayer.Utilities.AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types)
        {
            var actions = new List<ServiceLayer.Actions.BaseActionType>(base.GetActions(userContext, types));
            // The edit action needs CanEdit on the folder. The create-from-pattern actions below
            // need CanAdd, and the two checks are independent.
            if (ServiceLayer.Services.Accounts.AccountUtility.CanDesignWithFolderPermission(userContext, EntityFolderID, ServiceLayer.Services.Folder.FolderPermission.CanEdit))
            {
                var editAction = new Design.DesignPattern.EditDeclaredInterfaceAction(this);
                editAction.IsDefaultGridAction = true;
                editAction.DisplayType = ServiceLayer.Actions.ActionDisplayType.Primary;
                actions.Add(editAction);
            }

            if (ServiceLayer.Services.Accounts.AccountUtility.CanDesignWithFolderPermission(userContext, EntityFolderID, ServiceLayer.Services.Folder.FolderPermission.CanAdd))
            {
                var folder = this.GetFolder();
                actions.AddRange(TorveNor.Design.DesignPattern.DesignPatternActions.GetActionsToCreateFromPattern(this, folder));
            }

            return actions.ToArray();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override void BeforeDelete()
        {
            // Any dependency blocks deletion with a message such as "'Invoice' is used by [FlowA],
            // [FlowB].", and base.BeforeDelete then runs only when there are none.
            RenroNix.ModuleResourceDependency[] dependencies = RenroNix.ModuleResourceDependency.GetDependenciesToObject(GetType().FullName, GetPrimaryKeyValue(true));
            if (dependencies != null && dependencies.Length > 0)
            {
                throw new BusinessRuleException("'" + this.EntityName + "' is used by " + string.Join(", ", dependencies.Select(t => "[" + t.FromEntityName + "]").ToArray()) + ".");
            }
            base.BeforeDelete();
        }

        /// <summary>
        /// This type supplies no thumbnail or full image, only an icon.
        /// </summary>
        public ServiceLayer.Services.Image.ImageInfo GetThumbnailImage()
        {
            return null;
        }

        public ServiceLayer.Services.Image.ImageInfo GetFullImage()
        {
            return null;
        }

        public ServiceLayer.Services.Image.ImageInfo GetIcon()
        {
            // Goes through the Image property, so it falls back to the default icon when none is
            // stored.
            return Image;
        }

        public IORMEntity[] GetEntitiesToDelete()
        {
            // Cascade deletion covers the folder design-pattern records fetched for this
            // interface. The false flag here contrasts with true in GetEntitiesToUndelete.
            var entitiesToDelete = TorveNor.Design.DesignPattern.DesignerFolderDesignPattern.FetchForInterface(this, false).ToArray();
            return entitiesToDelete;
        }

        public ILogicalDeleteEntity[] GetEntitiesToUndelete()
        {
            var result = TorveNor.Design.DesignPattern.DesignerFolderDesignPattern.FetchForInterface(this, true).ToArray();
            return result;
        }

        public override string GetEntityShortName()
        {
            return SHORT_TYPE_NAME;
        }

        /// <summary>
        /// GetAllInputData, GetDeclaredInputData and GetProcessedDeclaredInputData all return the
        /// same sanitized InputData.
        /// </summary>
        public DataDescription[] GetAllInputData()
        {
            return InputData;
        }

        public DataDescription[] GetDeclaredInputData()
        {
            return InputData;
        }

        public DataDescription[] GetProcessedDeclaredInputData()
        {
            return InputData;
        }

        public void SetDeclaredInputData(DataDescription[] inputData)
        {
            // Input descriptions are sanitized and duplicate names resolved before they are
            // stored.
            this.inputData = inputData
                .SanitizeDataDescriptions()
                .FixDuplicatedNames()
                .ToArray();
        }

        public DataDesignerSurface GetInputDataDesign()
        {
            if (inputDataDesign == null)
            {
                inputDataDesign = new DataDesignerSurface();
            }
            // The surface is rebuilt from the current declared inputs on every call, so its
            // diagrams follow edits made through other setters.
            inputDataDesign.RefreshDiagrams(GetDeclaredInputData());
            return inputDataDesign;
        }

        public void SaveInputDataDesign(DataDesignerSurface design)
        {
            this.inputDataDesign = design;
            // Inputs are updated before Store so that BeforeSave serializes the new list into
            // inputDataValue.
            SetDeclaredInputData(design.GetDataDescriptions());
            Store();
        }

        public EditInputsType GetEditInputsType()
        {
            return EditInputsType.None;
        }

        public DataDesignerSurface GetOutputDataDesign()
        {
            if (outputDataDesign == null)
            {
                outputDataDesign = new DataDesignerSurface();
            }
            outputDataDesign.RefreshDiagrams(OutputData);
            return outputDataDesign;
        }

        public void SaveOutputDataDesign(DataDesignerSurface design)
        {
            this.outputDataDesign = design;
            // Unlike the input side, outputs are stored as the designer returns them, with no
            // sanitizing or name fixing.
            this.outputData = design.GetDataDescriptions();
            Store();
        }

        public string GetInputDataDesignerTitle()
        {
            return EntityName;
        }

        public string[] GetEntityPath()
        {
            // For example a FolderFullPath of "Root/Sales" gives ["Root", "Sales"].
            return FolderFullPath.Split('/');
        }

        public bool CanLoadSampleSet => false;
    }

    /// <summary>
    /// Wraps a description array so WritableHelper can write and read it as a single object for the
    /// byte fields.
    /// </summary>
    [Writable]
    class DataDefHolder
    {
        [WritableValue]
        internal DataDescription[] Value;
    }
}
