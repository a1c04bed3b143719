/*
 * A shared base for flow steps bound to one stored data-structure definition, identified by the
 * persisted _definitionID. The definition is loaded lazily through DynamicORM and cached in a
 * private field, so subclasses going through DataStructure or GetDataStructure share one
 * successful fetch. The base also supplies the single "Done" outcome, a fatal validation issue
 * when the definition is missing, and export of the definition with the flow. It also has a helper
 * that turns fatal validation results on an entity into a BusinessRuleException. When the step is
 * added to a flow, its computed StepName becomes the default step name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public abstract class BaseDefinedDataStructureStep<T> : BaseFlowAwareStep, IAddedToFlow, IValidationSource, IExportable where T: DefinedDataStructure
    {      
        /// <summary>
        /// This is the outcome path that subclasses return from Run, and the one declared in
        /// OutcomeScenarios.
        /// </summary>
        protected const string RESULT_PATH = "Done";
        protected const string NOT_FOUND_PATH = "Not Found";
        /// <summary>
        /// This value is persisted with the step and selects which definition record is fetched.
        /// </summary>
        [WritableValue]
        protected string _definitionID;

        public abstract string StepName { get; }


        /// <summary>
        /// This caches the fetched definition and stays null until a lookup succeeds, so a failed
        /// lookup is tried again on the next call.
        /// </summary>
        private T dataStructure = default(T);

        public BaseDefinedDataStructureStep()
        {            
        }

        public BaseDefinedDataStructureStep(string definitionId)
        {
            this._definitionID = definitionId;
        }

        public virtual T DataStructure
        {
            get => GetDataStructure(false);
        }

        [ReadonlyEditor]
        [PropertyClassification(-1, "Data Type", "Step Information")]
        public string EntityType
        {
            // This reads only the cache, so it shows "Unknown" until something has called
            // GetDataStructure; the empty setter discards writes.
            get => dataStructure != null ? dataStructure.EntityName : "Unknown";
            set { }
        }


        /// <summary>
        /// A null or empty id returns null without touching the ORM or logging. Otherwise the
        /// record is fetched once and cached. A missing record either throws a LoggedException or
        /// logs a warning to "Flow Engine" and returns null, depending on throwErrorOnMissing.
        /// </summary>
        public virtual T GetDataStructure(bool throwErrorOnMissing)
        {
            if (_definitionID == null || _definitionID == "") return null;
            if (dataStructure == null)
            {
                dataStructure = new DynamicORM().Fetch(typeof(T), _definitionID, false, false) as T;
            }
            if (!string.IsNullOrEmpty(_definitionID) && dataStructure == null)
            {
                if (throwErrorOnMissing) throw new LoggedException("could not find data structure with id " + _definitionID);
                else new Log("Flow Engine").Warn("could not find data structure with id " + _definitionID);   
            }
            return dataStructure;
        }
       

        public void AddedToFlow()
        {
            // A default name is set only when both the owning flow and this step's flow node are
            // attached.
            if (Flow != null && FlowStep != null)
            {
                TorveNor.Design.Flow.Service.FlowEditService.SetDefaultStepName(Flow, FlowStep, this.StepName);
            }
        }

        public void RemovedFromFlow()
        {
            
        }

       

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(RESULT_PATH)                    
                };
            }
        }

        /// <summary>
        /// Subclasses extend this list, and a missing definition is reported at Fatal level.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (DataStructure == null)
                issues.Add(new ValidationIssue(this, "Cannot find Entity DataStructure", "Cannot find Entity DataStructure", BreakLevel.Fatal));
            return issues.ToArray();
        }

        /// <summary>
        /// The entities passed in are not used; the result holds either the definition alone or
        /// nothing.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (DataStructure != null)
                return new IORMEntity[] { DataStructure };
            return new IORMEntity[] { };
        }

        /// <summary>
        /// Only Fatal issues stop the entity, and all their reasons are joined into one message.
        /// For example, the reasons "A" and "B" become "A," then a newline, then "B".
        /// </summary>
        protected void ValidateEntity(IORMEntity entity)
        {
            var validationIssues = ValidationEngine.RunRulesOnObject(entity);
            if (validationIssues.Any(w => w.Level == BreakLevel.Fatal))
            {
                var fatalIssues = validationIssues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray();
                throw new BusinessRuleException(string.Join("," + Environment.NewLine, fatalIssues));
            }
        }
    }
}
