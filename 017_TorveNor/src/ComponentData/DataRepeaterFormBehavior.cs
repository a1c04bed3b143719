/*
 * Configures a form as a repeater control whose rows are driven by one input type, stored as a
 * type name in the surface's SingleInputTypeId. Form validation requires that id, and
 * GetOutcomeScenarios resolves it into the data the repeater outputs. GetComponentValidations
 * rejects component data names that don't come from form data, flow outputs or flow-managed data.
 * RunComponentValidation joins the inherited rule-engine checks with those name checks. Each data
 * producer added to the surface is made required on the inherited "Completed" outcome path.
 */
#nullable disable
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ComponentData
{
  public class DataRepeaterFormBehavior : UserDefinedFormBehavior
  {
    public new const string NAME = "Repeater Control";

    public override string Name => "Repeater Control";

    public override string Category => "Data Repeater";

    public override ElementType BasicElementType => ElementType.UserControlRepeater;

    /// <summary>
    /// Input data is not declared freely here; instead the single input type is required, as
    /// IsInputTypeRequired and RunFormValidation enforce.
    /// </summary>
    public override bool CanDefineInputData(FormSurface formSurface) => false;

    public override FormBehaviorInputType ShowFormInputData(FormSurface surface) => FormBehaviorInputType.Multiple;

    /// <summary>
    /// OutcomePath is inherited from UserDefinedFormBehavior as "Completed", so each added producer
    /// becomes required on that one outcome, replacing any earlier RequiredOnOutputs value.
    /// </summary>
    public override void OnFormDataProducerComponentAdded(ISilverFormDataProducer dataProducer) => dataProducer.RequiredOnOutputs = new string[1]
    {
      this.OutcomePath
    };

    public override bool IsInputTypeRequired(FormSurface surface) => true;

    public override ValidationIssue[] RunFormValidation(
      FormSurface surface,
      bool includeComponentValidations = true)
    {
      // A null result from the inherited checks counts as no issues; the missing-type issue is
      // appended after them.
      List<ValidationIssue> source = new List<ValidationIssue>(base.RunFormValidation(surface, includeComponentValidations) ?? new ValidationIssue[0]);
      if (string.IsNullOrEmpty(surface.SingleInputTypeId))
        source.Add(new ValidationIssue((object) surface, "Input Type is required", "", BreakLevel.Fatal, "SingleInputTypeId"));
      return source.ToArray();
    }

    public override ValidationIssue[] RunComponentValidation(IFormComponent component)
    {
      // The rule-engine issues come first and the repeater name checks are appended; either null
      // result counts as empty.
      List<ValidationIssue> list = ((IEnumerable<ValidationIssue>) (base.RunComponentValidation(component) ?? new ValidationIssue[0])).ToList<ValidationIssue>();
      list.AddRange((IEnumerable<ValidationIssue>) (this.GetComponentValidations(component) ?? new ValidationIssue[0]));
      return list.ToArray();
    }

    public override ValidationIssue[] GetComponentValidations(IFormComponent component)
    {
      List<ValidationIssue> source = new List<ValidationIssue>(base.GetComponentValidations(component) ?? new ValidationIssue[0]);
      // Holds the names already reported in this call, so a name that fails more than one check
      // below gets only one issue.
      List<string> reportedNames = new List<string>();
      if (component is ISilverFormDataName silverFormDataName)
      {
        string dataName = silverFormDataName.DataName;
        string dataNameProperty = "DataName";
        // Null, empty and "Form Data"-prefixed names are taken as valid and skipped.
        if (!string.IsNullOrEmpty(dataName) && !dataName.StartsWith("Form Data"))
        {
          if (!reportedNames.Contains(dataName))
          {
            // A component listing its own DataName among the outputs of any of its outcome
            // scenarios produces that data itself, which the repeater rejects. Example: DataName
            // "Total" with an outcome output "Total" gives one Fatal issue on DataName.
            if (component is IDataProducer dataProducer && ((IEnumerable<string>) dataProducer.OutcomeScenarios.SelectMany<OutcomeScenarioData, string>((Func<OutcomeScenarioData, IEnumerable<string>>) (s => ((IEnumerable<DataDescription>) s.OutputData).Select<DataDescription, string>((Func<DataDescription, string>) (o => o.Name))))).Contains<string>(dataName))
            {
              source.Add(new ValidationIssue((object) component, dataName + " is not valid, you must set data on input type for repeater", "", BreakLevel.Fatal, dataNameProperty));
              reportedNames.Add(dataName);
            }
          }
          // A consumer reading its own DataName must find that name among the surface's data flow
          // outputs or flow-managed data, where a null array of either counts as empty. This check
          // is skipped when the name was already reported or the surface is not a FormSurface.
          if (!reportedNames.Contains(dataName) && component is IDataConsumer dataConsumer && dataConsumer.InputData != null && ((IEnumerable<string>) ((IEnumerable<DataDescription>) dataConsumer.InputData).Select<DataDescription, string>((Func<DataDescription, string>) (i => i.Name))).Contains<string>(dataName) && component.Surface is FormSurface surface)
          {
            FormDataFlow[] dataFlows = surface.DataFlows;
            FormDataFlow[] source1;
            if (dataFlows != null)
            {
              source1 = dataFlows;
            }
            else
            {
              source1 = new FormDataFlow[0];
            }
            IEnumerable<string> flowOutputNames = ((IEnumerable<FormDataFlow>) source1).SelectMany<FormDataFlow, string>((Func<FormDataFlow, IEnumerable<string>>) (s => ((IEnumerable<FormDataFlowOutput>) s.FlowOutputs).Select<FormDataFlowOutput, string>((Func<FormDataFlowOutput, string>) (d => d.FormDataName))));
            DataDescription[] flowManagedData = surface.FlowManagedData;
            DataDescription[] second2;

            if(flowManagedData != null)
            {
                second2 = flowManagedData;
            }
            else
            {
                second2 = new DataDescription[0];
            }

            if (!((IEnumerable<string>) flowOutputNames.Concat<string>(((IEnumerable<DataDescription>) second2).Select<DataDescription, string>((Func<DataDescription, string>) (s => s.Name)))).Contains<string>(dataName))
            {
              source.Add(new ValidationIssue((object) component, dataName + " is not valid, you must set data on input type for repeater", "", BreakLevel.Fatal, dataNameProperty));
              reportedNames.Add(dataName);
            }
          }
        }
        // The selected-item name of a list is checked the same way once it has been set.
        if (component is ListBase<object> listBase)
        {
          string selectedDataName = listBase.SelectedItemDataName;
          string selectedItemDataNameProperty = "SelectedItemDataName";
          // This check runs only for lists that also have a DataName. Here only null is skipped,
          // so an empty selected name is reported too.
          if (selectedDataName != null && !reportedNames.Contains(selectedDataName) && !selectedDataName.StartsWith("Form Data"))
          {
            source.Add(new ValidationIssue((object) component, selectedDataName + " is not valid, you must set data on input type for repeater", "", BreakLevel.Fatal, selectedItemDataNameProperty));
            reportedNames.Add(selectedDataName);
          }
        }
      }
      return source.ToArray();
    }

    public override OutcomeScenarioData[] GetOutcomeScenarios(FormSurface surface)
    {
      List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData>((IEnumerable<OutcomeScenarioData>) base.GetOutcomeScenarios(surface));
      // When no type can be found for the input type id, no repeater outputs are added and only
      // the inherited scenarios remain.
      Type fullName = TypeUtilities.FindTypeByFullName(surface.SingleInputTypeId, false);
      if (fullName != (Type) null)
      {
        QuameVex type = new QuameVex(fullName);
        // Three separate "Completed" scenarios are added, each with one output: the whole list and
        // the current item, both of the input type, and the current item's index as an int.
        outcomes.Add(new OutcomeScenarioData("Completed", new DataDescription[1]
        {
          new DataDescription((DecisionsType) type, "ALL ITEMS LIST", true, true, false)
        }));
        outcomes.Add(new OutcomeScenarioData("Completed", new DataDescription[1]
        {
          new DataDescription((DecisionsType) type, "CURRENT ITEM", false, true, false)
        }));
        outcomes.Add(new OutcomeScenarioData("Completed", new DataDescription[1]
        {
          new DataDescription((DecisionsType) new QuameVex(typeof (int)), "CURRENT ITEM INDEX", false, true, false)
        }));
      }
      return outcomes.ToArray();
    }

    public override string CreateGalleryImage => "behavior icons|repeater-control.svg";

    public override string GetDescription() => "Component that allows you to repeat rows of data within a form.";
  }
}
