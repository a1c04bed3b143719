/*
 * Lists the directory entries of one container, given a connection string and a container name,
 * and returns them as a string list on the Success path. InputData and OutcomeScenarios name the
 * inputs and outputs that Run reads and writes, using the same constants. A failure anywhere in
 * Run, including the Linq conversion, is returned as the Error outcome with the exception message.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Linq;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Get List Directories Azure Storage Blob", "Integration", "Azure Storage")]
    [Writable]
    public class GetListDirectoriesFromAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_NAME_INPUT = "Container Name";
        /// <summary>
        /// The output name seen by flows differs from the constant's name. Changing this string
        /// renames the output that flows map from.
        /// </summary>
        private const string DIRECTORIES_LIST_OUTPUT = "Blob Directory List";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS, new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(string)), DIRECTORIES_LIST_OUTPUT, true, false),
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
                // Here the result is only known to be enumerable. ToArray below turns it into a
                // plain array, and a null result makes ToArray throw, which sends the step to
                // Error.
                var blobDirectoriesList = AzureStorageUtility.ListDirectoriesFromAzureStorageBlob(connectionStringInput, containerNameInput);
                return new ResultData(PATH_SUCCESS, new System.Collections.Generic.KeyValuePair<string, object>(DIRECTORIES_LIST_OUTPUT, blobDirectoriesList.ToArray()));
               
            }
            catch (Exception err)
            {
                return new ResultData(PATH_ERROR, new System.Collections.Generic.KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, err.Message));
            }
        }
        #endregion
    }
}
