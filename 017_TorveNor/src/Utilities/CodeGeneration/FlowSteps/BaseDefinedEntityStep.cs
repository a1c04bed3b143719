/*
 * Base for flow steps that work on one FolderEntityDataStructure named by a stored definition id.
 * The structure is fetched on first use and cached, and the same lookup feeds validation, which
 * reports a fatal issue when the structure cannot be found. It also feeds export, which adds the
 * structure to the exported entities. Subclasses supply StepName, which becomes the default step
 * name when the step is added to a flow, and they get a single Done outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public abstract class BaseDefinedEntityStep : BaseFlowAwareStep, IAddedToFlow, IValidationSource, IExportable
    {
        protected const string RESULT_PATH = "Done";
        protected const string NOT_FOUND_PATH = "Not Found";

		[WritableValue]
        protected readonly string _definitionID;

        public abstract string StepName { get; }
		
		private FolderEntityDataStructure dataStructure;

        public BaseDefinedEntityStep() {}
        public BaseDefinedEntityStep(string definitionId)
        {
            _definitionID = definitionId;
        }

        public FolderEntityDataStructure DataStructure
		{
			get
			{
				return GetDataStructure(false);
			}
		}

        /// <summary>
        /// A successful fetch is cached, but a missing one is not, so each later read fetches again
        /// and logs again when throwErrorOnMissing is false. DataStructure passes false, so it
        /// returns null for a missing structure instead of throwing.
        /// </summary>
        public FolderEntityDataStructure GetDataStructure(bool throwErrorOnMissing)
        {
            if (string.IsNullOrEmpty(_definitionID))
                return null;

            if (dataStructure == null)
            {
                dataStructure = new ORM<FolderEntityDataStructure>().Fetch(_definitionID, false, false);
            }

            if (!string.IsNullOrEmpty(_definitionID) && dataStructure == null)
            {
                if (throwErrorOnMissing)
                {
                    throw new Exception("could not find data structure with id " + this._definitionID);
                }
                else
                {
                    Log log = new Log("Flow Engine");
                    log.LogError(this, "could not find data structure with id " + this._definitionID);
                }

            }

            return dataStructure;
        }		

        public void AddedToFlow()
        {
            // The default name is set only when the step is attached to both a flow and a flow
            // step.
            if (Flow != null && FlowStep != null)
                FlowEditService.SetDefaultStepName(Flow, FlowStep, StepName);
        }

        public void RemovedFromFlow()
        {            
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get 
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH) };
            }
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (DataStructure == null)
            {
                issues.Add(new ValidationIssue(this, "Cannot find Entity DataStructure", "Cannot find Entity DataStructure", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }


        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            if (DataStructure != null)
            {
                // Returns the structure only when it is not already in the given list; otherwise,
                // or when there is no structure, returns an empty array.
                if (!entities.Contains(DataStructure))
                {
                    return new IORMEntity[] { DataStructure };
                }
            }

            return new IORMEntity[0];
        }
    }
}
