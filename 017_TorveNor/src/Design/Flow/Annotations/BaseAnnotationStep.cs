/*
 * Base for annotation steps on a flow diagram. It exposes the step's position, size, z order,
 * colours, border, font and image as editable properties that read from and write into the
 * underlying FlowStep and its shape settings, and it keeps a list of named outcome paths. Each
 * shape property setter first calls EnsureShapeSettings, so the settings and their override flags
 * exist before a value is written. AddedToFlow subscribes to the FlowStep so that its size and
 * position changes are re-raised as this object's own events, and RemovedFromFlow detaches that
 * handler. Bracketed outcome paths are kept only while a connection uses them, and a delayed check
 * prunes the unused ones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Contexts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Utilities;
using TorveNor.Utilities.Data.ObjectComparison;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    [CategoryInDialog("Advanced", Collapsed = true, InDialog = false)]
    [Writable]
    public abstract class BaseAnnotationStep : IContextProviderStep, IStepWithDynamicOutboundPaths, IDynamicOutcomeStep, IAnnotationStep, INotifyPropertyChanged, IFlowAwareStep, IAddedToFlow, IStepWithAdditionalData, IValidationSource
    {
        /// <summary>
        /// Flow picked as the action source; the editor shows it according to ActionSource.
        /// </summary>
        [WritableValue]
        private string flowId = null;
        
        /// <summary>
        /// Defaults to NoActions, which makes GetAdditionalData report HasActions as false.
        /// </summary>
        [WritableValue]
        private ActionSource actionSource = ActionSource.NoActions;
        /// <summary>
        /// OutcomeScenarios treats null the same as an empty list.
        /// </summary>
        [WritableValue]
        private string[] outcomePaths = null;
        
        /// <summary>
        /// Name given to FlowStep when the step is added to a flow; null keeps the step's existing
        /// name.
        /// </summary>
        internal string flowStepName = null;


        /// <summary>
        /// Rebuilds the path list in two passes. The first keeps each existing path unless it is
        /// bracketed and has no outbound connection; every path is kept while Flow is null. The
        /// second appends each bracketed outcome name used by an outbound connection that is not
        /// listed yet. Example: the paths {"Yes", "[A]", "[B]"} with connections from "[A]" and
        /// "[C]" become {"Yes", "[A]", "[C]"}.
        /// </summary>
        private void DoOutcomePathCheck()
        {
            List<string> newPaths = new List<string>();
            if (outcomePaths != null)
            {
                foreach (var op in outcomePaths)
                {
                    if (Flow == null || !op.StartsWith("[") || !op.EndsWith("]") || !ArrayUtilities.IsEmpty(Flow.GetOutboundConnectionsFromStep(FlowStep, op)))
                    {
                        newPaths.Add(op);
                    }
                }
            }

            // Unbracketed connection names are never added here; they only enter through
            // OutcomePaths.
            foreach (StepConnection stepConnection in Flow.GetOutboundConnectionsFromStep(FlowStep))
            {
                if (stepConnection.FromOutcomeName != null && !newPaths.Contains(stepConnection.FromOutcomeName))
                {
                    if (stepConnection.FromOutcomeName.StartsWith("[") && stepConnection.FromOutcomeName.EndsWith("]"))
                    {
                        newPaths.Add(stepConnection.FromOutcomeName);
                    }
                }
            }

            // Events are raised only when the list actually changed, so a repeated check with no
            // difference stays silent.
            if (!ArrayUtilities.AreArraysEqual(outcomePaths, newPaths.ToArray(), true))
            {
                outcomePaths = newPaths.ToArray();
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("OutcomePaths");
            }
        }

        /// <summary>
        /// Returns false only when there is no FlowStep, and every shape setter then does nothing.
        /// Otherwise it creates any missing settings, or switches the font, background, border
        /// colour and border width overrides on, and assigns the result back through the
        /// FlowStep.ShapeSettings property.
        /// </summary>
        private bool EnsureShapeSettings()
        {
            if (FlowStep == null)
            {
                return false;
            }

            if (FlowStep.ShapeSettings == null)
            {
                FlowStep.ShapeSettings = new FlowStepShapeSettings(FlowStep) { OverrideFont = true };
            }
            else if (!FlowStep.ShapeSettings.OverrideFont)
            {
                var shapeSetting = FlowStep.ShapeSettings;
                shapeSetting.OverrideFont = true;
                FlowStep.ShapeSettings = shapeSetting;
            }

            if (FlowStep.ShapeSettings.ShapeSettings == null)
            {
                FlowStep.ShapeSettings.ShapeSettings = new FlowStepCustomShapeSettings()
                {
                    OverrideBackgroundColor = true,
                    OverrideBorderColor = true,
                    OverrideBorderWidth = true
                };
            }
            else
            {
                if (!FlowStep.ShapeSettings.ShapeSettings.OverrideBackgroundColor || !FlowStep.ShapeSettings.ShapeSettings.OverrideBorderColor || !FlowStep.ShapeSettings.ShapeSettings.OverrideBorderWidth)
                {
                    var shapeSetting = FlowStep.ShapeSettings.ShapeSettings;
                    shapeSetting.OverrideBackgroundColor = true;
                    shapeSetting.OverrideBorderColor = true;
                    shapeSetting.OverrideBorderWidth = true;
                    FlowStep.ShapeSettings.ShapeSettings = shapeSetting;
                }
            }

            return true;
        }


        /// <summary>
        /// Combines three providers: this object's own members through reflection, the mapping data
        /// the step produces, and the mapping data it consumes. The consumer is handed the same
        /// producer instance that was added to the blend.
        /// </summary>
        public virtual IContextProvider GetContextProvider(FlowStep fs)
        {
            BlenderContextProvider provider = new BlenderContextProvider();
            provider.AddProvider(new ReflectionContextProvider(this));

            MappingProducerContextProvider dataProducerProvider = new MappingProducerContextProvider(this.FlowStep, true);
            provider.AddProvider(dataProducerProvider);

            provider.AddProvider(new MappingConsumerContextProvider(FlowStep, true, null, dataProducerProvider));

            return provider;
        }

        [PropertyHidden]
        public bool ShowXandY => string.IsNullOrEmpty(FlowStep.StepGroupId);

        [BooleanPropertyHidden("ShowXandY", false)]
        [PropertyClassification("Advanced")]
        public virtual int X
        {
            get => FlowStep.X;
            // Raising X before the throw lets listeners reread the unchanged FlowStep.X after the
            // edit is rejected.
            set
            {
                if (!string.IsNullOrEmpty(FlowStep.StepGroupId))
                {
                    OnPropertyChanged("X");
                    throw new BusinessRuleException("Cannot move steps by setting value when they are in a group");
                }

                FlowStep.X = value;
                OnPropertyChanged("X");
            }
        }

        [BooleanPropertyHidden("ShowXandY", false)]
        [PropertyClassification("Advanced")]
        public virtual int Y
        {
            get => FlowStep.Y;
            set
            {
                if (!string.IsNullOrEmpty(FlowStep.StepGroupId))
                {
                    OnPropertyChanged("Y");
                    throw new BusinessRuleException("Cannot move steps by setting value when they are in a group");
                }

                FlowStep.Y = value;
                OnPropertyChanged("Y");
            }
        }

        [PropertyClassification("Advanced")]
        public virtual int Width
        {
            // Width and Height pass through the FlowStep proxies and raise nothing here. Once the
            // step is in a flow, OnFlowStepOnPropertyChanged forwards the FlowStep's own width and
            // height notifications.
            get => FlowStep.WidthProxy;
            set => FlowStep.WidthProxy = value;
        }

        [PropertyClassification("Advanced")]
        public virtual int Height
        {
            get => FlowStep.HeightProxy;
            set => FlowStep.HeightProxy = value;
        }

        [PropertyHiddenByValue("ActionSource", ActionSource.MetricDefinition, false)]
        [PropertyClassification(2, "Metric Definition", new string[] { "Action Source" })]
        public virtual MetricDefinition MetricActionSource
        {
            get => FlowStep.MetricMetricDefinition;
            set
            {
                FlowStep.MetricMetricDefinition = value;
                OnPropertyChanged("MetricActionSource");
            }
        }

        [ElementRegistrationPickerEditor(
            new[] { ElementType.Flow },
            typeof(FolderAwareFlowBehavior),
            PickerActions.All)]
        [PropertyHiddenByValue("ActionSource", ActionSource.Flow, false)]
        [PropertyClassification(4, "Flow", new string[] { "Action Source" })]
        public virtual string FlowId
        {
            // Plain field access with no change notification, unlike ActionSource.
            get => flowId;
            set => flowId = value;
        }

        [PropertyHiddenByValue("ActionSource", ActionSource.Flow, false)]
        [PropertyClassification(3, "Flow Action Name", new string[] { "Action Source" })]
        public virtual string FlowActionName
        {
            get => flowActionName;
            set => flowActionName = value;
        }

        /// <summary>
        /// Action name used by default with the Flow action source.
        /// </summary>
        [WritableValue]
        private string flowActionName = "Run Flow";

        [PropertyClassification(0, "Action Source", new string[] { "Action Source" })]
        public virtual ActionSource ActionSource
        {
            get => actionSource;
            set
            {
                // The visibility of MetricActionSource, FlowId and FlowActionName depends on this
                // value through their PropertyHiddenByValue attributes.
                actionSource = value;
                OnPropertyChanged("ActionSource");
            }
        }

        [PropertyClassification(100, "Z Order", new string[] { "Configuration Defaults" })]
        public virtual int ZOrder
        {
            get => FlowStep.ZOrder;
            set => FlowStep.ZOrder = value;
        }

        [PropertyClassification(10, "Background Color", new string[] { "Configuration Defaults" })]
        public DesignerColor BackgroundColor
        {
            // The null-conditional read returns null when the step or either settings level is
            // missing, and it creates nothing.
            get => FlowStep?.ShapeSettings?.ShapeSettings?.BackgroundColor;
            set
            {
                if (!EnsureShapeSettings())
                {
                    return;
                }
                // The ?? branch creates settings only if they are still missing after
                // EnsureShapeSettings. The edited settings are assigned back to FlowStep before
                // the notification.
                var shapeSetting = FlowStep.ShapeSettings;
                (shapeSetting.ShapeSettings ?? (shapeSetting.ShapeSettings = new FlowStepCustomShapeSettings()))
                    .OverrideBackgroundColor = true;
                shapeSetting.ShapeSettings.BackgroundColor = value;
                FlowStep.ShapeSettings = shapeSetting;
                OnPropertyChanged("BackgroundColor");
            }
        }

        [PropertyClassification(11, "Border Color", new string[] { "Configuration Defaults" })]
        [PropertyHiddenByValue("BorderWidth", 0, true)]
        public DesignerColor BorderColor
        {
            get => FlowStep?.ShapeSettings?.ShapeSettings?.BorderColor;
            set
            {
                if (!EnsureShapeSettings())
                {
                    return;
                }
                var shapeSetting = FlowStep.ShapeSettings;
                (shapeSetting.ShapeSettings ?? (shapeSetting.ShapeSettings = new FlowStepCustomShapeSettings()))
                    .OverrideBorderColor = true;
                shapeSetting.ShapeSettings.BorderColor = value;
                FlowStep.ShapeSettings = shapeSetting;
                OnPropertyChanged("BorderColor");
            }
        }

        [PropertyClassification(12, "Border Width", new string[] { "Configuration Defaults" })]
        public int? BorderWidth
        {
            get => FlowStep?.ShapeSettings?.ShapeSettings?.BorderWidth;
            set
            {
                if (!EnsureShapeSettings())
                {
                    return;
                }

                // A null width is ignored, but only after EnsureShapeSettings has already switched
                // the override flags on.
                if (!value.HasValue)
                {
                    return;
                }
                var shapeSetting = FlowStep.ShapeSettings;
                (shapeSetting.ShapeSettings ?? (shapeSetting.ShapeSettings = new FlowStepCustomShapeSettings()))
                    .OverrideBorderWidth = true;
                shapeSetting.ShapeSettings.BorderWidth = value.Value;
                FlowStep.ShapeSettings = shapeSetting;
                OnPropertyChanged("BorderWidth");
            }
        }

        [PropertyClassification(200, "Font Attributes", new string[] { "Configuration Defaults" })]
        public FlowLabelAttributes FontAttributes
        {
            get => FlowStep?.ShapeSettings?.FontAttributes;
            set
            {
                if (!EnsureShapeSettings())
                {
                    return;
                }
                var shapeSetting = FlowStep.ShapeSettings;
                // The font override follows the value, so null turns the override off again after
                // EnsureShapeSettings switched it on.
                shapeSetting.OverrideFont = value != null;
                shapeSetting.FontAttributes = value;
                FlowStep.ShapeSettings = shapeSetting;
                OnPropertyChanged("FontAttributes");
            }
        }

        [PropertyHidden]
        public bool SupportsImage
        {
            get
            {
                // Even a read goes through EnsureShapeSettings, so it can create shape settings on
                // the step.
                if (!EnsureShapeSettings())
                {
                    return false;
                }
                var shapeType = this.FlowStep.ShapeSettings.ShapeType;
                // An image is supported when the enum member named by the current shape type
                // carries SupportsImageAttribute. A shape type with no matching member gives null
                // from FirstOrDefault.
                return ArrayUtilities.IsNotEmpty(typeof(FlowStepShapeType).GetMember(shapeType.ToString())
                    .FirstOrDefault()?
                    .GetCustomAttributes(typeof(SupportsImageAttribute), true));
            }
        }

        [BooleanPropertyHidden("SupportsImage", false)]
        [PropertyClassification(13, "Image", new string[] { "Configuration Defaults" })]
        [PropertyHiddenByValue("BorderWidth", 0, true)]
        public ImageInfo Image
        {
            get => FlowStep?.ShapeSettings?.Image;
            set
            {
                if (!EnsureShapeSettings())
                {
                    return;
                }
                var shapeSetting = FlowStep.ShapeSettings;
                // HasImage follows the value, so assigning null removes the image.
                shapeSetting.HasImage = value != null;
                shapeSetting.Image = value;
                FlowStep.ShapeSettings = shapeSetting;
                OnPropertyChanged("Image");
            }
        }

        /// <summary>
        /// Runs the outcome path check at once, unlike the delayed check queued from validation.
        /// </summary>
        public void OutcomeConnectionsChanged()
        {
            this.DoOutcomePathCheck();
        }

        public virtual OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Each path becomes one scenario, in list order; null gives an empty array.
                return (outcomePaths ?? new string[] { }).Select(op => new OutcomeScenarioData(op)).ToArray();
            }
        }

        public virtual ServiceLayer.Services.ContextData.DataPair[] GetAdditionalData()
        {
            // HasActions is true for any action source other than NoActions; subclasses append
            // their own pairs to this array.
            return new ServiceLayer.Services.ContextData.DataPair[]
                {
                    new ServiceLayer.Services.ContextData.DataPair("HasActions", actionSource != ActionSource.NoActions)
                };
        }

        [PropertyClassification(1000, "Outcome Paths", new string[] { "Configuration Defaults" })]
        public virtual string[] OutcomePaths
        {
            get => outcomePaths;
            set
            {
                // The value is stored as given, without the bracket pruning of DoOutcomePathCheck,
                // and both dependent names are raised.
                outcomePaths = value;
                OnPropertyChanged("OutcomeScenarios");
                OnPropertyChanged("OutcomePaths");
            }
        }

        [PropertyHidden]
        public virtual bool IsDiagramTile
        {
            get
            {
                // Both types are looked up by full name on every read; if either one is absent,
                // the step is not treated as a diagram tile.
                Type diagramTile = TypeUtilities.FindTypeByFullName("TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior", true);
                Type diagramTileWFL = TypeUtilities.FindTypeByFullName("TorveNor.Design.Flow.DiagramTile.FlowExecutionDiagramTileFlowBehavior", true);
                if (diagramTile==null || diagramTileWFL==null)
                {
                    return false;
                }
                // The types are compared exactly, so a subclass of either behaviour does not
                // count, and a null behaviour gives false.
                return this.Flow.GetFlowBehavior()?.GetType() == diagramTile || this.Flow.GetFlowBehavior()?.GetType() == diagramTileWFL;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed; the setters here pass
        /// explicit names.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if ( PropertyChanged != null )
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns false and raises nothing when Object.Equals finds the values equal. Otherwise it
        /// assigns the value, then raises propertyName (skipped if blank) followed by each
        /// additional name. Example: ChangeProperty(ref w, 5, "Width", "Size") with w at 3 raises
        /// Width, then Size.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T newValue, string propertyName = null, params string[] additionalProperties)
        {
            if (Object.Equals(property, newValue))
                return false;

            property = newValue;
            if (PropertyChanged != null)
            {
                foreach (var property_name in (string.IsNullOrWhiteSpace(propertyName) ? new String[0] : (new[] { propertyName })).Concat(additionalProperties ?? new string[0]))
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
            }
            return true;
        }

        /// <summary>
        /// Flow and FlowStep are left out of object comparison and hidden from the editor. X, Y,
        /// Width, Height, ZOrder and the metric source read FlowStep directly, so it has to be
        /// assigned before they are used.
        /// </summary>
        [SkipInComparison]
        [PropertyHidden]
        public Flow Flow { get; set; }

        [SkipInComparison]
        [PropertyHidden]
        public FlowStep FlowStep { get; set; }

        /// <summary>
        /// Applies a pending flowStepName, then subscribes to the FlowStep's changes.
        /// RemovedFromFlow detaches the same handler.
        /// </summary>
        public virtual void AddedToFlow()
        {
            if (flowStepName != null)
            {
                this.FlowStep.Name = flowStepName;
            }
            this.FlowStep.PropertyChanged += OnFlowStepOnPropertyChanged;
        }

        protected virtual void OnFlowStepOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Events sent by this object and events named Step are ignored. Of the rest, only
            // names containing Height or Width, or exactly X or Y, are re-raised with the same
            // arguments. Because Contains is used, a name such as MinHeight also passes.
            if (sender != this && args.PropertyName != "Step")
            {
                if (args.PropertyName.Contains("Height") || args.PropertyName.Contains("Width") || args.PropertyName == "X" || args.PropertyName == "Y")
                {
                    this.PropertyChanged?.Invoke(this, args);
                }
            }
        }

        public void RemovedFromFlow()
        {
            // Without a FlowStep nothing was subscribed, so there is nothing to detach.
            if (this.FlowStep != null)
            {
                this.FlowStep.PropertyChanged -= OnFlowStepOnPropertyChanged;
            }
        }

        /// <summary>
        /// Reports no issues of its own. When a bracketed path has lost its connection, it queues
        /// one delayed check and stops scanning, so a single call schedules at most one job.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            if ( outcomePaths != null )
            {
                foreach ( var op in outcomePaths )
                {
                    if ( Flow != null && op.StartsWith("[") && op.EndsWith("]") && ArrayUtilities.IsEmpty(Flow.GetOutboundConnectionsFromStep(this.FlowStep, op)) )
                    {
                        CheckOutcomePaths();
                        break;
                    }
                }
            }
            return new ValidationIssue[] { };
        }

        private void CheckOutcomePaths()
        {
			// The check runs on the thread job queue about five seconds from now rather than
			// during validation, and each validation that finds a stale path queues another job.
			ThreadJobService.AddToQueue(
				DateTime.Now.AddSeconds(5),
				new DefaultThreadJob(
					new SimpleDelegate(
						DoOutcomePathCheck
					)
				)
			);
        }
    }
}
