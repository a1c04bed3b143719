/*
 * Provides a flow step that writes values into one form control picked through its Form Control
 * select-value mapping. Its inputs are the Form Control entry plus the data descriptions of the
 * control that a select-value mapping path points to, so the designer gets one input per settable
 * control value. A change to a mapping's Root, and mappings being added or removed, raise
 * InputData change notices; the add and remove case goes through the thread job queue. At run time
 * it writes each supplied value whose name matches a data description of the live control.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using TorveNor.Design.Flow.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using System.ComponentModel;
using ComponentData = TorveNor.ComponentData;
namespace TorveNor.ComponentData
{
    [Writable]
    public class SetFormControlValue : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep, IFlowAwareInputMappingChanged
    {
        private const string FORM_CONTROL_DATA = "Form Control";
        public const string STEP_LABEL = "Set Control Value";
        public const string STEP_ID = "set_value";

        public override OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData("Done")
        };

        DataDescription[] GetControlInputData()
        {
            List<DataDescription> data = new List<DataDescription>();
            // With no FlowStep there are no mappings and no extra inputs.
            foreach (IInputMapping item in FlowStep?.GetInputMappingsWithoutProcessing() ?? new IInputMapping[0])
            {
                AddPropertyChangedToMapping(data, item);
            }
            return data.ToArray();
        }

        void AddPropertyChangedToMapping(List<DataDescription> data, IInputMapping mapping)
        {
            if (mapping is SelectValueInputMapping svMapping)
            {
                // Only the Form Control mapping gets the handler, yet the tag walk below runs for
                // every select-value mapping.
                if (svMapping.InputDataName == FORM_CONTROL_DATA)
                {
                    svMapping.PropertyChanged -= OnMappingPropertyChanged;
                    svMapping.PropertyChanged += OnMappingPropertyChanged;
                }
                // If there are multiple pieces, get the piece with the highest index. 
                SelectValuePiece last = svMapping.Root;
                // Leaves last at the final piece, for example B for Root, A, B.
                for (SelectValuePiece curr = last; curr != null; curr = curr.NextPiece)
                {
                    if (curr.NextPiece != null)
                    {
                        last = curr.NextPiece;
                    }
                }
                // If the tag value has the separator we know it is not just a comment or just an indexis or anything else, but a control data. 
                if (last?.OriginalDataDescription?.TagValue is string tag && tag.Contains("----||----"))
                {
                    // A tag F1----||----C7 gives form key F1 and component id C7.
                    string[] parsed = tag.Split(new[] { "----||----" }, StringSplitOptions.RemoveEmptyEntries);
                    string FormKey = parsed.FirstOrDefault();
                    string ComponentId = parsed.LastOrDefault();
                    FormSurface form = FormRuleFlowBehavior.GetFormFromFlow(FormKey);
                    IFormComponent control = form.RootContainer.EnumerateChildren().FirstOrDefault(c => c.ComponentId == ComponentId);
                    // Same lookup as GetFormControlValue's outcome getter, but the last flag here
                    // is false where Run passes true, so the design-time list and the runtime list
                    // may differ.
                    data.AddRange(FormControlData.GetControlDataDescriptions(control, false, false, false, true, false));
                }
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>()
                {
                    new DataDescription(typeof(FormControlData),FORM_CONTROL_DATA),
                };
                // Form Control stays first, so the defaults below start with its mapping.
                data.AddRange(GetControlInputData());
                return data.ToArray();
            }
        }
        private void OnMappingPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Root")
            {
                OnPropertyChanged("InputData");
            }
        }
        public IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> mappings = new List<IInputMapping>();

                // One empty select-value mapping per input name, Form Control included; reading
                // InputData here also attaches the mapping handlers.
                foreach (DataDescription dd in InputData)
                {
                    mappings.Add(new SelectValueInputMapping()
                    {
                        InputDataName = dd.Name
                    });
                }

                return mappings.ToArray();
            }
        }


        public ResultData Run(StepStartData data)
        {
            FormControlData control = data.Data[FORM_CONTROL_DATA] as FormControlData;
            // Descriptions come from the control in the live session, not from the design-time
            // list, and only names present in the step data are written; absent names leave those
            // control values untouched.
            foreach (DataDescription dataDescription in FormControlData.GetControlDataDescriptions(control.GetControlFromSession(), false, false, false, true, true))
            {
                if (data.Data.ContainsKey(dataDescription.Name))
                {
                    object value = data.Data[dataDescription.Name];
                    control.SetValue(dataDescription.Name, value);
                }
            }

            return new ResultData("Done");
        }

        void OnMappingChanged()
        {
            // The notice is raised from a thread job queued for the current time rather than
            // inline inside MappingAdded or MappingRemoved.
            ThreadJobService.AddToQueue(TorveNor.Utilities.DateUtilities.FastNow(), new DefaultThreadJob(() =>
            {
                OnPropertyChanged("InputData");

            }));
        }

        public void MappingAdded(IInputMapping mapping)
        {
            OnMappingChanged();
        }

        public void MappingRemoved(IInputMapping mapping)
        {
            OnMappingChanged();
        }
    }
}
