/*
 * Defines a form designer button made of two swappable parts: a look-and-feel provider that
 * decides how it is shown, and a behavior provider that decides what a click does. Each part is
 * picked from a dropdown string. Changing the string creates a fresh provider, but only once
 * isReadComplete is true. Data, control values, validation, input descriptions and quick edit are
 * passed to whichever provider implements the matching interface. When the behavior is
 * outcome-based, its OutcomePathChanged event is relayed to the base outcome rename handling. The
 * subscription moves with each new behavior and is removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased.Button;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.Button;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using TorveNor.ComponentData;

namespace TorveNor.Design.Form.ComponentData.Composite.ActionControls
{
    public class CompositeActionButton : SilverFormComponentBase, ILookAndFeelBasedControl, IBehaviorBasedControl, IDefaultOutcomeProvider,
        ISilverFormOutcomePathProvider, IDataConsumer, ISilverFormDataConsumer, ISilverFormEventsProvider, IFormComponent, IDisposable,
        IActionableFormComponent, IComponentQuickEdit, IComponentReplacement
    {
        /// <summary>
        /// Stays null until the SelectedBehavior getter creates the default or the setter assigns
        /// one. Members that read this field directly instead of the property skip the behavior
        /// while it is still null.
        /// </summary>
        private BaseBehaviorProvider selectedBehavior;
        private string controlCssClass;
        /// <summary>
        /// These defaults match the first entries of LookAndFeelOptions and BehaviorTypes, so a new
        /// button shows consistent dropdown values and providers.
        /// </summary>
        private string selectedLookAndFeelOption = "Button";
        private BaseLookAndFeelProvider selectedLookAndFeel = new ButtonLookAndFeelProvider();
        private string selectedBehaviorType = "Outcome";

        /// <summary>
        /// Every instance gets a new GUID id and a 120 by 40 requested size, and its name starts as
        /// the default "Button".
        /// </summary>
        public CompositeActionButton()
        {
            defaultComponentName = "Button";
            ComponentName = defaultComponentName;
            ComponentId = Guid.NewGuid().ToString();
            RequestedWidth = 120;
            RequestedHeight = 40;
        }

        public string[] LookAndFeelOptions
        {
            // The editor on SelectedLookAndFeelOption finds this list by its property name. Each
            // entry has its own arm in GetLookAndFeelByOption.
            get { return new[] { "Button", "Link", "Image" }; }
        }

        [WritableValue]
        [PropertyClassification(0, "Display As", new string[] { "Look And Feel" })]
        [SelectStringEditor("LookAndFeelOptions", SelectStringEditorType.DropdownList)]
        public string SelectedLookAndFeelOption
        {
            // Falls back to "Button" if the field is null, so the dropdown always has a value to
            // show.
            get => selectedLookAndFeelOption ?? "Button";
            set
            {
                // Setting the same option again returns early. Without this check, an unchanged
                // option would still raise events and replace the provider with a new one, losing
                // its settings.
                if (selectedLookAndFeelOption == value)
                {
                    return;
                }

                if (value == null)
                {
                    SelectedLookAndFeelOption = "Button"; // default value
                    OnPropertyChanged(nameof(SelectedLookAndFeelOption));
                }
                else
                {
                    selectedLookAndFeelOption = value;
                    OnPropertyChanged(nameof(SelectedLookAndFeelOption));
                    // The provider is rebuilt only after reading has completed. Before that, only
                    // the option string is stored and the current provider stays in place.
                    if (isReadComplete)
                    {
                        SelectedLookAndFeel = GetLookAndFeelByOption(value);
                    }
                }
            }
        }

        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(1, "Selected", new string[] { "Look And Feel" })]
        [ClientOption]
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            get
            {
                // The fallback DefaultLookAndFeelProvider is created on every call and never
                // stored, so changes made to it do not persist.
                return selectedLookAndFeel ?? new DefaultLookAndFeelProvider();
            }
            set
            {
                // There is no equality check, so assigning the same provider still raises a change
                // notification.
                selectedLookAndFeel = value;
                OnPropertyChanged("SelectedLookAndFeel");
            }
        }

        public BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            // Any other string, including null or "Button", gives a ButtonLookAndFeelProvider. For
            // example, "Text" produces a button look.
            return option switch
            {
                "Link" => new LinkLookAndFeelProvider(),
                "Image" => new ImageLookAndFeelProvider(),
                _ => new ButtonLookAndFeelProvider(),
            };
        }

        /// <summary>
        /// The dropdown on SelectedBehaviorType finds this list by name. "Outcome" has no arm of
        /// its own in GetBehaviorByOption; it reaches the default arm.
        /// </summary>
        public string[] BehaviorTypes => new[]
        {
            "Outcome",
            "Open URL",
            "Event",
            "Previous",
            "Post Back",
            "Copy Text",
            "Data Repeater Add",
            "Data Repeater Remove"
        };

        [WritableValue]
        [PropertyClassification(-999, "Behavior Type", new string[] { "Behavior" })]
        [SelectStringEditor("BehaviorTypes", SelectStringEditorType.DropdownList)]
        public string SelectedBehaviorType
        {
            get => selectedBehaviorType ?? "Outcome";
            set
            {
                // Same rule as the look-and-feel option: re-setting the current type keeps the
                // existing provider and its settings.
                if (selectedBehaviorType == value)
                {
                    return;
                }

                // Unlike the look-and-feel setter, a null value is stored as "Outcome" directly,
                // so the current behavior provider is not replaced.
                if (value == null)
                {
                    selectedBehaviorType = "Outcome"; // default value
                    OnPropertyChanged(nameof(SelectedBehaviorType));
                }
                else
                {
                    selectedBehaviorType = value;
                    OnPropertyChanged(nameof(SelectedBehaviorType));
                    // Once reading is complete, the new type replaces the behavior through the
                    // SelectedBehavior setter. That setter also moves the outcome event
                    // subscription and passes on the surface.
                    if (isReadComplete)
                    {
                        SelectedBehavior = GetBehaviorByOption(value);
                    }
                }
            }
        }

        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(1, "Selected", new string[] { "Behavior" })]
        [ClientOption]
        public BaseBehaviorProvider SelectedBehavior
        {
            get
            {
                // Created lazily with the outcome handler attached, so path changes from this
                // default are forwarded like those of a provider assigned through the setter.
                if (selectedBehavior == null)
                {
                    // This default is built with the component's Surface. Providers from
                    // GetBehaviorByOption are built without one, and they get the surface from the
                    // setter instead.
                    selectedBehavior = new OutcomeBehaviorProvider(Surface);
                    if (selectedBehavior is IOutcomeBasedBehaviorProvider defaultOutcomeBehavior)
                    {
                        defaultOutcomeBehavior.OutcomePathChanged += OnOutComePathChanged;
                    }
                }
                return selectedBehavior;
            }
            set
            {
                // Detaches the old provider first, so a replaced behavior no longer sends outcome
                // renames into this component.
                IOutcomeBasedBehaviorProvider oldBehavior = selectedBehavior as IOutcomeBasedBehaviorProvider;
                if (oldBehavior != null)
                {
                    oldBehavior.OutcomePathChanged -= OnOutComePathChanged;
                }


                selectedBehavior = value;
                OnPropertyChanged("SelectedBehavior");
                // PossibleOutcomeNames is derived from the behavior, so it is announced as changed
                // too.
                OnPropertyChanged("PossibleOutcomeNames");

                IOutcomeBasedBehaviorProvider outcomeBasedBehaviorProvider = selectedBehavior as IOutcomeBasedBehaviorProvider;
                if (outcomeBasedBehaviorProvider != null)
                {
                    // Removing before adding keeps this component's handler attached at most once,
                    // even when the same provider instance is assigned again.
                    outcomeBasedBehaviorProvider.OutcomePathChanged -= OnOutComePathChanged;
                    outcomeBasedBehaviorProvider.OutcomePathChanged += OnOutComePathChanged;
                }

                // Providers built by GetBehaviorByOption have no surface, and this step gives them
                // the component's Surface.
                if (selectedBehavior is ISurfaceAware behaviorWithSurface)
                {
                    behaviorWithSurface.Surface = this.Surface;
                }
            }
        }

        /// <summary>
        /// Any unmatched string gives an OutcomeBehaviorProvider, including "Outcome" and null.
        /// "SubDialog" has an arm here but is not in BehaviorTypes.
        /// </summary>
        public BaseBehaviorProvider GetBehaviorByOption(string option)
        {
            return option switch
            {
                "Open URL" => new OpenUrlBehaviorProvider(),
                "SubDialog" => new SubDialogBehaviorProvider(),
                "Event" => new EventBehaviorProvider(),
                "Previous" => new PreviousBehaviorProvider(),
                "Post Back" => new LoopBackBehaviorProvider(),
                "Copy Text" => new CopyTextBehaviorProvider(),
                "Data Repeater Add" => new CompositeDataRepeaterAddBehaviorProvider(),
                "Data Repeater Remove" => new CompositeDataRepeaterRemoveBehaviorProvider(),
                _ => new OutcomeBehaviorProvider(),
            };
        }

        #region interfaces implementation

        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// Data goes to the look-and-feel first, then to the behavior. Reading SelectedBehavior
        /// here may create the default outcome behavior.
        /// </summary>
        public void ConsumeData(IDictionary<string, object> data)
        {
            if (SelectedLookAndFeel is ISilverFormDataConsumer dataConsumer)
            {
                dataConsumer.ConsumeData(data);
            }

            if (SelectedBehavior is ISilverFormDataConsumer behaviorDataConsumer)
            {
                behaviorDataConsumer.ConsumeData(data);
            }
        }

        /// <summary>
        /// Returns at most one name, the outcome-based behavior's OutcomeName. Any other behavior
        /// gives an empty array.
        /// </summary>
        public string[] PossibleOutcomeNames
        {
            get
            {
                if (SelectedBehavior is IOutcomeBasedBehaviorProvider outcomeBasedBehaviorProvider)
                {
                    return new[] { outcomeBasedBehaviorProvider.OutcomeName };
                }

                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Look-and-feel inputs come first, then behavior inputs. The behavior is read through its
        /// field, so no default is created here.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                var result = new List<DataDescription>();

                if (SelectedLookAndFeel is IDataConsumer dataConsumer)
                {
                    result.AddRange(dataConsumer.InputData);
                }

                if (selectedBehavior is IDataConsumer behaviorDataConsumer)
                {
                    result.AddRange(behaviorDataConsumer.InputData);
                }

                return result.ToArray();
            }
        }

        public FormTriggerType[] ProvidedEvents
        {
            // Returns null when there is no behavior yet or the behavior does not provide events.
            get { return (selectedBehavior as IControlEventsProvider)?.ProvidedEvents; }
        }

        /// <summary>
        /// The behavior receives values before the look-and-feel. ControlValues keeps the same
        /// order, so its result lists behavior pairs first.
        /// </summary>
        public override void SetControlValue(FormDataDictionary dataDictionary)
        {
            if (selectedBehavior is IControlValueProvider behaviorWithValue)
            {
                behaviorWithValue.SetControlValue(dataDictionary);
            }
            if (selectedLookAndFeel is IControlValueProvider lookAndFeelWithValue)
            {
                lookAndFeelWithValue.SetControlValue(dataDictionary);
            }
        }

        public override DataPair[] ControlValues
        {
            get
            {
                var result = new List<DataPair>();
                if (selectedBehavior is IControlValueProvider behaviorWithValue)
                {
                    result.AddRange(behaviorWithValue.ControlValues);
                }
                if (selectedLookAndFeel is IControlValueProvider lookAndFeelWithValue)
                {
                    result.AddRange(lookAndFeelWithValue.ControlValues);
                }

                return result.ToArray();
            }
        }

        /// <summary>
        /// Unpacks the event arguments and passes the old and new outcome names to the base
        /// overload.
        /// </summary>
        public void OnOutComePathChanged(object sender, OutcomePathChangedEventArgs args)
        {
            OnOutComePathChanged(args.OldOutcomeName, args.NewOutcomeName);
        }

        /// <summary>
        /// Only detaches the outcome handler; neither provider is disposed here.
        /// </summary>
        public void Dispose()
        {
            IOutcomeBasedBehaviorProvider behaviorProvider = SelectedBehavior as IOutcomeBasedBehaviorProvider;
            if (behaviorProvider != null)
            {
                behaviorProvider.OutcomePathChanged -= OnOutComePathChanged;
            }
        }

        /// <summary>
        /// Issues are collected in order: base component, then behavior, then look-and-feel. The
        /// SelectedBehavior getter guarantees a non-null behavior.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>(base.GetValidationIssues());
            validationIssues.AddRange(SelectedBehavior.GetValidationIssues());
            validationIssues.AddRange(SelectedLookAndFeel.GetValidationIssues());
            return validationIssues.ToArray();
        }

        public bool CanGenerateLabel
        {
            get { return false; }
        }

        /// <summary>
        /// Combines both provider watermarks. For behavior "Name" and look-and-feel "Text" the
        /// result is "Set Name and Text". If neither provider supports quick edit, it is "Set  and
        /// ".
        /// </summary>
        public string EditorWatermark
        {
            get
            {
                string watermarkMessageBehavior = "";
                string watermarkMessageLookandFeel = "";
                if(SelectedBehavior is IComponentQuickEdit quickEditBehavior){
                    watermarkMessageBehavior = quickEditBehavior.EditorWatermark;
                }

                if(SelectedLookAndFeel is IComponentQuickEdit quickEditLookandFeel){
                    watermarkMessageLookandFeel = quickEditLookandFeel.EditorWatermark;
                }
                return $"Set {watermarkMessageBehavior} and {watermarkMessageLookandFeel}";
            }
        }

        /// <summary>
        /// The shared helper applies the value to the component first, then each provider that
        /// supports quick edit receives the same string.
        /// </summary>
        public void SetQuickEditValue(string value)
        {
            CompositeControlHelper.SetQuickEditValue(this, value);

            if(SelectedBehavior is IComponentQuickEdit quickEditBehavior){
                quickEditBehavior.SetQuickEditValue(value);
            }

            if(SelectedLookAndFeel is IComponentQuickEdit quickEditLookAndFeel){
                quickEditLookAndFeel.SetQuickEditValue(value);
            }
        }

        /// <summary>
        /// Returns an empty array, so no properties are named for merging on replacement.
        /// </summary>
        public string[] GetMergeProperties()
        {
            return new string[0];
        }

        /// <summary>
        /// This override only re-declares the designer attributes; it hides Height while the
        /// control is in a vertical stack.
        /// </summary>
        [PropertyHiddenByValue("IsVerticalStack", true)]
        [ClientOption]
        [PropertyClassification(20, "Height", new string[] { "Size and Tabs" })]
        [WritableValue]
        public override double RequestedHeight { get => base.RequestedHeight; set => base.RequestedHeight = value; }

        [ClientOption]
        [PropertyClassification(10, "Width", new string[] { "Size and Tabs" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedWidth { get => IsVerticalStack ? 1 : base.RequestedWidth; set => base.RequestedWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(10, "Maximum Width", new[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedMaxWidth { get => IsVerticalStack ? double.PositiveInfinity : base.RequestedMaxWidth; set => base.RequestedMaxWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMinSize", true, false)]
        [PropertyClassification(10, "Minimum Width", new[] { "Size and Tabs", "Minimum" })]
        [WritableValue]
        [PropertyHiddenByValue("IsVerticalStack", true)]
        public override double RequestedMinWidth { get => IsVerticalStack ? 0 : base.RequestedMinWidth; set => base.RequestedMinWidth = value; }

        [ClientOption]
        [PropertyHiddenByValue("SetMaxSize", true, false)]
        [PropertyClassification(20, "Maximum Height", new string[] { "Size and Tabs", "Maximum" })]
        [WritableValue]
        public override double RequestedMaxHeight { get => base.RequestedMaxHeight; set { base.RequestedMaxHeight = value; SetControlRequestedHeight(value); } }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(0, "Control Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string ControlCssClass
        {
            // A plain stored string; changes are announced so the designer refreshes. The dropdown
            // is filled from CssClassList.
            get => controlCssClass;
            set
            {
                controlCssClass = value;
                OnPropertyChanged(nameof(ControlCssClass));
            }
        }
        #endregion
    }
}
