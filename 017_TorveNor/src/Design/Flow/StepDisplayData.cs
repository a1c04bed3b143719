/*
 * Carries a flow step's display state between the server and the Flow UI as a data contract. The
 * internal constructor copies position, size, shape, output paths and flags from a FlowStep.
 * Several of those flags depend on which interfaces or types the wrapped step implements.
 * UpdateStep writes the edited layout and text back onto a FlowStep. The ShapeSettings getter
 * hands out a cached copy when the step image holds raw data.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using Drawing = System.Drawing;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Interface;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Utilities;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This is the serializable data passed between the server and Flow UI.
    /// </summary>
    [DataContract]
    public class StepDisplayData 
    {

        /// <summary>
        /// The FlowStep constructor chains here, so "Action" remains the shape if copying fails
        /// before ShapeType is set.
        /// </summary>
        public StepDisplayData()
        {
            this.ShapeType = "Action";
        }

        internal StepDisplayData(FlowStep step)
            : this()
        {
            // Any failure below is logged with the step name and swallowed. The remaining
            // properties keep their defaults, so the display of the whole flow does not fail.
            try
            {
                attachedFlowStep = step;
                this.IsAsync = !step.IsSync();

                this.StepID = step.Id;
                // parentFlowId gets a placeholder text when the step has no flow.
                this.parentFlowId = step.Flow?.Id ?? "[no parent flow]";
        
                this.StepName = step.Name;
                this.StepDescription = step.Description;

                try
                {
                    // Exit point names that are null or empty, "Loop Back to Form" and
                    // "GO_TO_PRIOR_STEP" are left out. An error here is logged and gives an empty
                    // list without ending the outer copy.
                    this.OutputPaths = step.OutcomeScenarios.Select(os => os.ExitPointName).Where(
                            s => !string.IsNullOrEmpty(s)
                            && s != "Loop Back to Form"
                            && s != "GO_TO_PRIOR_STEP")
                            .ToArray();
                }
                catch(Exception e2)
                {
                    this.OutputPaths = new string[0];
                    LogConstants.FLOW_ENGINE.Warn(e2, "Error assembling output paths for flow display data.");
                }
                this.LoosePathsVisibble = step.OnlyShowLinksOnHover ? false : true;
                this.X = step.X;
                this.Y = step.Y;
                // Width and height come from WidthProxy and HeightProxy, the same members
                // UpdateStep writes back.
                this.Width = step.WidthProxy;
                this.Height = step.HeightProxy;
                this.Angle = step.Angle;
                this.ShapeType = step.ShapeType.ToString();
                this.CustomColor = step.OverrideColor;
                this.StepType = step.FlowStepType;
                // An empty default editor class is set first, so this field is non-null even when
                // the wrapped step has no default editor. The HTML editor class stays null in that
                // case.
                this.DefaultEditorClass = string.Empty;
                if (step.WrappedStep != null && step.WrappedStep is IStepWithDefaultEditor)
                {
                    this.DefaultEditorClass = ((IStepWithDefaultEditor)step.WrappedStep).DefaultEditorClass;
                }
                if (step.WrappedStep != null && step.WrappedStep is IStepWithDefaultHtmlEditor)
                {
                    this.DefaultHtmlEditorClass = ((IStepWithDefaultHtmlEditor)step.WrappedStep).DefaultHtmlEditorClass;
                }
                this.shapeSettings = step.ShapeSettings;

                this.IsAnnotation = step.WrappedStep is IAnnotationStep;
                // Start, swim lane, catch exception and catch outcome steps cannot receive
                // incoming links.
                this.DisableIncomingLinks = step.WrappedStep is TorveNor.Design.Flow.StepImplementations.StartStep
                                          || step.WrappedStep is TorveNor.Design.Flow.CoreSteps.SwimLaneStep
                                          || step.WrappedStep is TorveNor.Design.Flow.CoreSteps.CatchExceptionStep
                                          || step.WrappedStep is TorveNor.Design.Flow.CoreSteps.CatchOutcomeStep;

                if (step.WrappedStep is IStepWithAdditionalData)
                {
                    this.AdditionalData = ((IStepWithAdditionalData)step.WrappedStep).GetAdditionalData();
                }

                this.ZOrder = step.ZOrder;

                this.HasDynamicPaths = step.WrappedStep is IStepWithDynamicOutboundPaths;

                // These defaults are overwritten below only for configuration steps. A
                // configuration step without a configuration flow keeps a null flow id but still
                // sets the grid flag and the default width.
                this.ConfigurationFlowId = null;
                this.HidePropertyGrid = false;
                this.DeleteConfirmation = (step.WrappedStep as IStepWithDeleteWarning)?.GetDeleteWarning();

                this.GroupId = step.StepGroupId;
                this.SwimlaneId = step.SwimlaneId;

                this.HasSimulatedBehavior = step.SimulatedOutputBehavior.IsNotEmpty();

                if (step.WrappedStep is IConfigurationStep)
                {
                    IConfigurationStep configStep = (IConfigurationStep)step.WrappedStep;
                    if (configStep.HasConfigurationFlow())
                    {
                        this.ConfigurationFlowId = configStep.GetConfigurationFlowId();
                    }
                    this.HidePropertyGrid = !configStep.ShowPropertyGrid();
                    this.DefaultConfigurationFlowWidth = configStep.GetDefaultConfigurationFlowWidth();
                }
            }
            catch (Exception e)
            {
                new Log("Flow Designer").Warn("Could not create flow step display data for " + step.Name + ": " + e.ToString());
            }

        }

        [DataMember]
        public string StepID { get; set; }

        [DataMember]
        public string StepName { get; set; }

        [DataMember]
        public string StepType { get; set; }

        [DataMember]
        public string StepDescription { get; set; }

        [DataMember]
        public int X { get; set; }

        [DataMember]
        public int Y { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public double Angle { get; set; }

        [DataMember]
        public string[] OutputPaths { get; set; }

        [DataMember]
        public bool LoosePathsVisibble { get; set; }

        [DataMember]
        public bool IsAsync { get; set; }

        [DataMember]
        public string ShapeType { get; set; }

        [DataMember]
        public DesignerColor CustomColor { get; set; }

        [DataMember]
        public string DefaultEditorClass { get; set; }

        [DataMember]
        public string DefaultHtmlEditorClass { get; set; }

        [DataMember]
        public DataPair[] AdditionalData { get; set; }

        [DataMember]
        public bool DisableIncomingLinks { get; set; }

        [DataMember]
        public bool IsAnnotation { get; set; }

        [DataMember]
        public int ZOrder { get; set; }
        
        [DataMember]
        public bool HasDynamicPaths { get; set; }

        [DataMember]
        public bool HidePropertyGrid { get; set; }

        [DataMember]
        public int? DefaultConfigurationFlowWidth { get; set; }

        [DataMember]
        public string ConfigurationFlowId { get; set; }

        [DataMember]
        public string DeleteConfirmation { get; set; }

        [DataMember]
        public string GroupId { get; set; }

        [DataMember]
        public string SwimlaneId { get; set; }

        [DataMember]
        public bool HasSimulatedBehavior { get; set; }

        /// <summary>
        /// When a step is attached and its image holds raw data, the getter returns a deep copy
        /// made with ObjectGraphSerializer.Clone, cached on first use, whose Image is rebuilt with
        /// only the type and the raw bytes. Otherwise it returns the stored settings unchanged.
        /// Because of the cache, later reads return that first copy.
        /// </summary>
        [DataMember]
        public FlowStepShapeSettings ShapeSettings
        {
            get
            {
                if (attachedFlowStep == null
                   || shapeSettings?.Image == null
                   || shapeSettings.Image.ImageType != ImageInfoType.RawData)
                {
                    return this.shapeSettings;
                }
                else
                {
                    if (clonedShapeSettings != null)
                    {
                        return clonedShapeSettings;
                    }

                    var shapeSettingsCopy =
                        clonedShapeSettings =
                            ObjectGraphSerializer.Clone(shapeSettings);

                    var rawData = shapeSettingsCopy.Image?.RawData;

                    // If the copy's raw data is null or empty, its cloned Image is kept as it is.
                    if (rawData != null && rawData.Length > 0)
                    {
                        shapeSettingsCopy.Image = new ImageInfo
                        {
                           ImageType = ImageInfoType.RawData, 
                           RawData = rawData,
                        };
                    }
                    
                    return shapeSettingsCopy;
                }
            }
            // The setter does not store the value it receives; what the property returns always
            // comes from the fields below.
            set
            {
            }
        }

        private FlowStepShapeSettings shapeSettings = null;

        /// <summary>
        /// Holds the copy built by the ShapeSettings getter, so the settings are cloned at most
        /// once per instance.
        /// </summary>
        private FlowStepShapeSettings clonedShapeSettings;

        private string parentFlowId = null;

        /// <summary>
        /// Set only by the FlowStep constructor; while it is null, the getter returns shapeSettings
        /// directly.
        /// </summary>
        private FlowStep attachedFlowStep = null;
        

        /// <summary>
        /// Copies the edited layout, name, description, z-order and swimlane id onto step. Group
        /// id, shape, color and the flags are not copied.
        /// </summary>
        internal void UpdateStep(FlowStep step)
        {
            if(!string.IsNullOrEmpty(step.StepGroupId)) {
                // The offset is taken before any step moves. Example: a displayed X of 150 against
                // a step X of 100 gives 50, so every step in the flow with the same group id moves
                // 50 to the right and the group keeps its shape.
                int movedByX = this.X - step.X;
                int movedByY = this.Y - step.Y;

                var grouppedSteps = step.Flow.Steps.Where(s => s.StepGroupId == step.StepGroupId);
                foreach(var groupStep in grouppedSteps) {
                    groupStep.X += movedByX;
                    groupStep.Y += movedByY;
                }
            }
            else {
                // Ungrouped steps take the displayed position directly.
                step.X = this.X;
                step.Y = this.Y;
            }
            step.WidthProxy = this.Width;
            step.HeightProxy = this.Height;
            step.Angle = this.Angle;
            step.Name = this.StepName;
            step.Description = this.StepDescription;
            step.ZOrder = this.ZOrder;
            step.SwimlaneId = this.SwimlaneId;

        }
    }
}
