using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// This is a step that takes in a data structure and id, and retrieves the current entity for it
    /// </summary>
    [Writable]
    public class GetByIdEntityExtensionStep : BaseDefinedDataStructureStep<EntityExtensionDataStructure>, ISyncStep, IDataConsumer
    {
        /// <summary>
        /// Output key under which the wrapped extension instance is returned; it must match the
        /// name declared in OutcomeScenarios so the designer can map it.
        /// </summary>
        private const string RESULT_DATA_NAME = "Results";

        /// <summary>
        /// Holds the designer value for FastFetch
        /// </summary>
        [WritableValue]
        private bool fastFetch;

        /// <summary>
        /// When true, the fetch passes false as its last argument, so the entity is loaded without
        /// the deeper load done by default.
        /// </summary>
        [PropertyClassification(70, "Fast Fetch", new string[] { "Entity Fetch Definition" })]
        public bool FastFetch
        {
            get { return fastFetch; }
            set { fastFetch = value; }
        }

        public GetByIdEntityExtensionStep(string definitionId)
            : base(definitionId)
        {

        }

        /// <summary>
        /// This constructor is only used by serialization and should not be used otherwise.
        /// </summary>
        public GetByIdEntityExtensionStep()
        {

        }

        /// <summary>
        /// Shows the definition id in the name when the structure cannot be resolved, so a broken
        /// step is still identifiable in the designer.
        /// </summary>
        public override string StepName
        {
            get
            {
                EntityExtensionDataStructure structure = GetDataStructure(false);
                return string.Format("Get By Id {0}", (structure == null ? "not found " + this._definitionID : structure.WrapperTypeNameShortName));
            }
        }

        /// <summary>
        /// Describes the required input data. To define this yourself, set dataDescription to your array of DataDescriptions.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new List<DataDescription>
                {
                    new DataDescription(typeof(string), "Id")
                }.ToArray();
            }
        }


        /// <summary>
        /// Defined in the ISyncStep interface, this is the main code entry point for the step.
        /// </summary>
        /// <param name="data">The StepStartData including all input.</param>
        /// <returns>If an error occurs, throw an exception. Return null if there is no data produced in the step.</returns>
        public ResultData Run(StepStartData data)
        {

            if (DataStructure == null)
            {
                throw new LoggedException("Cannot find Extension Entity DataStructure " + this._definitionID);
            }
            // A missing or non-string "Id" input gives null here, which is passed straight to the
            // fetch.
            string id = data.Data["Id"] as string;
            Type wrapperType = TypeUtilities.FindTypeByFullName(this.DataStructure.ExtensionForType, true);
            DynamicORM orm = new DynamicORM();
            // The entity is fetched by the type the extension extends, not by the wrapper type;
            // the wrapper is built separately below.
            AbstractEntity entityToSave = orm.Fetch(wrapperType, id, false, !fastFetch) as AbstractEntity;
            if (entityToSave == null)
            {
                throw new LoggedException("Cannot find entity with Id " + id + " for Extension Entity DataStructure " + this._definitionID);
            }

            //create a wrapper instance and give it to it
            IEntityExtensionWrapper extensionInstance = Activator.CreateInstance(TypeUtilities.FindTypeByFullName(this.DataStructure.WrapperTypeFullName, true)) as IEntityExtensionWrapper;
            extensionInstance.Entity = entityToSave;
            // The wrapper carries both the entity and its extension data, so one output holds
            // both.
            extensionInstance.EntityExtensionData = entityToSave.ExtensionData;

            Dictionary<string, object> outputData = new Dictionary<string, object>();
            outputData[RESULT_DATA_NAME] = extensionInstance;
            return new ResultData(RESULT_PATH, outputData);
        }


        /// <summary>
        /// With no resolvable structure no outcome is offered; if only the wrapper type is missing,
        /// the path is still declared but carries no typed result.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                if (this.DataStructure != null)
                {
                    Type wrapperType = TypeUtilities.FindTypeByFullName(this.DataStructure.WrapperTypeFullName, false);
                    if (wrapperType == null)
                    {
                        return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH) };
                    }
                    return new OutcomeScenarioData[] { new OutcomeScenarioData(RESULT_PATH, 
                            new DataDescription(new QuameVex(wrapperType), RESULT_DATA_NAME, false, true, false))
                    };
                }
                return new OutcomeScenarioData[0];
            }
        }

    }
}
