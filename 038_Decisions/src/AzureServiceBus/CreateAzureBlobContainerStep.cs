using Azure;
using Azure.Storage.Blobs;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using System;
using System.Collections.Generic;

namespace Decisions.AzureServiceBus
{
    /// <summary>
    /// Create a Step to create a new container within existing blob storage in Azure
    /// </summary>
    [Writable()]
    [AutoRegisterStep("Create Azure Blob Container", "Integration", "Azure Storage")]
    public class CreateAzureBlobContainerStep : IDataConsumer, IDataProducer, ISyncStep
    {
        //paths
        private const string PATH_SUCCESS = "Success";
        /// <summary>
        /// On failure the step takes this path instead of throwing, so the flow can handle the
        /// error.
        /// </summary>
        private const string PATH_ERROR = "Error";

        //inputs
        private const string CONNECTION_STRING_INPUT = "Connection String";
        /// <summary>
        /// Both inputs are required strings, matched by these names in Run.
        /// </summary>
        private const string CONTAINER_NAME_INPUT = "Container Name";

        //outputs
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        /// <summary>
        /// This is false only when the container already existed and errorIfAlreadyExists was off.
        /// </summary>
        private const string CONTAINER_CREATED_OUTPUT = "Container Was Created";

        /// <summary>
        /// Whether azure should throw an error if the container being created already exists, if false azure will create the container if it does not exist
        /// </summary>
        [WritableValue]
        private bool errorIfAlreadyExists = true;

        /// <summary>
        /// Whether azure should throw an error if the container being created already exists, if false azure will create the container if it does not exist
        /// </summary>
        [PropertyClassification(0, "Error if Container Already Exists", "Settings")]
        public bool ErrorIfAlreadyExists { get => errorIfAlreadyExists; set => errorIfAlreadyExists = value; }

        /// <summary>
        /// Input mappings - Container name and connection string
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT, false, false, false),
                    new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT, false, false, false)
                };
            }
        }

        /// <summary>
        /// 2 Paths - if the Azure blob container was successfully created and an error
        /// Output mappings (if the container was successfully created) - whether is was created, 
        /// Output mappings (if error) - Error message
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData(PATH_SUCCESS,
                                                new DataDescription[] { new DataDescription(typeof(bool), CONTAINER_CREATED_OUTPUT) }),
                        new OutcomeScenarioData(PATH_ERROR,
                                                new DataDescription[] { new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT) })
                    };
            }
        }

        /// <summary>
        /// Run method in step lifecycle that creates an Azure Blob container in existing blob storage
        /// </summary>
        /// <param name="data"></param>
        /// <returns>The success path and whether the container was created or the error path and error message of why it failed</returns>
        public ResultData Run(StepStartData data)
        {
            try
            {
                // A missing input makes the dictionary lookup throw, which ends on the error path.
                string connectionString = (string)data.Data[CONNECTION_STRING_INPUT];
                string containerName = (string)data.Data[CONTAINER_NAME_INPUT];

                // With errorIfAlreadyExists on, an existing container raises an exception rather
                // than returning false.
                bool containerWasCreated = AzureStorageUtility.CreateAzureBlobContainer(connectionString, containerName, errorIfAlreadyExists);

                var results = new KeyValuePair<string, object>[] { new KeyValuePair<string, object>(CONTAINER_CREATED_OUTPUT, containerWasCreated) };
                return new ResultData(PATH_SUCCESS, results);
            }
            catch (Exception ex)
            {
                string error = ex.Message;

                // Only the already-exists service error gets a friendlier message; any other error
                // passes its own message through.
                if ((ex as RequestFailedException)?.ErrorCode == "ContainerAlreadyExists")
                {
                    error = "The specified container already exists.";
                }

                var results = new KeyValuePair<string, object>[] { new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, error) };
                return new ResultData(PATH_ERROR, results);
            }
        }
    }
}
