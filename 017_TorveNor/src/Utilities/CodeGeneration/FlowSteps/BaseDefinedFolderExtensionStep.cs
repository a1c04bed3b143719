/*
 * Shared base for flow steps tied to one folder extension data structure, identified by the
 * definition id stored with the step. GetDataStructure looks that id up once through
 * AbstractDefinedFolderExtensionBehavior.GetStructure and keeps the result. The DataStructure
 * property, validation and export all read the structure through that path. When the step is added
 * to a flow it takes a default name from the abstract StepName, and it declares a single outcome
 * path.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public abstract class BaseDefinedFolderExtensionStep : BaseFlowAwareStep, IAddedToFlow, IValidationSource, IExportable
    {
        /// <summary>
        /// Name of the only outcome that OutcomeScenarios declares.
        /// </summary>
        protected const string RESULT_PATH = "Done";

        [WritableValue]
        protected readonly string _definitionID;
        /// <summary>
        /// Cached lookup result. It stays null after a failed lookup, so each later call searches
        /// again and logs or throws again.
        /// </summary>
        private FolderExtensionDataStructure dataStructure;

        public abstract string StepName { get; }

        /// <summary>
        /// Leaves _definitionID null, and GetDataStructure then returns null without logging.
        /// </summary>
        public BaseDefinedFolderExtensionStep() { }

        public BaseDefinedFolderExtensionStep(string definitionId)
        {
            this._definitionID = definitionId;
        }

        public FolderExtensionDataStructure DataStructure
        {
            get
            {
                return this.GetDataStructure(false);
            }
        }

        public FolderExtensionDataStructure GetDataStructure(bool throwExceptionOnMissing)
        {
            // Without an id there is nothing to look up, so this returns null quietly instead of
            // warning.
            if (string.IsNullOrEmpty(this._definitionID))
            {
                return null;
            }

            if (this.dataStructure == null)
            {
                this.dataStructure = AbstractDefinedFolderExtensionBehavior.GetStructure(this._definitionID);
            }
            if (!string.IsNullOrEmpty(this._definitionID) && this.dataStructure == null)
            {
                // Callers that cannot continue without the structure pass true. The DataStructure
                // property passes false and only gets a warning.
                if (throwExceptionOnMissing)
                {
                    throw new LoggedException("could not find data structure with id " + this._definitionID);
                }
                else
                {
                    new Log("Flow Engine").Warn("could not find data structure with id " + this._definitionID);
                }
            }
            return this.dataStructure;
        }

        #region IAddedToFlow Implementation
        public void AddedToFlow()
        {
            if (this.Flow != null && this.FlowStep != null)
            {
                FlowEditService.SetDefaultStepName(this.Flow, this.FlowStep, this.StepName);
            }
        }



        public void RemovedFromFlow()
        {
        }
        #endregion

        #region Outcomes

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH) }.ToArray();
            }
        }
        #endregion


        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A missing structure is reported as one Fatal issue, and it is the only issue this
            // step produces.
            if (this.DataStructure == null)
            {
                issues.Add(new ValidationIssue(this, "Cannot find FolderExtension DataStructure", "Cannot find FolderExtension DataStructure", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }



        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (this.DataStructure != null)
            {
                return new IORMEntity[] { this.DataStructure };
            }

            return new IORMEntity[0];
        }
    }
}
