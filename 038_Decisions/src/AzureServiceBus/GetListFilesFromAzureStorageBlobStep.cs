/*
 * Lists the files in one directory of a container and returns their names as a string array. Three
 * string inputs (connection string, container and directory) are declared in InputData and read by
 * the same constants in Run, which passes them to the storage utility in that order. Success
 * carries the file list, and Error carries the message of whatever exception was raised.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Get List Files Azure Storage Blob", "Integration", "Azure Storage")]
    [Writable]
    public class GetListFilesFromAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_NAME_INPUT = "Container Name";
        /// <summary>
        /// This value is handed to the utility unchanged. No trimming or separator handling happens
        /// in this step, so an empty value or one ending in a slash reaches it as typed.
        /// </summary>
        private const string DIRECTORY_INPUT = "Directory";
        private const string FILE_LIST_OUTPUT = "Blob File List";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), DIRECTORY_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS, new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(string)), FILE_LIST_OUTPUT, true, false),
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
                string containerNameInput = (string)data.Data[CONTAINER_NAME_INPUT];
                string directoryInput = (string)data.Data[DIRECTORY_INPUT];
                // The utility already returns string[], so unlike the directory listing step, no
                // conversion is done before the array goes into the result.
                string[] fileListOutput = AzureStorageUtility.ListFilesFromAzureStorageBlob(connectionStringInput, containerNameInput, directoryInput);
                return new ResultData(PATH_SUCCESS, new System.Collections.Generic.KeyValuePair<string, object>(FILE_LIST_OUTPUT, fileListOutput));   
            }
            catch (Exception err)
            {
                return new ResultData(PATH_ERROR, new System.Collections.Generic.KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, err.Message));
            }
        }
        #endregion
    }
}
