/*
 * Configures a user-defined control: a reusable set of controls with the outcome path "Completed"
 * and no outcome or startup rules. It drops validation issues about the output settings and
 * narrows the toolbox to a few action entries.
 */
#nullable disable
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Welnotec.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ComponentData
{
  public class UserDefinedFormBehavior : DefaultFormBehavior
  {
    public const string NAME = "User Defined Control";

    public override string Name => "User Defined Control";

    public override string Category => "User Control";

    public override string OutcomePath => "Completed";

    public override ElementType BasicElementType => ElementType.UserControl;

    public override ValidationIssue[] FilterValidationIssues(ValidationIssue[] issues)
    {
      List<ValidationIssue> source = new List<ValidationIssue>();
      source.AddRange((IEnumerable<ValidationIssue>) base.FilterValidationIssues(issues));
      string[] filterReferenceProperties = new string[2]
      {
        "RequiredOnOutputs",
        "OptionalOnOutputs"
      };
      // Removes issues whose ReferenceProperty is RequiredOnOutputs or OptionalOnOutputs; all
      // others pass through.
      return source.Where<ValidationIssue>((Func<ValidationIssue, bool>) (item => !((IEnumerable<string>) filterReferenceProperties).Contains<string>(item.ReferenceProperty))).ToArray<ValidationIssue>();
    }

    public override bool ToolboxFilterOut(
      FormSurface surface,
      string[] category,
      string name,
      bool isCategory)
    {
      // Because & binds tighter than &&, this keeps shown a category entry named URL, Events or
      // Sub Dialog under a path with an entry containing "Actions".
      if (category != null && ((IEnumerable<string>) category).FirstOrDefault<string>((Func<string, bool>) (c => c.Contains("Actions"))) != null & isCategory && (name == "URL" || name == "Events" || name == "Sub Dialog"))
        return false;
      // Hides any other entry under an "Actions" path unless the path contains URL, Events or Sub
      // Dialog. Example: item "Navigate" under ["Actions"] is hidden, while any item under
      // ["Actions","URL"] falls through to the base. Contains matches substrings, so "Form
      // Actions" counts as well.
      if (category != null && ((IEnumerable<string>) category).FirstOrDefault<string>((Func<string, bool>) (c => c.Contains("Actions"))) != null && Array.IndexOf<string>(category, "URL") < 0 && Array.IndexOf<string>(category, "Events") < 0 && Array.IndexOf<string>(category, "Sub Dialog") < 0)
        return true;
      return base.ToolboxFilterOut(surface, category, name, isCategory);
    }

    public override bool ShowDataFlows => true;

    public override bool ShowOutComeRules => false;

    public override bool ShowRunRuleAtStartup => false;

    public override bool ShowValidationRules => true;

    public override bool ShowVisibilityRules => true;

    public override string CreateGalleryImage => "behavior icons|form-user.svg";

    public override string GetDescription() => "Create a set of controls that are reusable across multiple forms.";
  }
}
