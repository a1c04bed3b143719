/*
 * Runs another flow as a child of the running flow, and lets the user add extra inputs to pass to
 * it. The extra inputs are stored in customData and shown to the editor as EndStepDataDescription
 * values. When an entry names flow data, the setter rewrites the step's input mapping to select
 * that value. InputData joins these inputs to the ones from the base class. At run time
 * RunLinkedFlow resolves the flow id through GetRegistrationID, registers child tracking data on
 * the parent flow's tracking, and starts the child on the parent's engine. KeepData decides
 * whether start data is kept and caches its answer unless runtime selection is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Theme;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class BaseLinkedFlowStep : ElementRegistrationStepBase, IKeepStartData, INotRuleStep, ICloneDataStep
    {
        /// <summary>
        /// The extra inputs in DataDescription form; CustomDataDefinitions converts to and from the
        /// editor type on each read and write.
        /// </summary>
        [WritableValue]
        private DataDescription[] customData;
        
        private static Log LOG = new Log("Linked Flow");
        private bool? keepData;

        #region
        [LinkArrayEditor]
        [PropertyClassification(1, "Additional Data For Flow", new []{"Advanced"})]
        public virtual EndStepDataDescription[] CustomDataDefinitions
        {
            // Each read builds new objects with FlowDataName always empty, so a data path typed in
            // the editor is not stored here; it only drives the mapping rewrite in the setter.
            get { return customData == null ? new EndStepDataDescription[0] : customData.Select(d => new EndStepDataDescription { Name = d.Name, CanBeNull = d.CanBeNull, IsArray = d.IsList, Type = d.Type, FlowDataName = string.Empty, Step = this }).ToArray(); }
            set
            {
                // A null value clears the extra inputs and returns before any change event is
                // raised.
                if (value == null)
                {
                    customData = null;
                    return;
                }
                customData = value.Select(d => new DataDescription { Name = d.Name, CanBeNull = d.CanBeNull, IsList = d.IsArray, Type = d.Type }).ToArray();

                this.OnPropertyChanged(nameof(CustomDataDefinitions));

                //One time update of the input mappings from the default to the "select value from this" if the user has set the "data path" on the end step data description.
                if (this.FlowStep != null) 
                {
                    // Works on a copy of the current mappings, or on an empty list when the step
                    // has none.
                    var mapping = new List<IInputMapping>((this.FlowStep.InputMapping ?? new IInputMapping[0]));
                    bool anyChangedHappened = false;
                    foreach(var data in value)
                    {
                        // Entries without a flow data name leave their existing mapping untouched.
                        if (data is null || string.IsNullOrEmpty(data.FlowDataName))
                            continue;

                        IInputMapping newMapping = new SelectValueInputMapping() { InputDataName = data.Name, DataPath = data.FlowDataName };
                        // Drops any earlier mapping for the same input name, and any null entries,
                        // so the input ends with one select mapping. Example: [A: ignore, B:
                        // constant] with A given flow data "order.id" becomes [B: constant, A:
                        // select order.id].
                        mapping.RemoveAll(m => m == null || m.InputDataName == data.Name);
                        mapping.Add(newMapping);
                        anyChangedHappened = true;
                    }
                    // The step's mappings are replaced only when at least one entry carried a data
                    // path.
                    if (anyChangedHappened)
                        this.FlowStep.InputMapping = mapping.ToArray();
                }

                // InputData includes the extra inputs, so it is notified after every non-null set.
                this.OnPropertyChanged(nameof(InputData));
            }
        }

        /// <summary>
        /// Feeds the base class names, giving "[Flow] {0}" for step names and "[Flow Unspecified]"
        /// when no name is stored.
        /// </summary>
        protected override ElementType EditorRegistrationType
        {
            get { return ElementType.Flow; }
        }
        #endregion

        #region
        /// <summary>
        /// Starts the child on the engine of the parent's tracking id with state built from the
        /// start data; unlike the other branch it neither logs nor rethrows on its own.
        /// </summary>
        protected void RunAsyncAndWait(StepStartData data, ChildFlowTrackingData myData)
        {
            FlowEngine
                .GetEngine(data.FlowTrackingID)
                .StartChildFlow(myData, new FlowStateData(data.Data), null, null);
        }

        /// <summary>
        /// Chains through the one-argument constructor with an empty id.
        /// </summary>
        public BaseLinkedFlowStep() : this(string.Empty){}

        /// <summary>
        /// With avoidRefreshingRegistration true the id is stored without calling
        /// RefreshRegistration or raising change events; otherwise the RegistrationId setter does
        /// both.
        /// </summary>
        public BaseLinkedFlowStep(string flowId, bool avoidRefreshingRegistration)
        {
            if (avoidRefreshingRegistration)
            {
                this.SetRegistrationIdWithoutRefresh(flowId);
            }
            else
            {
                this.RegistrationId = flowId;
            }
        }

        /// <summary>
        /// Because the stored id starts as null, even an empty flowId differs from it and triggers
        /// a refresh through the setter.
        /// </summary>
        public BaseLinkedFlowStep(string flowId) : base(flowId, false) {}

        public BaseLinkedFlowStep(ElementRegistration flowData) : base(flowData) {}

        protected void RunLinkedFlow(StepStartData data, bool runAsyncAndWait)
        {
            AbstractFlowTrackingData flowTracking = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            // The child tracking links the parent tracking, this step's tracking id, the resolved
            // flow id (possibly the challenger, a runtime TargetId, or null) and a fresh GUID
            // string.
            ChildFlowTrackingData myData = new ChildFlowTrackingData(flowTracking, data.StepTrackingID, this.GetRegistrationID(data), Guid.NewGuid().ToString());
            // The child is added to the parent's tracking before either start path runs.
            flowTracking.AddChildTrackingData(myData, true);

            if (runAsyncAndWait)
            {
                RunAsyncAndWait(data, myData);
            }
            else
            {
                try {
                    FlowEngine.GetEngine(data.FlowTrackingID)
                        .StartChildFlow(myData, new FlowStateData(data.Data), null, null);
                }
                catch (Exception e)
                {
                    // Logs with the parent's tracking id, then rethrows the original exception to
                    // the caller.
                    LOG.Error(e, $"Error running linked flow step from within flow [{data.FlowTrackingID}]");
                    throw;
                }
            }

        }

        public override DataDescription[] InputData
        {
            get
            {
                // Base inputs already hold the stored registration inputs plus TargetId when
                // runtime selection is on; extra inputs lacking a name or a type are left out.
                List<DataDescription> returnList = new List<DataDescription>(base.InputData ?? new DataDescription[0]);

                if (customData != null && customData.Length != 0)
                {
                    returnList.AddRange((this.customData ?? new DataDescription[0]).Where(d => !string.IsNullOrEmpty(d.Name) && d.Type != null));
                }

                return returnList.ToArray();
            }
        }

        public bool KeepData(Flow f, FlowStep s, StepStartData data)
        {
            // Fire-and-forget linked flows never keep start data.
            if (this is FireAndForgetLinkedFlowStep)
                return false;

            if (this.keepData != null)
                return this.keepData.Value;
            else
            {
                // The resolved id is null when runtime selection is on and the start data has no
                // TargetId; the designed RegistrationId is used instead.
                string flowID = this.GetRegistrationID(data);

                if (flowID == null)
                    flowID = this.RegistrationId;

                // With runtime selection the target can differ per run, so the answer is computed
                // each time and not cached. Data is kept when the flow cannot be cleared as a sub
                // flow or the step has caching enabled.
                if (AllowRuntimeSelection)
                    return FlowEngine.GetFlow(flowID).CanClearIfSubFlow() == false || this.FlowStep.CacheType != CachingType.None;
                else
                {
                    this.keepData = FlowEngine.GetFlow(flowID).CanClearIfSubFlow() == false || this.FlowStep.CacheType != CachingType.None;
                    return this.keepData.Value;
                }
            }
        }

        /// <summary>
        /// True exactly when KeepData is allowed to cache its answer.
        /// </summary>
        public bool CanRemember()
        {
            return this.AllowRuntimeSelection == false;
        }
        #endregion

        /// <summary>
        /// The shape a step that runs another flow gets when it is put on a flow.
        /// </summary>
        public virtual FlowStepShapeSettings DefaultShapeSettings => CreateFlowShape(false);

        /// <summary>
        /// The shape of steps that run another flow: a Flow shape, 86 wide by 110 high, black
        /// border on a white fill, showing the flow image only when hasImage is true.
        /// </summary>
        public static FlowStepShapeSettings CreateFlowShape(bool hasImage)
        {
            return new FlowStepShapeSettings()
            {
                HasImage = hasImage,
                ShapeType = FlowStepShapeType.Flow,
                Image = new ImageInfo() { ImageId = "flow step images|flow.svg", ImageType = ImageInfoType.StoredImage },
                ShapeSettings = new FlowStepCustomShapeSettings
                {
                    BorderColor = new DesignerColor()
                    {
                        Type = ThemeGradientType.SolidColor,
                        ColorName = "black"
                    },
                    BackgroundColor = new DesignerColor()
                    {
                        Type = ThemeGradientType.SolidColor,
                        ColorName = "white"
                    },
                    BorderWidth = 1
                },
                Width = 86,
                Height = 110
            };
        }
    }
}
