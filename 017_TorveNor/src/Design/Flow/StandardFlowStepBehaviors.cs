/*
 * Defines the standard flow behaviors as DefaultFlowBehavior subclasses whose overrides set a
 * name, category, gallery icon, description and flags such as rollback, recent-results listing and
 * output constraints. Some also shape the flow. The folder- and page-aware behaviors extend the
 * declared inputs, and sequential rules hide form and task entries from the toolbox. The sub
 * dialog data flow forces exactly the ChangeData and Cancel end steps during validation and stores
 * each ended flow's result in a static cache keyed by tracking id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Execution;
using System.Threading.Tasks;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow
{
    #region Sync Behaviors

    public class SycnFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
    {
        /// <summary>
        /// Comparing the exact type means subclasses report false here unless they override it
        /// again.
        /// </summary>
        public override bool IncludeInRecentResults { get { return this.GetType() == typeof(SycnFlowBehavior); } }
        public override string Name { get { return "Sync Flow"; } }
        public override string FavoritesAndRecentKey { get { return "SyncFlow"; } }
        public override bool RollbackEnabled { get { return false; } }
        public override string CreateGalleryImage { get { return "behavior icons|sync.svg"; } }
        public override string GetDescription()
        {
            return null;
        }

    }
    #endregion

    /// <summary>
    /// Sync behavior for rules chained in a fixed order. Rollback is off, and toolbox entries tied
    /// to forms or tasks are hidden.
    /// </summary>
    public class SequentialRuleFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
    {
        public const string NAME = "Sequential Rule";
        public override string BaseEntityName
        {
            get
            {
                return "Rule Extension";
            }
        }
        public override string GetUserMessage(Flow f)
        {
            return "Sequential Rules should take in values and produce either a single or multiple outputs.";           
        }
        public override string Name
        {
            get
            {
                return NAME;
            }
        }
        public override bool IsUserSettable
        {
            get { return true; }
           
        }

        public override string GetDescription()
        {
            return "A sequential rule allows you to connect other rules together with limited processing steps in between to specify a very specific set of conditions that have to be run in a very specific order or way. A sequential rule is a limited version of the flow designer that is intended to allow you to connect rules together that must be run in an exacting way."; 
        }

        /// <summary>
        /// Returning true hides the entry. The Name check always passes because Name returns a
        /// constant, so the result depends only on the case-sensitive substring tests. For example,
        /// category ["Forms","Input"] is hidden and "Add Task To Queue" is hidden, but "form field"
        /// is not. Anything else is left to the base rules.
        /// </summary>
        public override bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory)
        {
            if (category != null && category.FirstOrDefault(c => c.Contains("Form")) != null)
            {
                return true;
            }
            if (this.Name != null && name.Contains("Form"))
            {
                return true;
            }
            if (this.Name != null && name.Contains("Add Task"))
            {
                return true;
            }


            return base.ToolboxFilterOut(f, category, name, isCategory);
        }

        public override bool RollbackEnabled { get { return false; } }
        public override string CreateGalleryImage { get { return "behavior icons|rule-data-return.svg"; } }
    }
    /// <summary>
    /// Inherits the toolbox filtering and adds a fixed True/False outcome pair through
    /// ConstrainFlowOutputs and DefaultOutputs.
    /// </summary>
    public class TrueFalseSequentialRule : SequentialRuleFlowBehavior
    {
        public const string NAME = "Sequential Rule [True/False]";
        public override string Name
        {
            get
            {
                return NAME;
            }
        }
        public override string GetUserMessage(Flow f)
        {
            return "Sequential Rules should take in values and result in either a true or false result";
        }
        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Builds a new two-element array on every read, so callers can change the result without
        /// affecting later reads.
        /// </summary>
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new OutcomeScenarioData[2] { new OutcomeScenarioData("True"), new OutcomeScenarioData("False") };
            }
        }
        public override string CreateGalleryImage { get { return "behavior icons|rule-sequential-true-false.svg"; } }

        public override string GetDescription()
        { return "A sequential rule allows you to connect other rules together with limited processing steps in between " +
                    "to specify a very specific set of conditions that have to be run in a very specific order or way. " +
                    "A sequential rule is a limited version of the flow designer that is intended to allow you to connect rules together " +
                    "that must be run in an exacting way that will result in a True or False output.";
        }
    }    

    #region Form Behaviors 

    public class DefaultFormBehavior : DefaultFlowBehavior, ISyncFlowBehavior
    {
        public override string Name
        {
            get
            {
                // Subclasses get a name derived from their type by BehaviorHelper, while the base
                // type itself returns "Default Form Flow".
                return this.GetType() != typeof(DefaultFormBehavior) ? BehaviorHelper.GetBehaviorNameFromType(this.GetType()) : "Default Form Flow";
            }
        }
        public override string Category
        {
            get
            {
                return "For Forms";
            }
        }
        public override bool IncludeInRecentResults
        {
            get
            {
                return true;
            }
        }
        public override bool ShowFlowInputData(Flow f)
        {
            return true;
        }

        public override string CreateGalleryImage { get { return "behavior icons|form.svg"; } }

        public override string GetDescription()
        {
            return "This allows you to create a legacy data flow that can run in the background of a form.";
        }
    }


    #endregion

    /// <summary>
    /// Adds FolderId and PageName string inputs for flows run from reports or pages. Its own
    /// declared inputs are hidden from view by ShowFlowInputData.
    /// </summary>
    public class FolderAwareFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "User Action Flow [Folder Aware]";
            }
        }

        public override string BaseEntityName
        {
            get
            {
                return "User Action Flow";
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return true;
            }
        }
        public override string Category
        {
            get
            {
                return "For Reports/Pages";
            }
        }
        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }
        /// <summary>
        /// Null input is treated as empty. Both entries are always appended with no check for
        /// existing names, so for declared inputs [A] the result is [A, FolderId, PageName].
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {  
           

            var descriptions = new List<DataDescription>(inputData ?? new DataDescription[0]);

            descriptions.AddRange(new DataDescription[]
            {
                new DataDescription(typeof(string), "FolderId"),
                new DataDescription(typeof(string), "PageName")
            
            });
            return descriptions.ToArray();

        }

        public override string CreateGalleryImage { get { return "behavior icons|report-user-folder.svg"; } }
        public override string GetDescription()
        {
            return "This flow is aware of the data of the entity it’s connected to.";
        }
    }

    public class PageContextAwareFlowBehaviour : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Page Context Aware Flow";
            }
        }

        public override string Category
        {
            get
            {
                return "For Reports/Pages";
            }
        }

        /// <summary>
        /// Needs non-null inputData, because new List&lt;T&gt;(null) throws. PageContextId is added
        /// only when no input already has that name with a type named String. For example, an
        /// existing int PageContextId still gets a second, string entry.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            var descriptions = new List<DataDescription>(inputData);
            if (!descriptions.Any(s => s.Name == "PageContextId" && s.Type.Name == typeof(string).Name))
            {
                descriptions.Add(new DataDescription(typeof(string), "PageContextId"));
            }
            return descriptions.ToArray();

        }
        public override string CreateGalleryImage { get { return "behavior icons|report-page.svg"; } }
        public override string GetDescription()
        {
            return Name + " is used to pass in page context id when flow/report is on a page. We can use the \"Get Page Variable\" step and get value from url.";
        }
    }

    /// <summary>
    /// Sync-only steps with no rollback and no flow storage. The recursion limit is set to
    /// int.MaxValue, so this behavior imposes no practical depth limit.
    /// </summary>
    public class BatchProcessingFlowBehavior : DefaultFlowBehavior
    {
      public override string Name { get { return "Batch Processing Flow"; } }
      public override bool IncludeInRecentResults { get { return true; } }
        public override bool IsUserSettable { get { return true; } }
        public override bool OnlySyncSteps { get { return true; } }
        public override bool RollbackEnabled { get { return false; } }
        public override int MaxRecursionLevel { get { return int.MaxValue; } }
        public override bool AllowFlowStorage { get { return false; } }
        public override string CreateGalleryImage { get { return "behavior icons|batch-processing.svg"; } }
        public override string GetDescription()
        {
            return null;
        }
    }
    public class SubDialogDataFlowBehaviour : DefaultFlowBehavior
    {
        /** Stores results of completed flows */
        public static TimeBoundCache<string, AbstractResultState> SubDialogDataCache = new TimeBoundCache<string, AbstractResultState>(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));

        /// <summary>
        /// These names serve as both the FlowStep Name and the EndStep OutcomeName.
        /// RunFlowValidation and GetDefaultOutputs rely on them matching.
        /// </summary>
        private const string ChangeDataOutcomeName = "ChangeData";
        private const string CancelOutcomeName = "Cancel";

        public override string Category
        {
            get
            {
                return "For Forms";
            }
        }

        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validation changes the flow before base validation runs. A missing ChangeData end step
        /// is added at (300,300) and a missing Cancel at (300,400), matched by step Name. Any end
        /// step whose OutcomeName is neither of the two is then removed.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(TorveNor.Design.Flow.Flow flow)
        {

            if (!flow.GetStepsOfType(typeof(Design.Flow.StepImplementations.EndStep)).Any(s => s.Name == ChangeDataOutcomeName))
            {
                Design.Flow.StepImplementations.EndStep subDataEndStep = new Design.Flow.StepImplementations.EndStep(ChangeDataOutcomeName);

                flow.AddStep(new FlowStep(subDataEndStep) { Name = ChangeDataOutcomeName, X = 300, Y = 300 });
                // Set explicitly so the removal filter below recognises this step as the
                // ChangeData outcome.
                subDataEndStep.OutcomeName = ChangeDataOutcomeName;
            }

            if (!flow.GetStepsOfType(typeof(Design.Flow.StepImplementations.EndStep)).Any(step => step.Name == CancelOutcomeName))
            {
                Design.Flow.StepImplementations.EndStep cancelEndStep = new Design.Flow.StepImplementations.EndStep(CancelOutcomeName);
                flow.AddStep(new FlowStep(cancelEndStep) { Name = CancelOutcomeName, X = 300, Y = 400 });
            }

            // Materialized with ToArray so steps are not removed from the flow while it is being
            // enumerated.
            TorveNor.Design.Flow.FlowStep[] endStepsToRemove = flow.GetStepsOfType(typeof(Design.Flow.StepImplementations.EndStep)).Where(step =>
            {
                Design.Flow.StepImplementations.EndStep endStep = step.WrappedStep as Design.Flow.StepImplementations.EndStep;
                return endStep != null && endStep.OutcomeName != CancelOutcomeName && endStep.OutcomeName != ChangeDataOutcomeName;
            }).ToArray();

            foreach (var endStep in endStepsToRemove)
            {
                flow.RemoveStep(endStep);
            }

            return base.RunFlowValidation(flow);
        }
        public override string Name
        {
            get
            {
                return "Sub Dialog Data Flow";
            }
        }

        public override bool IsUserSettable
        {
            get { return true; }
        }

        /// <summary>
        /// Runs the base handling first, then stores the result under the flow's tracking id.
        /// </summary>
        public override void OnFlowEnded(TorveNor.Design.Flow.Flow f, PrimaryFlowTrackingData data, AbstractResultState result)
        {
            base.OnFlowEnded(f, data, result);

            SubDialogDataCache.TryAdd(data.FlowTrackingID, result);
        }

        public override string CreateGalleryImage { get { return "behavior icons|sub-dialog.svg"; } }
        public override string GetDescription()
        {
            return "Sub Dialog Data flows allow for a smaller more targeted view of another form to be opened from a button on the parent form. This can be used to extend user interaction while preventing clutter. It has two end steps defined in the flow, one that will update the values passed out on the parent form and another that will cancel any data changes.";
        }

        /// <summary>
        /// When a ChangeData end step exists, its InputData becomes the data of the ChangeData
        /// outcome. Cancel never carries data. Without that step, both outcomes are returned empty.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(TorveNor.Design.Flow.Flow f) 
        {
            FlowStep returnStep = f.GetStepsOfType(typeof (EndStep)).FirstOrDefault(s => s.Name == "ChangeData");
            if (returnStep == null) 
            {
                return new OutcomeScenarioData[] 
                              {
                                  new OutcomeScenarioData("ChangeData"), 
                                  new OutcomeScenarioData("Cancel")
                              };
            }
            else 
            {
                return new OutcomeScenarioData[] 
                              {
                                  new OutcomeScenarioData("ChangeData", (returnStep.WrappedStep as EndStep).InputData), 
                                  new OutcomeScenarioData("Cancel")
                              };
            }
        }

        /// <summary>
        /// Outputs are constrained to the outcomes given by GetDefaultOutputs.
        /// </summary>
        public override bool ConstrainFlowOutputs 
        {
        get
        {
        return true;
        }
        }
    }

}
