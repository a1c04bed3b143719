/*
 * Flow step listed in the designer under Designer Entities, Rules, Intercept that reruns the
 * intercept rules of a chosen flow set base. The designer stores the chosen folder id in RuleSetId
 * through a folder picker. At run time the step requires that id and passes it to
 * RuleSetUtility.RerunInterceptRules. It then always ends on its single "Done" outcome.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using Serilog;
using System;

namespace Decisions.FlowSets {
  [Writable]
  [AutoRegisterStep("Rerun Intercept Rules", "Designer Entities", "Rules", "Intercept")]
  public class ReRunInterceptRules : BaseFlowAwareStep, ISyncStep {
    private ORM<Folder> ormFolder = new ORM<Folder>();

    /// <summary>
    /// Backing field marked for persistence, so the chosen id is saved with the step.
    /// </summary>
    [WritableValue]
    private String _ruleSetId;

    [RequiredProperty("Flow/Rule Set is required")]
    [PropertyClassification(0, "Rule Set Configuration", "Rule Set")]
    [FolderPickerEditor("Decisions.FlowSets.FlowSetTemplateFolderData", null, "Pick Flow Set Base", PickerFolderVisibility.Visible)]
    [EmptyStringRule("Flow Set Base Must Be Set")]
    public String RuleSetId           { get => _ruleSetId;            set { _ruleSetId = value;           OnPropertyChanged("RuleSetId"); } }

    public override OutcomeScenarioData[] OutcomeScenarios {
      get {
        return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") };
      }
    }

    public ResultData Run(StepStartData data) {
      // Null and empty ids both fail at run time, which backs up the designer-side required and
      // empty-string rules.
      if (string.IsNullOrEmpty(RuleSetId))
        throw new Exception("Rule Set Id must be set");


      RuleSetUtility.RerunInterceptRules(RuleSetId);

      return new ResultData("Done");
    }
  }
}
