/*
 * Uploads a byte array as a named blob inside a directory of a container, with a step setting that
 * decides whether an existing blob counts as an error. Four string inputs and the byte data are
 * declared in InputData and read by the same constants in Run. The setting is held in a field
 * rather than taken as a flow input, and Run forwards it to the storage utility together with the
 * inputs. Success carries no data, and Error carries the exception message.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;

namespace Decisions.AzureServiceBus
{

    [AutoRegisterStep("Upload With Directory Azure Storage Blob", "Integration", "Azure Storage")]
    [Writable]
    public class UploadWithDirectoryAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string CONNECTION_STRING_INPUT = "Connection String";
        private const string CONTAINER_NAME_INPUT = "Container Name";
        private const string DIRECTORY_NAME_INPUT = "Directory Name";
        private const string BLOB_NAME_INPUT = "Blob Name";
        private const string BLOB_DATA_INPUT = "Blob Data";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion
        #region Properties
        /// <summary>
        /// This is the backing field for the setting below. Run reads it directly, so the value set
        /// through the property is the one the upload uses.
        /// </summary>
        [WritableValue]
        private bool errorIfBlobAlreadyExists;
        /// <summary>
        /// The setting is false, the bool default, unless it is set on the step.
        /// </summary>
        [PropertyClassification(0, "Error if Blob Already Exists", "Settings")]
        public bool ErrorIfBlobAlreadyExists
        {
            get
            {
                return errorIfBlobAlreadyExists;
            }
            set
            {
                errorIfBlobAlreadyExists = value;
            }
        }
        #endregion
        #region IDataConsumer
        public DataDescription[] InputData => new DataDescription[]
        {
            new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), DIRECTORY_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(string)), BLOB_NAME_INPUT, false, false),
            new DataDescription(new QuameVex(typeof(byte)), BLOB_DATA_INPUT, true, false),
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
        public ResultData Run(StepStartData data)
        {
            try
            {
                string connectionStringInput = (string)data.Data[CONNECTION_STRING_INPUT];
                string nameInput = (string)data.Data[CONTAINER_NAME_INPUT];
                string directoryInput = (string)data.Data[DIRECTORY_NAME_INPUT];
                string blobNameInput = (string)data.Data[BLOB_NAME_INPUT];
                // A value that is not a byte[] fails this cast and ends on Error, while a null
                // passes the cast and reaches the utility as null.
                byte[] blobDataInput = (byte[])data.Data[BLOB_DATA_INPUT];
                // The overwrite setting comes from the step rather than the step data and is
                // passed before the blob name and data. The container name travels in the variable
                // called nameInput.
                AzureStorageUtility.UploadFileToAzureStorageBlobWithDirectory(connectionStringInput, nameInput, directoryInput, errorIfBlobAlreadyExists, blobNameInput, blobDataInput);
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
