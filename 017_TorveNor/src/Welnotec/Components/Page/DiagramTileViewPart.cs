/*
 * A chromeless page part that shows the diagram tile flow picked in FlowId and holds the
 * registrations that tie it to an input flow. Changing FlowId clears the cached flow registration,
 * and OnPropertyChanged then re-stamps extension data on the diagram flow and, when the flow
 * declares inputs, on the input flow. Reading InputFlowId on a page is not passive: it creates the
 * input flow registration in storage if it is missing, or rewrites its extension data. Incoming
 * form data is renamed through PropertyMappings, which pair flow input names with page data names,
 * and is kept as the part's ValueObject. After an import, both registrations are pointed at the
 * current ids again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace Welnotec.Components.Page
{
    public sealed class DiagramTileViewPart
        : SilverPart,
          IConfigurableComponent,
          IFormComponentContextProvider,
          ISilverFormDataConsumer,
          IDataConsumer,
          IReadComplete,
          IImportable,
          IDateRangeAware
    {
        public DiagramTileViewPart()
        {
            this.SilverPartType = SilverPartType.Chromeless;
        }

        /// <summary>
        /// Cache of the diagram tile flow registration, filled on demand by DiagramTileFlow; null
        /// means not fetched yet or cleared by a FlowId change.
        /// </summary>
        ElementRegistration diagramTile = null;

        [ClientOption]
        [PropertyClassification(10, "Diagram Tile Flow", new string[] { "Diagram Tile" })]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, BehaviorTypeName = "TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior")]
        public string FlowId
        {
            get { return flowId; }
            set
            {
                // The cache is cleared only when the id really changes, so assigning the same id
                // keeps the fetched registration.
                if(flowId != value)
                {
                    diagramTile = null;
                }
                this.ChangeProperty(ref flowId, value, "FlowId");
                // NeedsInputFlow depends on the inputs of the newly chosen flow, so it is
                // announced too; the hidden state of InputFlowId is tied to it.
                OnPropertyChanged("NeedsInputFlow");
            }
        }

        [ClientOption]
        [BooleanPropertyHidden("IsPage", false)]
        [BooleanPropertyHidden("NeedsInputFlow", false)]
        [PropertyClassification(20, "Input Data Flow", new string[] { "Diagram Tile" })]
        public string InputFlowId
        {
            get
            {
                // When the chosen flow declares no inputs, the getter reports null whatever id is
                // stored.
                if(!this.NeedsInputFlow)
                {
                    return null;
                }

                // On a page this may create or update a storage registration, so every read can
                // write to storage.
                this.EnsureInputFlowId();
                return this.inputFlowId;
            }
            set
            {
                this.ChangeProperty(ref inputFlowId, value, "InputFlowId");
            }
        }

        /// <summary>
        /// Captures a "DataName" value when a persisted stream contains one.
        /// </summary>
        private string oldDatanameValue;

        [BooleanPropertyHidden("IsPage", false)]
        [PropertyClassification(20, "Respect Date Range Filter on Page", new string[] { "Diagram Tile" })]
        public bool GetDateRangeFilter
        {
            get { return getDateRangeFilter; }
            set
            {
                this.ChangeProperty(ref getDateRangeFilter, value, "GetDateRangeFilter");
            }
        }
        /// <summary>
        /// The fields marked WritableValue are written with the part; margins defaults to 20, scale
        /// to Uniform and hAlign to Center.
        /// </summary>
        [WritableValue]
        string flowId;
        [WritableValue]
        private int margins = 20;
        [WritableValue]
        private DiagramTileScale scale = DiagramTileScale.Uniform;
        [WritableValue]
        string handlerName;
        [WritableValue]
        string inputFlowId;
        [WritableValue]
        DiagramTileVerticalAlign vAlign;
        [WritableValue]
        private DiagramTileHorizontalAlign hAlign = DiagramTileHorizontalAlign.Center;
        [WritableValue]
        bool getDateRangeFilter;
        /// <summary>
        /// Each pair's Name is a flow input name and its OutputValue the page data name it maps to;
        /// the null default is read as empty through PropertyMappings.
        /// </summary>
        DataPair[] propertyMappings;
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // Older streams may carry "DataName", so it is read only when present.
            if (stream.ContainsValue("DataName"))
            {
                oldDatanameValue = stream.GetValue<string>("DataName");
            }
        }

        bool refreshOnTreeChange;
        bool refreshOnCurrentFolderChange;
        bool refreshOnContainedEntityChange;
        bool refreshOnAnyFolderChange;
        bool updateDatafromSelectionBus;
        string selectionBusName;
        /// <summary>
        /// Loads the input flow registration and requires InputDiagramTileExtensionData on it,
        /// throwing a LoggedException otherwise. When it points at a different diagram tile, it is
        /// repointed to the current flowId, the date-range flag is copied and it is stored. When
        /// the ids already match, nothing is stored, so ListenDateRange is not refreshed here.
        /// </summary>
        void ValidateModelSetup(ORM<ElementRegistration> orm, string id)
        {
            InputDiagramTileExtensionData ext = orm.Fetch(id, false, false).ExtensionData as InputDiagramTileExtensionData;
            if(ext == null)
            {
                throw new LoggedException("No extension data for input flow");
            }

            if(ext.DiagramTileId != this.flowId)
            {
                ext.DiagramTileId = this.flowId;
                ext.ListenDateRange = getDateRangeFilter;
                ext.Store();
            }
        }
        /// <summary>
        /// Goes through the FlowId setter so cache clearing and change notices run; a missing
        /// "businessFlowId" key clears the flow.
        /// </summary>
        void IConfigurableComponent.Configure(System.Collections.Generic.Dictionary<string, object> data)
        {
            this.FlowId = data.ContainsKey("businessFlowId") ? (string)data["businessFlowId"] : null;
        }
        /// <summary>
        /// With no flow chosen there is nothing to update.
        /// </summary>
        void EnsureDiagramFlowBehaviorData()
        {
            if(this.flowId == null)
            {
                return;
            }
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.flowId, false);
            // Any extension data already on the diagram flow registration is replaced by a new
            // object that carries only the date-range flag.
            reg.ExtensionData = new InputDiagramTileExtensionData()
            {
                ListenDateRange = this.getDateRangeFilter
            };
            new ORM<ElementRegistration>().Store(reg);
        }

        /// <summary>
        /// True when the chosen flow declares at least one input; reading it may fetch the
        /// registration through DiagramTileFlow.
        /// </summary>
        [PropertyHidden]
        public bool NeedsInputFlow
        {
            get
            {
                return ArrayUtilities.IsNotEmpty(this.GetFlowInputs());
            }
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Walks the flow's inputs, looks each up in data under its mapped page name and stores it
        /// under the flow's own name. Example: input "Region" mapped to "SelectedRegion" with data
        /// {"SelectedRegion": "West"} gives ValueObject [("Region","West")]. Inputs with no
        /// matching key are left out, and null data yields an empty array, not null.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            var concreteDataObject = new List<DataPair>();

            if(data != null)
            {
                foreach(DataDescription flowInput in this.GetFlowInputs())
                {
                    var flowInputDataName = this.GetFlowDataName(flowInput.Name);
                    if(data.ContainsKey(flowInputDataName))
                    {
                        concreteDataObject.Add(new DataPair(flowInput.Name, data[flowInputDataName]));
                    }
                }
            }

            this.ValueObject = concreteDataObject.ToArray();
        }

        /// <summary>
        /// Returns null when ValueObject is not a DataPair array, for instance before ConsumeData
        /// has run.
        /// </summary>
        public DataPair[] GetDiagramTileData()
        {
            return this.ValueObject as DataPair[];
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            // The part exposes no control values of its own.
            get { return new DataPair[0]; }
        }

        DataDescription[] GetFlowInputs()
        {
            // Gives an empty array, never null, when no flow is chosen, the registration is
            // missing or it has no InputData.
            return this.DiagramTileFlow?.InputData ?? new DataDescription[0];
        }

        ElementRegistration DiagramTileFlow
        {
            get
            {
                // The registration is cached on first access and is cleared when FlowId
                // changes, so it is fetched again for the new flow.
                if(!String.IsNullOrEmpty(flowId) && diagramTile == null)
                {
                    diagramTile = ConfigurationStorageService.GetInternal(
                        UserContextHolder.GetCurrent(),            
                        flowId,
                        false);
                }
                return diagramTile;
            }
        }


        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // On a flow change, an existing input flow is repointed at the new diagram tile. Then
            // the diagram flow's own extension data is rewritten.
            if(propertyName == "FlowId")
            {
                if(this.NeedsInputFlow)
                {
                    var orm = new ORM<ElementRegistration>();
                    // Possible this changed, we need to retest
                    if(!string.IsNullOrEmpty(InputFlowId))
                    {
                        // Reading InputFlowId here can itself run EnsureInputFlowId on a page
                        // before the check.
                        this.ValidateModelSetup(orm, this.InputFlowId);
                    }
                }
                
                this.EnsureDiagramFlowBehaviorData();
            }

            // The date-range flag lives in the diagram flow's extension data, so toggling it
            // stores that data again.
            if(propertyName == "GetDateRangeFilter")
            {
                this.EnsureDiagramFlowBehaviorData();
            }
        }

        /// <summary>
        /// On a page, only the part's own reflected properties are editable. Elsewhere they are
        /// blended with a dynamic editor that has one string field per flow input, seeded from
        /// PropertyMappings. Saving that editor writes the mappings back through
        /// OnDataAfterEditComplete.
        /// </summary>
        public IContextProvider GetContextProvider()
        {
            var reflectionContextProvider = new ReflectionContextProvider(this);

            if(this.IsPage)
            {
                return reflectionContextProvider;
            }

            var blendedContextProvider = new BlenderContextProvider();
            blendedContextProvider.AddProvider(reflectionContextProvider);

            var vals = new List<DataDescription>();

            var keys = new List<string>();
            foreach(DataDescription d in GetFlowInputs())
            {
                // Null inputs, blank names and repeated names are skipped, so each input name gets
                // exactly one editor field.
                if(d != null && !string.IsNullOrWhiteSpace(d.Name) && !keys.Contains(d.Name))
                {
                    keys.Add(d.Name);
                    vals.Add(new DataDescription(new QuameVex(typeof(string)), d.Name)
                    { DisplayName = d.DisplayName, Categories = new[] { "Common Properties", "Data" }, EditorAttribute = new FormDataPickerEditorAttribute(false) });
                }
            }

            //return at least an empty form data mapping
            var dataProvider = SelveNo.GetEditableDynamicObjectContextProvider(vals.ToArray(), this.PropertyMappings, true);
            // Subscribes on each call, since each call builds a new provider.
            dataProvider.AfterEditComplete += OnDataAfterEditComplete;
            blendedContextProvider.AddProvider(dataProvider);

            return blendedContextProvider;
        }

        private void OnDataAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Only a saved edit updates the mappings; any other result leaves them as they were.
            if (args.Result == EditCompleteType.Saved)
            {
                if(sender is DynamicObjectContextProvider dynProvider)
                {
                    //set values into the property
                    this.PropertyMappings = dynProvider.Target?.Data;
                }
            }
        }

        /// <summary>
        /// Lists the flow inputs with each Name reassigned to its mapped page data name; null
        /// entries are dropped.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return (this.GetFlowInputs() ?? new DataDescription[0])
                    .Where(i => i != null)
                    .Select(i =>
                    {
                        var data = i;
                        if(data != null)
                        {
                            data.Name = this.GetFlowDataName(data.Name);
                        }
                        return data;
                    })
                    .Where(i => i != null)
                    .ToArray();
            }
        }
        /// <summary>
        /// For dotted names, the first segment is mapped on its own and the rest is kept, then the
        /// whole rebuilt name is looked up again. Example: with Customer→Client and no other
        /// mapping, "Customer.Address" becomes "Client.Address", and that is returned. A mapping
        /// whose value is blank or not a string is ignored, and an unmapped name comes back
        /// unchanged.
        /// </summary>
        public string GetFlowDataName(string dataName)
        {
            if(!String.IsNullOrEmpty(dataName) && dataName.Contains("."))
            {
                // With a dot present the first segment always exists, so the Substring after it
                // and its dot stays in range.
                var topLevelName = dataName.Split(new[] { "." }, StringSplitOptions.None).FirstOrDefault();
                var newTopLevelName = this.GetFlowDataName(topLevelName);
                dataName = $"{newTopLevelName}.{dataName.Substring(topLevelName.Length+1)}";
            }
            var key = dataName;
            var val = this.PropertyMappings?.FirstOrDefault(d => d.Name == key)?.OutputValue as String;
            if(!string.IsNullOrWhiteSpace(val))
            {
                return val;
            }
            return dataName;
        }

        /// <summary>
        /// Finds the first mapping whose string OutputValue equals the given name and returns that
        /// mapping's flow input name; otherwise the name comes back unchanged.
        /// </summary>
        public string GetReverseDataName(string flowDataName)
        {
            // intentionally don't handle nested here like GetFlowDataName since this is used for selectionbus scenarios
            var key = flowDataName;
            var val = this.PropertyMappings?.FirstOrDefault(d => d.OutputValue is string && (string)d.OutputValue == key)?.Name;
            if(!string.IsNullOrWhiteSpace(val))
            {
                return val;
            }
            return flowDataName;
        }
        public void ReadComplete()
        {
        }
        [ClientOption]
        [PropertyClassification(5, "Margins", new string[] { "Display" })]
        public int Margins
        {
            get { return margins; }
            set { this.ChangeProperty(ref margins, value, "Margins"); }
        }

        [ClientOption]
        [PropertyClassification(10, "Scale Mode", new string[] { "Display" })]
        public DiagramTileScale Scale
        {
            get { return scale; }
            set { this.ChangeProperty(ref scale, value, "Scale"); }
        }

        /// <summary>
        /// Attribute: hidden when Scale is UniformToFill.
        /// </summary>
        [ClientOption]
        [PropertyClassification(20, "Vertical Position", new string[] { "Display" })]
        [PropertyHiddenByValue("Scale", DiagramTileScale.UniformToFill, true)]
        public DiagramTileVerticalAlign VerticalAlign
        {
            get { return vAlign; }
            set { this.ChangeProperty(ref vAlign, value, "VerticalAlign"); }
        }

        /// <summary>
        /// Attribute: hidden when Scale is UniformToFill.
        /// </summary>
        [ClientOption]
        [PropertyClassification(30, "Horizontal Position", new string[] { "Display" })]
        [PropertyHiddenByValue("Scale", DiagramTileScale.UniformToFill, true)]
        public DiagramTileHorizontalAlign HorizontalAlign
        {
            get { return hAlign; }
            set { this.ChangeProperty(ref hAlign, value, "HorizontalAlign"); }
        }

        /// <summary>
        /// Read-only mirror of GetDateRangeFilter.
        /// </summary>
        [PropertyHidden]
        public bool ShowDateRangePicker
        {
            get { return getDateRangeFilter; }
        }

        /// <summary>
        /// Only pages own an input flow. A stored id is reused, and otherwise a new sequential GUID
        /// is made. A missing registration is created with start and end steps; an existing one has
        /// its extension data replaced. The id is recorded, then checked through
        /// ValidateModelSetup.
        /// </summary>
        void EnsureInputFlowId()
        {
            if(!this.IsPage)
            {
                return;
            }

            string newInputFlowId = this.inputFlowId ?? SequentialGuid.NewGuid().ToString();
            var orm = new ORM<ElementRegistration>();
            ElementRegistration newInputFlow = orm.Fetch(newInputFlowId, false, false);

            if(newInputFlow == null)
            {
                // Used as the name when the surface has no registration id; the folder then stays
                // null.
                string inputName = "input flow name";

                string inputFolder = null;
                // Without a surface, the method returns before an id is recorded, so a later read
                // starts again with a fresh GUID.
                if(this.Surface == null)
                {
                    return;
                }
                string newFlowId = this.Surface.RegistrationId;
                if(!string.IsNullOrWhiteSpace(newFlowId))
                {
                    ElementRegistration flowToEditRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(),
                                                                                                         newFlowId,
                                                                                                         false);

                    if(flowToEditRegistration == null)
                    {
                        throw new LoggedException("Page not found " + newFlowId);
                    }

                    inputFolder = flowToEditRegistration?.EntityFolderID;
                    inputName = flowToEditRegistration?.Name + " Input Flow";
                    var i = 0;

                    // Counts non-deleted registrations in the page's folder with this name and
                    // tries the next candidate while any exist. Example: for page "Sales" the
                    // candidates are "Sales Input Flow", then "Sales Input Flow(0)", then "Sales
                    // Input Flow(1)".
                    while(orm.RunQueryForCount(
                        new SimpleSelectStatement("element_registration",
                                                  new AndWhereSet(
                                                      new FieldWhereCondition(
                                                          "entity_folder_id",
                                                          QueryMatchType.Equals,
                                                          flowToEditRegistration.EntityFolderID)
                                                      {
                                                          FieldConverter = new KeyFieldConverter()
                                                      },
                                                      new FieldWhereCondition(
                                                          "entity_name",
                                                          QueryMatchType.Equals,
                                                          inputName),
                                                      LogicalDeleteHelper.GetDeletedWhere()),
                               new List<string>())) != 0)
                    {
                        inputName = flowToEditRegistration?.Name + " Input Flow(" + (i++) + ")";
                    }
                }

                // The new flow gets the input diagram tile behavior and only a start and an end
                // step, so it begins with no logic.
                var flowDef = new Flow(inputName);
                flowDef.SetFlowBehaviorType(typeof(InputDiagramTileFlowBehavior));

                flowDef.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                flowDef.AddStep(new FlowStep(new EndStep()) { X = 500, Y = 500 });
                
                var newFlow = new ElementRegistration();
                newFlow.EntityFolderID = inputFolder;
                newFlow.Name = inputName;
                // The registration takes the id chosen above, so the stored inputFlowId fetches it
                // on later calls.
                newFlow.ComponentRegistrationId = newInputFlowId;
                newFlow.ElementAttribute = new[] { ElementType.Flow };
                newFlow.ExtensionData = new InputDiagramTileExtensionData()
                {
                    DiagramTileId = this.flowId,
                    ListenDateRange = this.getDateRangeFilter
                };
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(),
                                                                               newFlow,
                                                                               WritableHelper.Write(flowDef));
            }
            else
            {
                newInputFlow.ExtensionData = new InputDiagramTileExtensionData()
                {
                    DiagramTileId = this.flowId,
                    ListenDateRange = this.getDateRangeFilter
                };
                newInputFlow.Store();
            }

            // Recorded only after the registration exists, so the next call takes the update
            // branch instead of creating another flow.
            this.inputFlowId = newInputFlowId;

            this.ValidateModelSetup(orm, newInputFlowId);
        }

        /// <summary>
        /// After an import, the diagram flow's extension data is rewritten and an existing input
        /// flow is repointed at the current flowId with the current date-range flag. An input flow
        /// id that no longer resolves is skipped without error.
        /// </summary>
        public void ImportEntityCompleted()
        {   
            this.EnsureDiagramFlowBehaviorData();
            if(!String.IsNullOrEmpty(inputFlowId))
            {
                var orm = new ORM<ElementRegistration>();
                var inputFlow = orm.Fetch(inputFlowId, false, false);
                if(inputFlow != null)
                {
                    inputFlow.ExtensionData = new InputDiagramTileExtensionData()
                    {
                        DiagramTileId = this.flowId,
                        ListenDateRange = this.getDateRangeFilter
                    };
                    inputFlow.Store();
                }
            }
        }

        public void CheckBeforeImport()
        {
        }

        /// <summary>
        /// Gets or sets the DataDescription array for the piece of data that should be mapped and reserved
        /// to the data object on the server.
        /// </summary>
        [WritableValue]
        [PropertyHidden]
        public DataPair[] PropertyMappings
        {
            get
            {
                // Never returns null; an unset or cleared mapping list reads as empty.
                return propertyMappings ?? new DataPair [0];
            }
            set
            {
                this.ChangeProperty(ref propertyMappings, value, "PropertyMappings");
            }
        }
        [ClientOption]
        [WritableValue]
        [PropertyClassification(4, "Refresh on Tree Change", new string[] { "Behavior" })]
        public bool RefreshOnTreeChange
        {
            get { return this.refreshOnTreeChange; }
            set
            {
                // Assigns and raises the notice on every set, equal value or not, unlike the
                // properties that use ChangeProperty.
                this.refreshOnTreeChange = value;
                OnPropertyChanged("RefreshOnTreeChange");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(3, "Refresh on Current Folder Change", new string[] { "Behavior" })]
        public bool RefreshOnCurrentFolderChange
        {
            get { return this.refreshOnCurrentFolderChange; }
            set
            {
                // Same pattern: the notice is raised on every assignment.
                this.refreshOnCurrentFolderChange = value;
                OnPropertyChanged("RefreshOnCurrentFolderChange");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(2, "Refresh on Contained Entity Change", new string[] { "Behavior" })]
        public bool RefreshOnContainedEntityChange
        {
            get { return this.refreshOnContainedEntityChange; }
            set
            {
                // Same pattern: the notice is raised on every assignment.
                this.refreshOnContainedEntityChange = value;
                OnPropertyChanged("RefreshOnContainedEntityChange");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Refresh on Any Folder Change", new string[] { "Behavior" })]
        public bool RefreshOnAnyFolderChange
        {
            get { return this.refreshOnAnyFolderChange; }
            set
            {
                // Same pattern: the notice is raised on every assignment.
                this.refreshOnAnyFolderChange = value;
                OnPropertyChanged("RefreshOnAnyFolderChange");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(5, "Update on selection bus change", new string[] { "Behavior" })]
        public bool UpdateDatafromSelectionBus
        {
            get { return this.updateDatafromSelectionBus; }
            set
            {
                // Same pattern; SelectionBusName's visibility is tied to this value through its
                // attribute.
                this.updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(6, "Selection Bus Name", new string[] { "Behavior" })]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get { return this.selectionBusName; }
            set
            {
                // Same pattern: the notice is raised on every assignment.
                this.selectionBusName = value;
                OnPropertyChanged("SelectionBusName");
            }
        }
    }
}
