/*
 * Moves one file from a directory in a source container to a directory in a target container, all
 * under a single connection string. Six string inputs are declared in InputData and read back by
 * name in Run, so their declaration order does not matter to Run. Run hands the values to the
 * storage utility and returns Success with no data, or Error with the exception message.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Move File from Azure Storage Blob", "Integration", "Azure Storage")]
    [Writable]
    public class MoveFileFromAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        /// <summary>
        /// The source and the target each have their own container and directory, but both share
        /// the one connection string, so these inputs cannot express a move between two storage
        /// accounts.
        /// </summary>
        private const string FROM_CONTAINER_NAME_INPUT = "From Container Name";
        private const string TO_CONTAINER_NAME_INPUT = "To Container Name";
        private const string FROM_DIRECTORY_INPUT = "From Directory";
        private const string TO_DIRECTORY_INPUT = "To Directory";
        /// <summary>
        /// Source and target share a single file name, so the moved file keeps its name.
        /// </summary>
        private const string FILE_NAME_INPUT = "File Name";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region IDataConsumer
        /// <summary>
        /// The declaration order here (both containers, then both directories) differs from the
        /// order in which Run reads the values and passes them on. Only the names link the two.
        /// </summary>
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), FROM_CONTAINER_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), TO_CONTAINER_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), FROM_DIRECTORY_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), TO_DIRECTORY_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), FILE_NAME_INPUT, false, false),
        };
        #endregion
        #region IDataProducer
        public OutcomeScenarioData[] OutcomeScenarios => new OutcomeScenarioData[]
        {
            new OutcomeScenarioData(PATH_SUCCESS),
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
                string fromContainerNameInput = (string)data.Data[FROM_CONTAINER_NAME_INPUT];
                string fromDirectoryInput = (string)data.Data[FROM_DIRECTORY_INPUT];
                string toContainerNameInput = (string)data.Data[TO_CONTAINER_NAME_INPUT];
                string toDirectoryInput = (string)data.Data[TO_DIRECTORY_INPUT];
                string fileNameInput = (string)data.Data[FILE_NAME_INPUT];
                // The utility takes the source container and directory before the target container
                // and directory. All six arguments are strings, so swapping two of them still
                // compiles and moves the file the wrong way.
                AzureStorageUtility.MoveFileFromAzureStorageBlob(connectionStringInput, fromContainerNameInput, fromDirectoryInput, toContainerNameInput, toDirectoryInput, fileNameInput);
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
