/*
 * Supplies the default behavior of a form surface and the base that the other form behaviors
 * override. Most members return fixed values or do nothing, so a subclass overrides only what
 * differs. ProcessInputDeclaration merges declared inputs with flow data and flow constants.
 * RunFormValidation checks rule validity, duplicate rule names and child component issues.
 * IsAllowedForElementType lets subclasses limit toolbox elements by their registration. Several
 * properties compare the runtime type with DefaultFormBehavior, so subclasses get other defaults
 * without overriding them.
 */
#nullable disable
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ComponentData
{
  public class DefaultFormBehavior : IFormBehavior, IDesignerBehavior<FormSurface>, IDesignerBehavior, IAllowDesignPatternBehavior, IDeclaredDataBehavior<FormSurface>
  {
    public const string NAME = "Form";

    /// <summary>
    /// A subclass that doesn't override Name gets one derived from its type by BehaviorHelper; only
    /// this exact type is named "Form".
    /// </summary>
    public virtual string Name => this.GetType() != typeof (DefaultFormBehavior) ? BehaviorHelper.GetBehaviorNameFromType(this.GetType()) : "Form";

    public virtual string BaseEntityName => this.Name;

    /// <summary>
    /// Only this exact type gets the "Normal Form" category and display order 0; any subclass
    /// defaults to an empty category and order 50.
    /// </summary>
    public virtual string Category => !(this.GetType() != typeof (DefaultFormBehavior)) ? "Normal Form" : "";

    public virtual int DisplayOrder => !(this.GetType() != typeof (DefaultFormBehavior)) ? 0 : 50;

    public virtual bool IsUserSettable => true;

    public virtual ElementType BasicElementType => ElementType.Form;

    /// <summary>
    /// Null means no outcome path; UserDefinedFormBehavior overrides it with "Completed".
    /// </summary>
    public virtual string OutcomePath => (string) null;

    public virtual bool ShowDataFlows => true;

    public virtual bool ShowValidationRules => true;

    public virtual bool ShowVisibilityRules => true;

    public virtual bool ShowOutComeRules => true;

    public virtual bool ShowRunRuleAtStartup => true;

    public virtual string GetDescription() => "Create a form for your users to interact with data in workflows.";

    public virtual string GetUserMessage(FormSurface surface) => (string) null;

    public virtual void OnBehaviorAssigned(FormSurface surface)
    {
    }

    public virtual void OnFormSave(FormSurface surface)
    {
    }

    public virtual DataDescription[] ProcessInputDeclaration(
      FormSurface surface,
      DataDescription[] inputData)
    {
      // The system entries are a "Flow Data" entry of FlowConstantData plus the flow constant
      // definitions, with Union dropping duplicates as DataDescription's equality defines them.
      DataDescription[] systemEntries = ((IEnumerable<DataDescription>) new DataDescription[1]
      {
        new DataDescription((DecisionsType) (QuameVex) typeof (FlowConstantData), "Flow Data", false, false, false)
      }).Union<DataDescription>(((IEnumerable<DataDescription>) TorveNor.Design.Flow.SystemConstants.FlowConstant.GetConstantDefinition(true)).Select<DataDescription, DataDescription>((Func<DataDescription, DataDescription>) (item => item))).ToArray();
      DataDescription[] declaredInputs = inputData;
      if (declaredInputs == null)
        declaredInputs = new DataDescription[0];
      // Declared inputs are concatenated rather than unioned, so an input equal to a system entry
      // appears twice. Sorting is by name, with null sorting as "". Example: inputs "Zeta" and
      // "Alpha" come out as "Alpha", "Flow Data", "Zeta", with the constants placed by their own
      // names.
      return ((IEnumerable<DataDescription>) ((IEnumerable<DataDescription>) declaredInputs).Concat<DataDescription>((IEnumerable<DataDescription>) systemEntries).OrderBy<DataDescription, string>((Func<DataDescription, string>) (d => d.Name ?? ""))).ToArray<DataDescription>();
    }

    public virtual DataPair[] ProcessInputValues(
      FormSessionInfo sessionInfo,
      DataPair[] data)
    {
      return data;
    }

    public virtual ValidationIssue[] RunFormValidation(
      FormSurface surface,
      bool includeComponentValidations = true)
    {
      List<ValidationIssue> validationIssueList = new List<ValidationIssue>();
      if (surface.CustomRules != null)
      {
        // HashSet.Add returns false for a name already seen, so two rules named "Check" give one
        // issue, for the second. Validity is checked separately, so one rule can produce two
        // issues.
        HashSet<string> source = new HashSet<string>();
        foreach (FormCustomRule customRule in surface.CustomRules)
        {
          if (!ValidationEngine.IsValid((object) customRule))
            validationIssueList.Add(new ValidationIssue((object) surface, "Rule Not Valid: " + customRule?.ToString(), (string) null, BreakLevel.Fatal, "CustomRules"));
          string ruleName = customRule.RuleName;
          if (!source.Add(ruleName))
            validationIssueList.Add(new ValidationIssue((object) surface, "Duplicate validation rule name '" + ruleName + "'", (string) null, BreakLevel.Fatal, "CustomRules"));
        }
      }
      if (surface.VisibilityRules != null)
      {
        // Visibility rules get only the duplicate-name check, in a set of their own, so a
        // visibility rule may share a name with a custom rule.
        HashSet<string> source = new HashSet<string>();
        foreach (FormVisibilityRule visibilityRule in surface.VisibilityRules)
        {
          string ruleName = visibilityRule.RuleName;
          if (!source.Add(ruleName))
            validationIssueList.Add(new ValidationIssue((object) surface, "Duplicate visibility rule name '" + ruleName + "'", (string) null, BreakLevel.Fatal, "VisibilityRules"));
        }
      }
      // With false, only surface-level rule checks run; otherwise each child implementing
      // IValidationSource adds its issues.
      if (includeComponentValidations)
      {
        foreach (IFormComponent child in surface.RootContainer.EnumerateChildren())
        {
          if (child is IValidationSource validationSource)
            validationIssueList.AddRange((IEnumerable<ValidationIssue>) validationSource.GetValidationIssues());
        }
      }
      return validationIssueList.ToArray();
    }

    public virtual ValidationIssue[] RunComponentValidation(IFormComponent component) => ValidationEngine.RunRulesOnObject((object) component);

    public virtual ValidationIssue[] FilterValidationIssues(ValidationIssue[] issues) => issues;

    public virtual FormBehaviorInputType ShowFormInputData(FormSurface surface) => FormBehaviorInputType.Multiple;

    public virtual bool IsInputTypeRequired(FormSurface surface) => false;

    public virtual bool ToolboxFilterOut(
      FormSurface surface,
      string[] category,
      string name,
      bool isCategory)
    {
      return false;
    }

    public virtual bool IsAllowed(FormToolboxInformation toolboxInfo) => true;

    protected bool IsAllowedForElementType(
      FormToolboxInformation toolboxInfo,
      ElementType elementType)
    {
      // An element with no registration id, or whose registration isn't found, is allowed;
      // otherwise it is allowed only if its registration lists the requested element type.
      if (!string.IsNullOrEmpty(toolboxInfo.RegistrationId))
      {
        ElementRegistration internalElement = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), toolboxInfo.RegistrationId, false);
        if (internalElement != null)
          return ((IEnumerable<ElementType>) internalElement.ElementAttribute).Any<ElementType>((Func<ElementType, bool>) (e => e == elementType));
      }
      return true;
    }

    public virtual void OnFormDataProducerComponentAdded(ISilverFormDataProducer dataProducer)
    {
    }

    public virtual ValidationIssue[] GetComponentValidations(IFormComponent component) => new ValidationIssue[0];

    public virtual bool CanDefineInputData(FormSurface formSurface) => true;

    public virtual OutcomeScenarioData[] GetOutcomeScenarios(FormSurface surface) => new OutcomeScenarioData[0];

    public virtual DataDescription[] GetDeclaredInputs(
      FormSurface surface,
      DataDescription[] definedInputs)
    {
      return definedInputs;
    }

    public virtual OutcomeScenarioData[] GetDeclaredOutputs(
      FormSurface surface,
      OutcomeScenarioData[] definedOutputs)
    {
      return definedOutputs;
    }

    public virtual string CreateGalleryImage => "behavior icons|form.svg";

    /// <summary>
    /// Only this exact type allows design patterns; every subclass returns false.
    /// </summary>
    public bool AllowDesignPattern => this.GetType() == typeof (DefaultFormBehavior);
  }
}
