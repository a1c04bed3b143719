/*
 * Flow step that saves the flow's end data as one row of a generated form type. Its settings
 * choose whether the folder, type name, entity name and entity id come from step input or are
 * derived, and each setter also raises a change for InputData because the input list depends on
 * them. Run gathers the end data descriptions, optionally narrows them to IncludeDefinitions,
 * resolves names and folder, and hands the last flow state values to DataFormUtility.SaveData with
 * the flow's own folder as the definition folder.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    [StepImplementations.ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Save Flow Data In Table", new string[] { "Flow Management"})]
    [Writable]
    public class SaveDataInTable: BaseFlowAwareStep, ISyncStep, IDataProducer, IFlowEntity, IDataConsumer
    {
        // The single outcome is the one Run returns.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Done")
                };
            }
        }

        // Defaults to true, in which case Run reads the target folder from the FolderId input
        // rather than the FolderId property.
        [WritableValue]
        private bool folderIsDynamic = true;
        [PropertyClassification(new string[] { "Save Setup" }, 0)]
        public bool FolderIsDynamic
        {
            get
            {
                return folderIsDynamic;
            }
            set
            {
                folderIsDynamic = value;
                this.OnPropertyChanged(nameof(FolderIsDynamic));
                // InputData is recomputed from these flags, so every flag setter raises its change
                // as well.
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private string folderId;

        [PropertyClassification(new string[] { "Save Setup" }, 1)]
        [FolderPickerEditor]
        [BooleanPropertyHidden("FolderIsDynamic", true)]
        public string FolderId
        {
            get {
                return folderId;
            }
            set {
                folderId = value;
                this.OnPropertyChanged(nameof(FolderId));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private bool autoTypeName = true;
        [PropertyClassification(new string[] { "Save Setup" }, 2)]
        public bool AutoTypeName
        {
            get
            {
                return autoTypeName;
            }
            set
            {
                autoTypeName = value;
                this.OnPropertyChanged(nameof(AutoTypeName));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private bool autoEntityName = true;
        [PropertyClassification(new string[] { "Save Setup" }, 3)]
        public bool AutoEntityName
        {
            get
            {
                return autoEntityName;
            }
            set
            {
                autoEntityName = value;
                this.OnPropertyChanged(nameof(AutoEntityName));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        // Defaults to false, so all end data is saved unless a list is chosen.
        [WritableValue]
        private bool specifyDefinitions = false;
        [PropertyClassification(new string[] { "Save Setup" }, 4)]
        public bool SpecifyDefinitions
        {
            get
            {
                return specifyDefinitions;
            }
            set
            {
                specifyDefinitions = value;
                this.OnPropertyChanged(nameof(SpecifyDefinitions));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private string[] includeDefinitions;
        [PropertyClassification(new string[] { "Save Setup" }, 5)]
        [BooleanPropertyHidden("SpecifyDefinitions", false)]
        [CheckboxListEditor(nameof(AllDefinitions))]
        public string[] IncludeDefinitions
        {
            get
            {
                return includeDefinitions;
            }
            set
            {
                includeDefinitions = value;
                this.OnPropertyChanged(nameof(IncludeDefinitions));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        [WritableValue]
        private bool specifyEntityId = true;
        [PropertyClassification(new string[] { "Save Setup" }, 4)]
        public bool SpecifyEntityId
        {
            get
            {
                return specifyEntityId;
            }
            set
            {
                specifyEntityId = value;
                this.OnPropertyChanged(nameof(SpecifyEntityId));
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        // Sorted names of every end data item, offered as the choices for IncludeDefinitions.
        [PropertyHidden]
        public string[] AllDefinitions
        {
            get
            {
                var res = DataFormUtility.GetEndDataDescriptions(this.Flow).Select(d => d.Name).ToArray();
                Array.Sort(res);
                return res;
            }
        }

        public DataDescription[] InputData
        {
            // With all flags at their defaults the inputs are EntityId and FolderId; turning off
            // AutoTypeName and AutoEntityName adds TypeName and EntityName.
            get {
                var dds = new List<DataDescription>();
                if (this.SpecifyEntityId)
                {
                    dds.Add(new DataDescription(typeof(string), "EntityId"));
                }
                if (this.FolderIsDynamic)
                {
                    dds.Add(new DataDescription(typeof(string), "FolderId"));
                }
                if (!this.AutoTypeName)
                {
                    dds.Add(new DataDescription(typeof(string), "TypeName"));
                }
                if (!this.AutoEntityName)
                {
                    dds.Add(new DataDescription(typeof(string), "EntityName"));
                }
                return dds.ToArray();
            }
        }
        
        public ResultData Run(StepStartData data)
        {
            var endDatas = DataFormUtility.GetEndDataDescriptions(this.Flow);

            if (this.SpecifyDefinitions)
            {
                // A null IncludeDefinitions is treated as empty, which leaves no descriptions and
                // so no values saved.
                endDatas = endDatas.Where(d => (this.IncludeDefinitions ?? new string[0]).Contains(d.Name)).ToList();
            }

            // Holds the flow state whose last values are passed to SaveData below.
            AbstractFlowTrackingData ftd = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            string entityName = null;
            if (!this.AutoEntityName)
            {
                entityName = data["EntityName"] as string;
            }
            // Used when the entity name is automatic or the input gave none: the flow folder's
            // name plus the current time, or "Form " plus the time when the folder is not found.
            if (entityName == null)
            {
                var folderOrm = new ORM<Folder>();
                var folder = folderOrm.Fetch(this.Flow.FolderId, includeDeleted: false);

                if (folder == null)
                {
                    entityName = ("Form " + DateUtilities.Now().ToString());
                }
                else
                {
                    entityName = folder.FolderName + " " + DateUtilities.Now().ToString();
                }
            }
            
            string typeName = null;
            if (this.AutoTypeName)
            {
                typeName = DataFormUtility.GetDefaultTypeName(this.Flow);
            }
            else
            {
                // With AutoTypeName off, a missing TypeName input stops the run with an error
                // instead of guessing a name.
                typeName = data["TypeName"] as string;
                if (typeName == null)
                {
                    throw new LoggedException("type name is required");
                }
            }

            string folderId = null;
            if (this.FolderIsDynamic)
            {
                folderId = data["FolderId"] as string;
            }
            else
            {
                folderId = this.FolderId;
            }
            // Both the input and the configured folder can be null, and either way the run stops
            // here.
            if (folderId == null)
            {
                throw new LoggedException("folder id is required");
            }
            string flowEditId = null;
            // Only a flow with DataFormFlowBehavior records its own id as the entity's
            // AutoEditFlowId; other flows store null.
            if (this.Flow.GetFlowBehavior() is DataFormFlowBehavior)
            {
                flowEditId = this.Flow.Id;
            }

            // EntityId is read from the input even when SpecifyEntityId is off; a null or empty id
            // makes SaveData create a new entity.
            var entityId = data["EntityId"] as string;
            // Every last state value is passed, and SaveData drops those not named in endDatas;
            // the id it returns is not used here.
            DataFormUtility.SaveData(this.Flow.FolderId, typeName, endDatas.ToArray(), entityName, entityId, folderId, ftd.LastFlowStateData.GetDataValues().Select(kv => new DataPair(kv.Key, kv.Value)).ToArray(), flowEditId);
            return new ResultData("Done");
        }
                
    }
}
