/*
 * Deletes a storage container named by two string inputs and reports the outcome as one of two
 * flow paths. InputData and OutcomeScenarios declare the inputs and outcomes, and Run reads the
 * same keys back from the step data, so each constant must match in both places. Any exception
 * raised while reading inputs or deleting ends on the Error path, carrying only its message.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Delete Container From Azure Storage", "Integration", "Azure Storage")]
    [Writable]
    public class DeleteContainerFromAzureStorageStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        /// <summary>
        /// These are the outcome path names. Run returns exactly these strings, so they must match
        /// the scenarios declared in OutcomeScenarios.
        /// </summary>
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_NAME_INPUT = "Container Name";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        /// <summary>
        /// A new array is built on every read, with one entry per constant that Run looks up.
        /// </summary>
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS),
            new OutcomeScenarioData(PATH_ERROR, new DataDescription[]
            {
                new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT),
            })
        };
        #endregion
        #region ISyncStep
        /// <summary>
        /// Nothing is checked before the utility call. A null or empty name goes straight through,
        /// and a value of the wrong type fails the cast and is turned into the Error path.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            try
            {
                string connectionStringInput = (string)data.Data[CONNECTION_STRING_INPUT];
                string containerNameInput = (string)data.Data[CONTAINER_NAME_INPUT];
                AzureStorageUtility.DeleteContainerFromAzureStorage(connectionStringInput, containerNameInput);
                return new ResultData(PATH_SUCCESS);
            }
            catch (Exception err)
            {
                return new ResultData(PATH_ERROR, new System.Collections.Generic.KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, err.Message));
            }
            
        }
        #endregion
    }
}
