/*
 * Deletes one named file from a container in storage, using a connection string, a container name
 * and a file name as string inputs. InputData and OutcomeScenarios declare the input and outcome
 * names, and Run looks them up again, so the constants tie the two together. Success carries no
 * data, and Error carries the exception message.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Delete File from Azure Storage Blob", "Integration", "Azure Storage")]
    [Writable]
    public class DeleteFileFromAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_NAME_INPUT = "Container Name";
        /// <summary>
        /// This value is passed to the utility as given, with no directory part added in this step,
        /// so any path prefix must already be in it.
        /// </summary>
        private const string FILE_NAME_INPUT = "File Name";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), FILE_NAME_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        /// <summary>
        /// Only the Error outcome declares data, so a flow that maps from Success finds no output
        /// here.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS),
            new OutcomeScenarioData(PATH_ERROR, new DataDescription[]
            {
                new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT)
            }),
        };
        #endregion
        #region ISyncStep
        /// <summary>
        /// All three reads and the delete share one try block. A bad input and a failed delete both
        /// land on Error and can be told apart only by the message text.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            try
            {
                string connectionStringInput = (string)data.Data[CONNECTION_STRING_INPUT];
                string containerNameInput = (string)data.Data[CONTAINER_NAME_INPUT];
                string fileNameInput = (string)data.Data[FILE_NAME_INPUT];
                AzureStorageUtility.DeleteFileFromAzureStorageBlob(connectionStringInput, containerNameInput, fileNameInput);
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
