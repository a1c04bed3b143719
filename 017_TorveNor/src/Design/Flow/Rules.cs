/*
 * Supplies the default answers for every member a rule behavior exposes. These cover names and
 * categories, designer visibility flags, validation and input/output hooks. Several properties
 * compare GetType() with the exact declaring type, so a subclass that does not override them gets
 * different values: the name comes from an attribute lookup, the category is empty, the display
 * order is lower in the list, and design patterns and composite types are switched off. Three
 * subclasses change the missing-value policy, lock input data, or add truth table validation
 * filtering. The file also holds serializable search and sort settings for truth table display,
 * and static helpers that build a rule table header; these must run after the rule's truth table
 * structure exists.
 */
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.TruthTable;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Base behavior for statement rules. Most hooks return their input unchanged, so subclasses
    /// override only what they need.
    /// </summary>
    public class DefaultRuleBehavior : IRuleBehavior 
    {
        /// <summary>
        /// Serves as both Name and Category when the instance is exactly this type, and
        /// DefaultRuleBehaviorMissingOnlyOnFalse reuses it as its Category.
        /// </summary>
        public const string NAME = "Statement Rule";
        #region IDesignerBehavior Members

        public virtual string Name
        {
            get
            {
                // The exact-type check means a subclass that does not override Name never reports
                // "Statement Rule" and instead gets its name from BehaviorHelper's attribute
                // lookup.
                if (GetType() == typeof(DefaultRuleBehavior))
                    return NAME;
                // otherwise find the name based on the attribute
                return BehaviorHelper.GetBehaviorNameFromType(GetType());                    
            }
        }
        /// <summary>
        /// Follows Name, including any override, so subclasses change both by overriding Name
        /// alone.
        /// </summary>
        public virtual string BaseEntityName
        {
            get
            {
                return Name;
            }
        }
        public virtual string Category
        {
            get
            {
                // Subclasses get an empty category unless they override it, as the
                // missing-on-false behavior does.
                if (GetType() == typeof(DefaultRuleBehavior))
                    return NAME;
                return "";
            }
        }

        public virtual bool AllowDesignPattern
        {
            get
            {
                // Only the exact type allows design patterns; a subclass must override this to opt
                // in.
                return GetType() == typeof(DefaultRuleBehavior);
            }
        }
        public virtual int DisplayOrder
        {
            get
            {

                // The exact type sorts first at 0 and subclasses default to 50; the truth table
                // behavior uses 10 for itself and 60 for its subclasses.
                if (GetType() == typeof(DefaultRuleBehavior))
                    return 0;

                return 50;
            }
        }
        /// <summary>
        /// Returning null means no extra message is shown for the rule.
        /// </summary>
        public virtual string GetUserMessage(Rule r)
        {
            return null;
        }

        public virtual string GetDescription()
        {
            // default description of a flow rule
            if (GetType() == typeof(DefaultRuleBehavior))
                return "This is one of the most fundamental rules in Decisions. It allows you to write and edit rules in a plain english way using if and then statements, either, or, as well as and.";

            // otherwise none, it is overriden
            return "";
        }

        #endregion

        /// <summary>
        /// Indicates wether it's a behavior that can be viewed and set by the user in the rule designer.
        /// </summary>
        public virtual bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Indicates whether or not the ordering feature is shown in the designer
        /// </summary>
        public virtual bool ShowOrder
        {
            get
            {
                return false;
            }
        }

        public virtual bool ShowTestingOptions
        {
            get
            {
                return true;
            }
        }

        public virtual RuleDesignerFeature[] VisibleDesignerFeatures
        {
            get
            {
                // Starts from every member of RuleDesignerFeature, so a new enum value appears in
                // the designer without changing this code.
                var result = ((IEnumerable<RuleDesignerFeature>) Enum.GetValues(typeof(RuleDesignerFeature))).Cast<RuleDesignerFeature>().ToArray();

                // When a subclass turns ShowTestingOptions off, only Mocks and Integration are
                // removed and every other feature stays visible.
                if (!ShowTestingOptions)
                {
                    result = result
                        .Where(v => v != RuleDesignerFeature.Mocks && v != RuleDesignerFeature.Integration)
                        .ToArray();
                }

                return result;
            }
        }

        public virtual bool ShowEnabledCapabilities
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Can be used to override the class used in the debug regions in the rule designer
        /// </summary>
        public string OverrideDebugUIClassName
        {
            // Null means the designer keeps its own class. This property is not virtual, so
            // subclasses cannot change it.
            get { return null; }
        }
        /// <summary>
        /// Can be used to override the class used in the run regions in the rule designer
        /// </summary>
        public string OverrideRunUIClassName
        {
            get { return null; }
        }


        /// <summary>
        /// Removes each prefix in PrefixesToRemove in turn, and Replace strips every occurrence
        /// anywhere in the string, not just at the start. With prefix "Flow." the subject
        /// "Flow.Data.Flow.X" becomes "Data.X". A null subject stays null.
        /// </summary>
        public string RewriteSubject(Rule r, string subject)
        {
            if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove))
            {
                foreach (string prefix in r.PrefixesToRemove)
                {
                    if (subject != null)
                        subject = subject.Replace(prefix, "");
                }
            }

            return subject;
        }
        /// <summary>
        /// Strips prefixes from the verb in the same way as RewriteSubject: all occurrences, in
        /// array order, with null left as null.
        /// </summary>
        public string RewriteVerb(Rule r, string verb)
        {
            if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove))
            {
                foreach (string prefix in r.PrefixesToRemove)
                {
                    if (verb != null)
                        verb = verb.Replace(prefix, "");
                }
            }
            return verb;
        }
        /// <summary>
        /// Strips prefixes from the predicate like the other rewrite methods; the step, anchorData
        /// and mappings arguments are not used here.
        /// </summary>
        public string RewritePredicate(Rule r, IRuleStep step, DataDescription anchorData, IInputMapping[] mappings, string predicate)
        {
            if (!ArrayUtilities.IsEmpty(r.PrefixesToRemove))
            {
                foreach (string prefix in r.PrefixesToRemove)
                {
                    if (predicate != null)
                        predicate = predicate.Replace(prefix, "");
                }
            }

            return predicate;
        }

        /// <summary>
        /// A null array becomes empty, and null names sort as the empty string. Names "b", null,
        /// "a" come out as null, "a", "b", and OrderBy keeps equal names in their original order.
        /// </summary>
        public virtual DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            return (inputData ?? new DataDescription[0])
                    .OrderBy(d => d.Name ?? "")
                    .ToArray();
        }

        public virtual void ProcessInputValues(Rule r, FlowStateData data)
        {
            // the default rule behavior doesn't modify input values.
        }

        public virtual DataDescription[] ProcessStepInputDeclaration(RuleStep step, DataDescription[] inputs)
        {
            // we leave it up to any derived behaviors to modify this.  
            // However the base rule behavior and rules without behaviors will just return
            // whatever is passed in.
            return inputs; 
        }
        /// <summary>
        /// Passes issues through unchanged; the truth table behavior overrides this to drop some
        /// issue codes.
        /// </summary>
        public virtual ValidationIssue[] ProcessStepValidation(RuleStep step, ValidationIssue[] issues)
        {
            return issues;
        }

        public virtual DataDescription[] ProcessTreeInputDeclaration(Rule r, string path, DataDescription[] inputs)
        {
            // We leave it to the derived behaviors to change this.  
            // However the base rule behavior and rules without behaviors
            // will just return whatever is passed in.
            return inputs;
        }


        /// <summary>
        /// Indicates whether or not the user is allowed to override the default system behavior of allowing rules
        /// to flow into steps and changing their inputs if they are marked as available.
        /// </summary>
        public virtual bool AllowUserToEditRuleInputData
        {
            get
            {
                return true;
            }
        }

        // allows a rule behavior to force rules to have explicit input
        public virtual bool AllowUserToEditRuleInputs(Rule r)
        {
            // by default we use the behavior one rather than the rule, to allow rules
            // to override flows or other behaviors that already disallow this.
            return AllowUserToEditRuleInputData;
        }

        #region IRuleBehavior Members

        /// <summary>
        /// Empty hooks, so subclasses can react to assignment, storing and loading without calling
        /// base.
        /// </summary>
        public virtual void OnBehaviorAssigned(Rule r)
        {
        }

        public virtual void OnRuleStore(Rule f)
        {
            // do nothing here
        }

        public virtual void OnLoaded(Rule rule)
        {
            // do nothing
        }

        public virtual bool CanChangeBehavior
        {
            get
            {
                return true;
            }
        }

        [Obsolete]
        public virtual bool CanChangeRuleType
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanChangeOutputData { get { return true; } }

        public virtual bool AllowActionsToOutputData
        {
            get
            {
                return true;
            }
        }

        public virtual bool AllowDirectServiceCall
        {
            get { return true; }
        }

        /// <summary>
        /// Same exact-type rule as AllowDesignPattern: subclasses cannot create composite types
        /// unless they override this.
        /// </summary>
        public virtual bool CanCreateCompositeType
        {
            get
            {
                return GetType() == typeof(DefaultRuleBehavior);
            }
        }

        /// <summary>
        /// Both the true and false outcomes are shown by default.
        /// </summary>
        public virtual RuleOutputVisibility OutputVisibility
        {
            get { return RuleOutputVisibility.TrueAndFalse; }
        }

        [Obsolete("Use ShowElse or ShowMissing")]
        public virtual bool CanChangeOutputVisibility
        {
            get { return true; }
        }

        public virtual bool ShowElse { get { return true; } }

        public virtual bool ShowMissing { get { return true; } }

        /// <summary>
        /// The default evaluates missing data in every case; DefaultRuleBehaviorMissingOnlyOnFalse
        /// switches to ChangesRuleOutcome.
        /// </summary>
        public virtual EvaluateMissing EvaluteMissingPolicy { get { return EvaluateMissing.Always; } }

        public virtual bool CanAllowActions
        {
            get { return true; }
        }

        public virtual bool CanLoadSampleSet
        {
            get { return true; }
        }
        public virtual string GetUnitTestFolderId(Rule r)
        {
            return null;
        }

        public virtual FlowStepToolboxInformation[] ProcessSteps(Rule r, DataDescription anchorData, string[] nodes,
            FlowStepToolboxInformation[] steps)
        {
            //default does nothing
            return steps;
        }

        #endregion

        /// <summary>
        /// Reports one Fatal issue when the rule has no output data descriptions, and an empty
        /// array otherwise. The message uses a design-pattern wording or this behavior's Name, so
        /// subclass names appear in it. Source and ReferenceProperty point the issue at the root
        /// step and the MultipleOutputData property.
        /// </summary>
        public virtual ValidationIssue[] RunRuleValidation(Rule rule)
        {

            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (ArrayUtilities.IsEmpty(rule.MultipleOutputDataDescriptions))
            {
                string message = DesignPatternUtils.HasDesignPatternApplied(rule)
                        ? "Design Pattern has no output data defined, at least one output data is required."
                        : Name + " has to have at least one output data.";
                issues.Add(new ValidationIssue(message, "", BreakLevel.Fatal)
                {
                    Source = rule.GetRootStep(),
                    ReferenceProperty= nameof(Rule.MultipleOutputData)
                });
            }
            return issues.ToArray();


        }

        /// <summary>
        /// Pass-through hooks: declared inputs and outputs are returned exactly as defined unless a
        /// subclass overrides them.
        /// </summary>
        public virtual DataDescription[] GetDeclaredInputs(Rule entity, DataDescription[] definedInputs)
        {
            return definedInputs;
        }

        public virtual OutcomeScenarioData[] GetDeclaredOutputs(Rule entity, OutcomeScenarioData[] definedOutputs)
        {
            return definedOutputs;
        }

        public virtual string CreateGalleryImage
        {
            get { return "behavior icons|rule-statement-diamond.svg"; }
        }

        /// <summary>
        /// Color paired with CreateGalleryImage; the truth table behavior overrides the image but
        /// keeps this color.
        /// </summary>
        public virtual string CreateGalleryColor => "#25B825";
    }
    
    /// <summary>
    /// Statement rule variant that only changes how missing data is evaluated. Its fixed Category
    /// groups it with the default statement rule.
    /// </summary>
    public class DefaultRuleBehaviorMissingOnlyOnFalse : DefaultRuleBehavior
    {
        public override string Name
        {
            // Returns a fixed string, so the attribute-based name lookup in the base Name is
            // skipped for this type and its subclasses.
            get { return "Missing Evaluation On False"; }          
        }

        public override string Category
        {
            get { return DefaultRuleBehavior.NAME; }
        }

        public override bool IsUserSettable
        {
            get { return true; }
        }

        public override EvaluateMissing EvaluteMissingPolicy
        {
            get { return EvaluateMissing.ChangesRuleOutcome; }
        }
    }

    /// <summary>
    /// Behavior that forces a rule to to have fixed input data, to not allow input data 
    /// to flow from rules into steps, and not allow the user to change the input variables.
    /// </summary>
    public class DefaultRuleWithFixedInputDataBehavior : DefaultRuleBehavior
    {
        /// <summary>
        /// Feeds AllowUserToEditRuleInputs through the base implementation, so rules using this
        /// behavior cannot edit their input data.
        /// </summary>
        public override bool AllowUserToEditRuleInputData
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Hidden from the user's behavior choices, so it can only be assigned in code.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Truth table behavior that reuses the exact-type pattern of the base class with its own NAME,
    /// description, order and icon.
    /// </summary>
    public class DefaultTruthTableBehaviour : DefaultRuleBehavior, ITruthTableBehavior
    {
        public const string NAME = "Truth Table";
        public override string Name
        {
            get
            {
                if (GetType() == typeof(DefaultTruthTableBehaviour))
                    return NAME;
                // otherwise find the name based on the attribute
                return BehaviorHelper.GetBehaviorNameFromType(this.GetType());
            }
        }

        public override string Category
        {
            get
            {
                if (GetType() == typeof(DefaultTruthTableBehaviour))
                    return NAME;
                return "";
            }
        }

        public override bool AllowDesignPattern
        {
            get
            {
                return GetType() == typeof(DefaultTruthTableBehaviour);
            }
        }
        public override string GetDescription()
        {
            // default description of a rule
            if (GetType() == typeof(DefaultTruthTableBehaviour))
                return "These rules display logic and outputs in a table-like format. It compares possible combinations of varied inputs and can have a multitude of outputs.";

            // otherwise none, it is overriden
            return "";
        }
        public override int DisplayOrder
        {
            get
            {
                // At 10, the plain truth table sorts just after the statement rule (0), and its
                // subclasses sort after the statement rule's subclasses (50).
                if (GetType() == typeof(DefaultTruthTableBehaviour))
                    return 10;

                return 60;
            }
        }

        public override string CreateGalleryImage
        {
            get { return "behavior icons|table.svg";  }
        }

        public override bool CanCreateCompositeType
        {
            get
            {
                return GetType() == typeof(DefaultTruthTableBehaviour);
            }
        }

        /// <summary>
        /// The issues argument must not be null, because it is copied into a list before any check.
        /// A step with no Rule gets back the original array rather than the copy. For a step not on
        /// the first row, issues with codes 1 and 3 reduce to only code 3, while a first-row step
        /// keeps every issue.
        /// </summary>
        public override ValidationIssue[] ProcessStepValidation(RuleStep step, ValidationIssue[] issues)
        {
            List<ValidationIssue> newIssues = new List<ValidationIssue>(issues);

            if (step.Rule == null)
                return issues;

            // Drop missing and duplicate ID issues for truth table steps
            // that are not on the first row.
            if (!TruthTableHelper.IsFirstRowStep(step))
            {
                newIssues = new List<ValidationIssue>(
                    issues.Where(issue => issue.ValidationCode != 1
                                        && issue.ValidationCode != 2));
            }

            return newIssues.ToArray();
        }
    }

    /// <summary>
    /// Serializable display state for a truth table: one search plus an array of sort entries, each
    /// marked as a writable data member.
    /// </summary>
    [DataContract]
    public class DisplayFilter
    {
        [DataMember]
        [WritableValue]
        public TruthTableSearch TruthTableSearch { get; set; }

        [DataMember]
        [WritableValue]
        public TruthTableSort[] TruthTableSort { get; set; }
    }

    /// <summary>
    /// Holds the search text and the column it is applied to.
    /// </summary>
    [DataContract]
    public class TruthTableSearch
    {
        [DataMember]
        [WritableValue]
        public string SearchText { get; set; }

        [DataMember]
        [WritableValue]
        public string ColumnName { get; set; }
    }

    /// <summary>
    /// Each sort entry pairs a column name with an Order value.
    /// </summary>
    [DataContract]
    public class TruthTableSort
    {
        [DataMember]
        [WritableValue]
        public string ColumnName { get; set; }

        [DataMember]
        [WritableValue]
        public Order Order { get; set; }
    }

    /// <summary>
    /// Carries internal static helpers on the interface itself; they are not inherited by
    /// implementers and are called through the interface name.
    /// </summary>
    public interface IRuleTableBehavior : ITruthTableBehavior
    {
        /// <summary>
        /// EnsureTruthTableStructure runs first so the rule's steps are in place before the header
        /// is built and the first step's id is prefixed.
        /// </summary>
        internal static void CreateDefaultConfiguration(Rule rule)
        {
            rule.EnsureTruthTableStructure();
            CreateDefaultHeader(rule);
        }

        /// <summary>
        /// Replaces any existing headers with a single new header built from the rule. It then
        /// prefixes the first Step-type step's id with the header id and a dot, so header "h1" and
        /// step "s1" give "h1.s1". A second call prefixes again, giving "h2.h1.s1".
        /// </summary>
        internal static void CreateDefaultHeader(Rule rule)
        {
            rule.RuleTableHeaders = new TorveNor.Design.Flow.RuleTable.RuleTableHeader[]
            {
                new TorveNor.Design.Flow.RuleTable.RuleTableHeader(rule)
            };

            // If the rule has no step of type Step, only the headers are replaced.
            var ruleStep = rule.Steps.FirstOrDefault(s => s.StepType == RuleStepType.Step);

            if (ruleStep != null)
                ruleStep.Id = rule.RuleTableHeaders[0].Id + "." + ruleStep.Id;
        }

        /// <summary>
        /// Points every header back at the given rule; a null header array is treated as empty, so
        /// nothing happens.
        /// </summary>
        internal static void UpdateHeaders(Rule rule)
        {
            foreach(var header in rule.RuleTableHeaders ?? new TorveNor.Design.Flow.RuleTable.RuleTableHeader[0])
            {
                header.Rule = rule;
            }
        }
    }
}
