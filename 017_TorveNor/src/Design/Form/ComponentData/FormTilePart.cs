/*
 * Places a chosen form on a page as a tile and keeps companion flows in step with it. When the
 * form declares inputs other than the current folder id, an input flow is ensured; when any
 * outcome has output data, an output flow is ensured. Flow ids are reused when already set,
 * otherwise derived from page and component ids. Each flow is saved as a hidden registration
 * tagged with FormInputModelExtensionData holding the form id and date-range flag. Flows are set
 * up in ReadComplete and afterwards whenever FormId changes, and FormId or GetDateRangeFilter
 * changes also rewrite the form registration's own extension data.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using Welnotec.Components;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Page;

namespace TorveNor.Design.Form.ComponentData
{
    public class FormTilePart : SilverPart, IConfigurableComponent, IReadComplete, IDateRangeAware
    {
        /// <summary>
        /// One ORM instance shared by all tiles, used only for the run-time lookup in
        /// CreateInputOutputFlow.
        /// </summary>
        private static readonly DynamicORM orm = new DynamicORM();

        /// <summary>
        /// Caches for the form and page registrations; FormRegistration and PageRegistration decide
        /// when each is reloaded.
        /// </summary>
        private ElementRegistration formRegistration;

        private ElementRegistration pageregistration;

        [WritableValue]
        private string formid;

        [WritableValue]
        private string inputFlowId;

        [WritableValue]
        private string outputFlowId;

        private bool updateDatafromSelectionBus;

        private bool refreshOnFolderChange;

        private string selectionBusName;

        [WritableValue]
        private bool getDateRangeFilter;

        /// <summary>
        /// Flow ids are rebuilt here only once isReadComplete is set; before that, ReadComplete
        /// does the work. NeedsInputFlow and NeedsOutputFlow are announced too because both are
        /// computed from the chosen form.
        /// </summary>
        [PropertyClassification(10, "Tile Form", new string[]
        {
                "Input"
        })]
        [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(new ElementType[]
        {
            ElementType.Form
        }, BehaviorTypeName = "TorveNor.ComponentData.TileFormBehavior")]
        public string FormId
        {
            get
            {
                return this.formid;
            }
            set
            {
                this.formid = value;
                if (isReadComplete)
                {
                    // FormRegistration refetches by id at this point, even though the cache is
                    // cleared only later by OnPropertyChanged("FormId").
                    this.EnsureInputFlowId();
                    this.EnsureOutputFlowId();
                }
                base.OnPropertyChanged("FormId");
                base.OnPropertyChanged("NeedsInputFlow");
                base.OnPropertyChanged("NeedsOutputFlow");
            }
        }

        [WritableValue]
        [PropertyClassification(5, "Update on selection bus change", new string[]
        {
                "Behavior"
        })]
        public bool UpdateDatafromSelectionBus
        {
            get
            {
                return updateDatafromSelectionBus;
            }
            set
            {
                updateDatafromSelectionBus = value;
                OnPropertyChanged("UpdateDatafromSelectionBus");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Refresh on folder change", new string[]
        {
                "Behavior"
        })]
        public bool RefreshOnFolderChange
        {
            get
            {
                return refreshOnFolderChange;
            }
            set
            {
                refreshOnFolderChange = value;
                OnPropertyChanged("RefreshOnFolderChange");
            }
        }

        [WritableValue]
        [PropertyClassification(6, "Selection Bus Name", new string[]
        {
                "Behavior"
        })]
        [PropertyHiddenByValue("UpdateDatafromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get
            {
                return selectionBusName;
            }
            set
            {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");
            }
        }



        [BooleanPropertyHidden("NeedsInputFlow", false)]
        [PropertyClassification(20, "Input Data Flow", new string[]
        {
            "Input Flow"
        })]
        public string InputFlowId
        {
            get
            {
                return this.inputFlowId;
            }
            set
            {
                this.ChangeProperty(ref this.inputFlowId, value, new string[]
                {
                    "InputFlowId"
                });
            }
        }

        [BooleanPropertyHidden("NeedsOutputFlow", false)]
        [PropertyClassification(20, "Output Data Flow", new string[]
        {
            "Output Flow"
        })]
        public string OutputFlowId
        {
            get
            {
                return this.outputFlowId;
            }
            set
            {
                this.ChangeProperty(ref this.outputFlowId, value, new string[]
                {
                    "OutputFlowId"
                });
            }
        }

        /// <summary>
        /// Its change notification reaches OnPropertyChanged, which writes the flag into the form
        /// registration's extension data; the same flag is copied into flow extension data whenever
        /// flows are ensured.
        /// </summary>
        [PropertyClassification(20, "Respect Date Range Filter on Page", new string[] { "Input" })]
        public bool GetDateRangeFilter
        {
            get { return this.getDateRangeFilter; }
            set
            {
                this.ChangeProperty(ref this.getDateRangeFilter, value, new[] { nameof(GetDateRangeFilter)});
            }
        }

        [PropertyHidden]
        public bool ShowDateRangePicker => this.getDateRangeFilter;

        /// <summary>
        /// Reloads whenever the cached registration's id no longer matches formid; if no
        /// registration is stored for the id it returns null and looks up again on the next access.
        /// </summary>
        private ElementRegistration FormRegistration
        {
            get
            {
                if (this.formRegistration == null || this.formRegistration.ComponentRegistrationId != this.formid)
                {
                    this.formRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.formid, false);
                }
                return this.formRegistration;
            }
        }

        /// <summary>
        /// Loaded once from the surface's registration id and then kept, unlike FormRegistration,
        /// which follows formid; a null result is retried on later access, and Surface must be set
        /// before first use.
        /// </summary>
        private ElementRegistration PageRegistration
        {
            get
            {
                if (this.pageregistration == null)
                {
                    this.pageregistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.Surface.RegistrationId, false);
                }
                return this.pageregistration;
            }
        }

        /// <summary>
        /// True only when a form is chosen, its registration exists and at least one outcome
        /// scenario has non-empty OutputData; outcomes with outputs [] and [Result] give true,
        /// while all-empty outputs give false.
        /// </summary>
        [PropertyHidden]
        public bool NeedsOutputFlow
        {
            get
            {
                return !string.IsNullOrEmpty(this.formid) && this.FormRegistration != null && ArrayUtilities.IsNotEmpty(this.FormRegistration.OutcomeData) && this.FormRegistration.OutcomeData.Any((OutcomeScenarioData s) => ArrayUtilities.IsNotEmpty(s.OutputData));
            }
        }

        /// <summary>
        /// Counts form inputs other than the one named "CURRENT FOLDERID", treating null InputData
        /// as none; a form whose only input is CURRENT FOLDERID needs no input flow, while one with
        /// CURRENT FOLDERID and CustomerId does.
        /// </summary>
        [PropertyHidden]
        public bool NeedsInputFlow
        {
            get
            {
                return !string.IsNullOrEmpty(this.formid) && this.FormRegistration != null && ArrayUtilities.IsNotEmpty((this.FormRegistration.InputData ?? new DataDescription[0]).Where((DataDescription X) => X.Name != "CURRENT FOLDERID").ToArray());
            }
        }

        /// <summary>
        /// The base notification is raised first; then a FormId change drops the cached form
        /// registration, and a FormId or GetDateRangeFilter change writes the tile's form id and
        /// date-range flag onto the form registration.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == "FormId")
            {
                this.formRegistration = null;
                this.EnsureFormBehaviorData();
            }
            if (propertyName == nameof(this.GetDateRangeFilter))
            {
                EnsureFormBehaviorData();
            }
        }

        /// <summary>
        /// Replaces the form registration's extension data with a new object and stores it at once;
        /// does nothing when no form is chosen or its registration is not found.
        /// </summary>
        private void EnsureFormBehaviorData()
        {
            if (this.FormRegistration == null)
            {
                return;
            }
            this.FormRegistration.ExtensionData = new FormInputModelExtensionData
            {
                FormId = this.formid,
                ListenDateRange = this.getDateRangeFilter
            };

            this.FormRegistration.Store();
        }

        /// <summary>
        /// Takes the form from the "formId" entry. A missing key clears the form, and a non-string
        /// value makes the cast throw. It goes through the FormId setter, so flows and form data
        /// update as for a designer edit.
        /// </summary>
        void IConfigurableComponent.Configure(Dictionary<string, object> data)
        {
            this.FormId = (data.ContainsKey("formId") ? ((string)data["formId"]) : null);
        }

        /// <summary>
        /// Returns the id of an input or output flow for this tile: flowid is reused when given,
        /// otherwise an id is derived. It then makes sure a hidden flow registration with that id
        /// exists and carries the current form data. It returns null when no form is chosen or the
        /// part has no surface, and the Ensure methods store that null as the flow id.
        /// </summary>
        private string CreateInputOutputFlow(string prefix, string flowid, Type behaviorType)
        {
            if (string.IsNullOrEmpty(this.formid))
            {
                return null;
            }
            if (this.Surface == null)
            {
                return null;
            }
            // Derived id: prefix, page id padded left to 10, component id padded right to 10;
            // "Input", page "abc" and component "c1" give "Input-       abc-c1        ". Longer
            // ids are not truncated, and a missing page yields ten spaces.
            string flowId = flowid ?? prefix + "-" + (this.PageRegistration?.ComponentRegistrationId ?? string.Empty).PadLeft(10) + "-" + this.ComponentId.PadRight(10);
            string name = prefix + " Flow for " + this.PageRegistration?.Name + " " + this.FormRegistration?.EntityName + " " + this.ComponentId;
            // At run time, a flow already recorded in the ORM with a form id is returned as it is,
            // skipping the storage lookup and rewrite; at design time the stored registration is
            // always created or refreshed below.
            if (!this.Surface.IsDesignTime)
            {
                if (!string.IsNullOrEmpty((orm.Fetch(typeof(FormInputModelExtensionData), new WhereCondition[]
                {
                    new FieldWhereCondition("entity_id", QueryMatchType.Equals, flowId)
                }, false, false, false).FirstOrDefault() as FormInputModelExtensionData)?.FormId))
                {
                    return flowId;
                }
            }
            ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), flowId, false);
            if (elementRegistration == null)
            {
                string parentFolderId = null;
                string sourceid = this.Surface.RegistrationId;
                // A page-hosted tile puts the flow in the page's folder and throws if that page is
                // missing; with no surface registration id the flow gets no parent folder.
                if (!string.IsNullOrWhiteSpace(sourceid))
                {
                    if (this.PageRegistration == null)
                    {
                        throw new LoggedException("Page not found " + sourceid);
                    }
                    parentFolderId = this.PageRegistration?.EntityFolderID;
                }
                // A minimal flow: a start step linked through its done outcome to an end step,
                // placed apart on the canvas.
                TorveNor.Design.Flow.Flow flow = new TorveNor.Design.Flow.Flow(name);
                flow.SetFlowBehaviorType(behaviorType);
                FlowStep flowStep = new FlowStep(new StartStep())
                {
                    X = 100,
                    Y = 100
                };
                FlowStep flowStep2 = new FlowStep(new EndStep())
                {
                    X = 500,
                    Y = 500
                };
                flow.AddStep(flowStep);
                flow.AddStep(flowStep2);
                flow.AddStepConnection(flowStep, "done", 1, flowStep2, 3);
                // Registered as hidden and typed as a flow, then saved together with the
                // serialized flow definition.
                elementRegistration = new ElementRegistration();
                elementRegistration.EntityFolderID = parentFolderId;
                elementRegistration.Hidden = true;
                elementRegistration.Name = name;
                elementRegistration.ComponentRegistrationId = flowId;
                elementRegistration.ElementAttribute = new ElementType[]
                {
                    ElementType.Flow
                };
                elementRegistration.ExtensionData = new FormInputModelExtensionData
                {
                    FormId = this.formid,
                    ListenDateRange = this.getDateRangeFilter
                };
                ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), elementRegistration, WritableHelper.Write(flow));
            }
            else
            {
                // For an existing flow, the folder follows the page only when the page has one,
                // existing extension data is updated in place, and the name is refreshed to match
                // the current page and form.
                if (!string.IsNullOrEmpty(this.PageRegistration?.EntityFolderID))
                {
                    elementRegistration.EntityFolderID = this.PageRegistration?.EntityFolderID;
                }
                var ed = (elementRegistration.ExtensionData as FormInputModelExtensionData) ?? new FormInputModelExtensionData();
                ed.FormId = this.formid;
                ed.ListenDateRange = this.getDateRangeFilter;
                elementRegistration.Name = name;
                elementRegistration.ExtensionData = ed;
                elementRegistration.Store();
            }
            return flowId;
        }

        /// <summary>
        /// Builds flows after all values are read, since the FormId setter skips flow work until
        /// then; input is ensured before output, and base.ReadComplete runs last.
        /// </summary>
        public override void ReadComplete()
        {
            this.EnsureInputFlowId();
            this.EnsureOutputFlowId();
            base.ReadComplete();
        }

        /// <summary>
        /// Passes the current outputFlowId so an existing flow id is reused; if the form no longer
        /// has outputs, the id is set to null.
        /// </summary>
        private void EnsureOutputFlowId()
        {
            if (this.FormRegistration != null && this.NeedsOutputFlow)
            {
                this.OutputFlowId = this.CreateInputOutputFlow("Output", this.outputFlowId, typeof(FormOutputsFlowBehavior));
            }
            else
            {
                this.OutputFlowId = null;
            }
            OnPropertyChanged("OutputFlowId");
        }

        /// <summary>
        /// Mirrors EnsureOutputFlowId for inputs, reusing inputFlowId and clearing it when the form
        /// has no inputs besides CURRENT FOLDERID.
        /// </summary>
        private void EnsureInputFlowId()
        {
            if (this.FormRegistration != null && this.NeedsInputFlow)
            {
                this.InputFlowId = this.CreateInputOutputFlow("Input", this.inputFlowId, typeof(FormInputsFlowBehavior));
            }
            else
            {
                this.InputFlowId = null;
            }
            OnPropertyChanged("InputFlowId");
        }

        public FormTilePart()
        {
            Title = "Form Tile";
        }

        public void BeforeRead()
        {
            this.reading = true;
        }

        private Boolean reading = false;
    }
}
