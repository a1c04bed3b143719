/*
 * Provides a flow step that reads the current value or values of one form control, chosen through
 * a select-value mapping on its Form Control input. At design time the outcome getter walks the
 * step's select-value mappings, finds the control that the chosen data path points to, and adds
 * that control's data descriptions as outputs of the Done outcome. It also subscribes to mapping
 * changes so that a new Root on the path raises an outcome change. At run time it returns either a
 * single Value pair or one pair per control data item.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Mapping.SelectValue;
using NorbeTix.UI.Forms;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using Utilities = TorveNor.Utilities;

namespace TorveNor.ComponentData
{
    [Writable]
    public class GetFormControlValue : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        private const string FORM_CONTROL_DATA = "Form Control";
        public const string STEP_LABEL = "Get Control Value";
        public const string STEP_ID = "get_value";
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get {
                return GetOutcomeScenrionsFromSelectValueMapping();
            }
        }
        /// <summary>
        /// Rebuilt on every read of OutcomeScenarios; with no FlowStep or no mappings it returns
        /// Done with no output data.
        /// </summary>
        OutcomeScenarioData[] GetOutcomeScenrionsFromSelectValueMapping()
        {
            OutcomeScenarioData outcome = new OutcomeScenarioData("Done");
            foreach (IInputMapping item in FlowStep?.InputMapping ?? new IInputMapping[0])
            {
                if (item is SelectValueInputMapping svMapping)
                {
                    // Removing before adding keeps exactly one handler per mapping, however often
                    // this getter runs.
                    svMapping.PropertyChanged -= OnMappingPropertyChanged;
                    svMapping.PropertyChanged += OnMappingPropertyChanged;
                    // If there are multiple pieces, get the piece with the highest index. 
                    SelectValuePiece last = svMapping.Root;
                    // For a chain Root, A, B this ends with last set to B; a lone Root stays as
                    // last, and a null Root leaves last null.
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
                        // For a tag such as F1----||----C7 the parts are F1 and C7, giving the
                        // form key and the component id; empty parts are dropped, so with a single
                        // part both names take the same value.
                        string[] parsed = tag.Split(new[] { "----||----" }, StringSplitOptions.RemoveEmptyEntries);
                        string FormKey = parsed.FirstOrDefault();
                        string ComponentId = parsed.LastOrDefault();
                        FormSurface form = FormRuleFlowBehavior.GetFormFromFlow(FormKey);
                        // Takes the first descendant with the matching id; if none matches,
                        // control is null.
                        IFormComponent control = form.RootContainer.EnumerateChildren().FirstOrDefault(c => c.ComponentId == ComponentId);
                        foreach (DataDescription dd in FormControlData.GetControlDataDescriptions(control, false, false, false, true, true))
                        {
                            outcome.AddOutputData(dd);
                        }
                    }
                }
            }
            return new OutcomeScenarioData[]
            {
                outcome
            };

        }


        public DataDescription[] InputData
        {
            get {
                return new DataDescription[] {
                    new DataDescription(typeof(FormControlData), FORM_CONTROL_DATA)
                };
            }
        }
        public IInputMapping[] DefaultInputs
        {
            get
            {
                IInputMapping[] mappings = new SelectValueInputMapping[]
                 {
                     new SelectValueInputMapping()
                     {
                         InputDataName = FORM_CONTROL_DATA,
                     }
                 };
                return mappings;
            }
        }
        private void OnMappingPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Root")
            {
                // Signals that OutcomeScenarios may have changed after the mapping's Root was
                // replaced.
                OnPropertyChanged("OutcomeScenarios");
            }
        }
        public ResultData Run(StepStartData data)
        {
            FormControlData controlData = data.Data[FORM_CONTROL_DATA] as FormControlData;
            SilverFormComponentBase control = controlData.GetControlFromSession();
            bool isSingleOutcome = FormControlData.IsSingleOutput(control);
            List<DataPair> outputPairs = new List<DataPair>();
            // Some controls return a single value, some return multiple (table). For multiple use a dictionary from BaseFormRuleHandler
            if (isSingleOutcome)
            {
                object value = controlData.GetValue("Value");
                outputPairs.Add(new DataPair("Value", value));
            }
            else
            {
                // Each dictionary entry's Name and OutputValue become one pair; a null entry gives
                // a pair with a null name and value.
                Dictionary<string, DataPair> dictionary = BaseFormRuleHandler.GetControlDatas(control, true, false);
                outputPairs.AddRange(dictionary.Select(s =>
                {
                    return new DataPair(s.Value?.Name, s.Value?.OutputValue);
                }));
                // Controls implementing IFormRuleDataNameConverter rename each pair in place
                // before the result is built.
                if (control is IFormRuleDataNameConverter converter)
                {
                    foreach(DataPair pair in outputPairs)
                    {
                        pair.Name = converter.ToFormRuleDataName(pair.Name);
                    }
                }
            }
            return new ResultData("Done", outputPairs.ToArray());
        }
    }
}
