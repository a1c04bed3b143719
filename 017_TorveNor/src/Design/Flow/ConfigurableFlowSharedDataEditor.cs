/*
 * Wraps one Flow and exposes its designer settings as bindable properties for a property grid.
 * Each property reads and writes either the flow's extra data, under the string keys declared
 * below, or its input data definitions. The input definitions are split by TagValue: untagged ones
 * show as ConfigurationValues and tagged ones as AnchorData. Each of those setters rebuilds the
 * whole array from the edited half plus the other half, then notifies both properties. The edit
 * and startup flow id getters create and save a hidden companion flow registration the first time
 * they are read while their toggle is on.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using System;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.Design.Flow {

    internal class ConfigurableFlowSharedDataEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// The flow that every property reads and writes; it is set only by the constructor and is
        /// never null-checked here.
        /// </summary>
        private Flow mainFlow;
        /// <summary>
        /// Extra-data keys. The boolean settings test their key only for presence, so the stored
        /// value itself is never read back.
        /// </summary>
        public static string USE_STARTUP_FLOW_KEY = "UseStartupFlow";
        public static string USE_SETUP_FLOW_KEY = "UseSetupFlow";
        public static string HIDE_PROPERTY_GRID_KEY = "HidePropertyGrid";
        public static string ANCHOR_DATA_TAG_KEY = "Anchor";
        internal static string STEP_IMAGE = "StepImage";
        static string STEP_COLOR = "StepColor";
        static string STEP_BORDER_COLOR = "StepBorderColor";
        public static string STEP_CATEGORY = "StepCategory";
        public static string STEP_SUB_CATEGORY = "StepSubCategory";
        internal static string CONFIGURATION_FLOW_WIDTH = "ConfigurationFlowWidth";

        public ConfigurableFlowSharedDataEditor(Flow f) 
        { 
            this.mainFlow = f;
        }

        [DataDefinitionsEditor(EditInputsType.Additional)]
        [PropertyClassification(1, "Flow Configuration Values", new[] { "Flow Setup" })]
        public PlaceholderData[] ConfigurationValues
        {
            get
            {
                
                // Untagged definitions, meaning a null or empty TagValue. Returns an empty array
                // when the flow has no definitions at all.
                return mainFlow.InputDataDefinitions?.Where(d => string.IsNullOrEmpty(d.TagValue)).ToArray() ?? new PlaceholderData[0];
            }
            set
            {
                // Keeps the tagged (anchor) definitions so that replacing the configuration half
                // does not drop them.
                var anchorData = mainFlow.InputDataDefinitions?.Where(d => !string.IsNullOrEmpty(d.TagValue)).ToArray() ?? new PlaceholderData[0];
                
                // Edited values come first, then each anchor whose DataName is not among them.
                // Example: value {A,B} and anchors {B,C} give {A,B,C}, with the edited B kept.
                // value must be non-null.
                var leftovers = value.Concat(anchorData.Where(oi => value.All(v => v.DataName != oi.DataName))).ToArray();
                mainFlow.InputDataDefinitions = leftovers;
                // Both views are filtered from the same array, so a change to one can change the
                // other.
                OnPropertyChanged("ConfigurationValues");
                OnPropertyChanged("AnchorData");
            }
        }

        [DataDefinitionsEditor(EditInputsType.Additional)]
        [PropertyClassification(2, "Flow Anchor Data", new[] { "Flow Setup" })]
        public PlaceholderData[] AnchorData
        {
            get
            {
                return mainFlow.InputDataDefinitions?.Where(d => !string.IsNullOrEmpty(d.TagValue)).ToArray() ?? new PlaceholderData[0];
            }
            set
            {
                var configData = mainFlow.InputDataDefinitions?.Where(d => string.IsNullOrEmpty(d.TagValue)).ToArray() ?? new PlaceholderData[0];
                // Stamps every incoming definition with the anchor tag so it reads back under
                // AnchorData; this changes the passed objects themselves.
                Array.ForEach(value, (d) => d.TagValue = ANCHOR_DATA_TAG_KEY);
                // Same merge as the ConfigurationValues setter, with the roles swapped: edited
                // anchors first, then untagged definitions whose DataName is not among them.
                var outproperties = value.Concat(configData.Where(oi => value.All(v => v.DataName != oi.DataName))).ToArray();
                mainFlow.InputDataDefinitions = outproperties;
                OnPropertyChanged("AnchorData");
                OnPropertyChanged("ConfigurationValues");
            }
        }

        [PropertyClassification(0, "Use Edit Flow", new[] { "Edit Flow Setup" })]
        public bool UseEditFlow
        {
            get
            {
                
                // Any stored entry counts as on; the setter only ever stores true or null.
                return mainFlow.GetExtraData(USE_SETUP_FLOW_KEY) != null;
            }
            set {
                if (value)
                {
                    mainFlow.SetExtraData(USE_SETUP_FLOW_KEY, true);
                }
                else
                {
                    // The off state is stored as null, the value the getter tests against.
                    mainFlow.SetExtraData(USE_SETUP_FLOW_KEY, null);
                }
                OnPropertyChanged("UseEditFlow");
            }
        }

        /// <summary>
        /// Shown in the grid only while UseEditFlow is true.
        /// </summary>
        [BooleanPropertyHidden("UseEditFlow", false)]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(ConfigurableEditFlowBehavior), PickerActions.Edit)]
        [PropertyClassification(1, "Edit Flow", new[] { "Edit Flow Setup" })]
        public string FlowId
        {
            get
            {
                if (UseEditFlow)
                {
                    // The companion id is the main flow id plus ".edit"; for example "flow42"
                    // gives "flow42.edit".
                    var sfid = mainFlow.Id + ".edit";
                    var oRM = new ORM<ElementRegistration>();

                    var exists = oRM.Fetch(mainFlow.Id + ".edit", false, false) != null;
                    // Runs only when no registration with the companion id is found, so a later
                    // read finds the saved one and does not create another.
                    if (exists is false)
                    {
                        // Default edit flow: a start step plus "Save" and "Cancel" end steps at
                        // fixed designer positions. No connections between them are added here.
                        var enclosingFlow = new Flow(mainFlow.Name + " Edit Flow");
                        enclosingFlow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });
                        enclosingFlow.AddStep(new FlowStep(new EndStep() { OutcomeName = "Save" }) { X = 300, Y = 100, Name = "Save", });
                        enclosingFlow.AddStep(new FlowStep(new EndStep() { OutcomeName = "Cancel" }) { X = 300, Y = 300, Name = "Cancel" });
                        enclosingFlow.SetFlowBehaviorType(typeof(ConfigurableEditFlowBehavior));

                        // The registration goes into the main flow's folder and is marked hidden.
                        // Its id is the companion id, so a later Fetch finds it.
                        var element = new ElementRegistration
                        {
                            EntityFolderID = mainFlow.Source.EntityFolderID,
                            Name = enclosingFlow.Name,
                            ComponentRegistrationId = sfid,
                            ElementAttribute = new ElementType[] { ElementType.Flow },
                            Hidden = true

                        };

                        // Serializes the new flow and saves it under the current user context.
                        // Reading this getter can therefore write to storage.
                        ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), element, WritableHelper.Write(enclosingFlow));

                    }
                    // Returns the same id whether the flow was just created or already existed.
                    return sfid;
                }
                // Returns null while the toggle is off, so no companion flow is looked up or
                // created.
                return null;
            }
            set
            {

            }
        }

        [PropertyClassification(0, "Use Startup Flow", new[] { "Start Event Flow Setup" })]
        public bool RunOnSimpleFlowStartup
        {
            get
            {
                return mainFlow.GetExtraData(USE_STARTUP_FLOW_KEY) != null;
            }
            set
            {
                if (value)
                {
                    mainFlow.SetExtraData(USE_STARTUP_FLOW_KEY, true);
                }
                else
                {
                    mainFlow.SetExtraData(USE_STARTUP_FLOW_KEY, null);
                }
                OnPropertyChanged("RunOnSimpleFlowStartup");
            }
        }
        [BooleanPropertyHidden("RunOnSimpleFlowStartup", false)]
        [ElementRegistrationPickerEditor(new[] { ElementType.Flow }, typeof(ConfigurableStartBehavior), PickerActions.Edit)]
        [PropertyClassification(2, "Startup Flow", new[] { "Start Event Flow Setup" })]
        public string StartFlowId
        {
            get
            {
                // Same lazy pattern as FlowId, but uses the ".start" suffix and the
                // ConfigurableStartBehavior behavior type.
                if (RunOnSimpleFlowStartup)
                {
                    var sfid = mainFlow.Id + ".start";
                    var oRM = new ORM<ElementRegistration>();

                    var exists = oRM.Fetch(sfid, false, false) != null;
                    if (exists is false)
                    {
                        var enclosingFlow = new Flow(mainFlow.Name + " Startup Flow");
                        enclosingFlow.AddStep(new FlowStep(new StartStep()) { X = 100, Y = 100 });


                        // The startup flow gets a single "Done" end step, unlike the two outcomes
                        // of the edit flow.
                        enclosingFlow.AddStep(new FlowStep(new EndStep() { OutcomeName = "Done" }) { X = 300, Y = 300, Name = "Done" });
                        enclosingFlow.SetFlowBehaviorType(typeof(ConfigurableStartBehavior));

                        var element = new ElementRegistration
                        {
                            EntityFolderID = mainFlow.Source.EntityFolderID,
                            Name = enclosingFlow.Name,
                            ComponentRegistrationId = sfid,
                            ElementAttribute = new ElementType[] { ElementType.Flow },
                            Hidden = true

                        };

                        ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), element, WritableHelper.Write(enclosingFlow));

                    }

                    return sfid;
                }
                return null;
            }
            set
            {

            }
        }

        [PropertyClassification(4, "Hide Property Grid", new[] { "Edit Flow Setup" })]
        public bool ShowPropertyGrid
        {
            get
            {
                // Returns true when the hide key has an entry, and setting true stores that key.
                return mainFlow.GetExtraData(HIDE_PROPERTY_GRID_KEY) != null;
            }
            set
            {
                if (value)
                {
                    mainFlow.SetExtraData(HIDE_PROPERTY_GRID_KEY, true);
                }
                else
                {
                    mainFlow.SetExtraData(HIDE_PROPERTY_GRID_KEY, null);
                }
                OnPropertyChanged("ShowPropertyGrid");

            }
        }

        /// <summary>
        /// Shown only while UseEditFlow is true.
        /// </summary>
        [BooleanPropertyHidden("UseEditFlow", false)]
        [PropertyClassification(4, "Configuration Flow Width", new[] { "Edit Flow Setup" })] 
        public int DefaulConfigurationFlowtWidth
        {
            get
            {
                var o = mainFlow.GetExtraData(CONFIGURATION_FLOW_WIDTH);
                if(o == null)
                {
                    // Default width when nothing has been stored.
                    return 350;
                }
                // Convert.ToInt32 accepts any convertible stored value; for example the string
                // "400" gives 400. A non-numeric string throws.
                return Convert.ToInt32(o);
            }
            set
            {
                mainFlow.SetExtraData(CONFIGURATION_FLOW_WIDTH, value);
                OnPropertyChanged("DefaulConfigurationFlowtWidth");
            }
        }

        [PropertyClassification(5, "Category", new[] { "Edit Flow Setup" })]
        public string Category
        {
            get
            {
                // The as cast yields null when nothing is stored or when the stored value is not a
                // string.
                return mainFlow.GetExtraData(STEP_CATEGORY) as string;
            }
            set
            {
                mainFlow.SetExtraData(STEP_CATEGORY, value);
                OnPropertyChanged("Category");
            }
        }

        [PropertyClassification(6, "Sub Category", new[] { "Edit Flow Setup" })]
        public string SubCategory
        {
            get
            {
                return mainFlow.GetExtraData(STEP_SUB_CATEGORY) as string;
            }
            set
            {
                mainFlow.SetExtraData(STEP_SUB_CATEGORY, value);
                OnPropertyChanged("SubCategory");
            }
        }

        [PropertyClassification(7, "Step Image", new[] { "Edit Flow Setup" })]
        public ImageInfo StepImage
        {
            get
            {
                // Same as-cast rule: null when the stored value is missing or is not an ImageInfo.
                return mainFlow.GetExtraData(STEP_IMAGE) as ImageInfo;
            }
            set
            {
                mainFlow.SetExtraData(STEP_IMAGE, value);
                OnPropertyChanged("StepImage");
            }
        }

        [PropertyClassification(8, "Background Color", new[] { "Edit Flow Setup" })]
        public DesignerColor StepColor
        {
            get
            {
                // Null when no color is stored or the stored value is not a DesignerColor; the
                // same holds for StepBorderColor.
                return mainFlow.GetExtraData(STEP_COLOR) as DesignerColor;
            }
            set
            {
                mainFlow.SetExtraData(STEP_COLOR, value);
                OnPropertyChanged("StepColor");
            }
        }

        [PropertyClassification(9, "Border Color", new[] { "Edit Flow Setup" })]
        public DesignerColor StepBorderColor
        {
            get
            {
                return mainFlow.GetExtraData(STEP_BORDER_COLOR) as DesignerColor;
            }
            set
            {
                mainFlow.SetExtraData(STEP_BORDER_COLOR, value);
                OnPropertyChanged("StepBorderColor");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass the name explicitly so that one setter can also notify a sibling property,
        /// as the data-definition setters do.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
