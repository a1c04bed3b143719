/*
 * Fetches the names of the containers reachable through a connection string and returns them as a
 * string array on the Success path. The connection string is the only input. Success declares the
 * list output and Error declares the message. Run turns any exception into the Error outcome
 * instead of letting it leave the step.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Get Containers From Azure Storage", "Integration", "Azure Storage")]
    [Writable]
    public class GetContainersFromAzureStorageStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_LIST_OUTPUT = "Container List";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS, 
            new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(string)), CONTAINER_LIST_OUTPUT, true, false),
            }),
            new OutcomeScenarioData(PATH_ERROR, new DataDescription[]
            {
                new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT),
            }),
        };
        #endregion
        #region ISyncStep
        public ResultData Run(StepStartData data)
        {
            try
            {
                string connectionStringInput = (string)data.Data[CONNECTION_STRING_INPUT];
                // The array is passed on as returned, with no copy, sort or null check in this
                // step.
                string[] containerList = AzureStorageUtility.GetContainersFromAzureStorage(connectionStringInput);
                return new ResultData(PATH_SUCCESS, new System.Collections.Generic.KeyValuePair<string, object>(CONTAINER_LIST_OUTPUT, containerList));
            }
            catch (Exception err)
            {
                // Only err.Message is kept; the exception type and stack trace are dropped.
                return new ResultData(PATH_ERROR, new System.Collections.Generic.KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, err.Message));
            }
        }
        #endregion
    }
}
