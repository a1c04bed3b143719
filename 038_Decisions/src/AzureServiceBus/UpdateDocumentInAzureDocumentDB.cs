/*
 * Inserts or replaces one document in an Azure Document DB collection from a JSON string. Run
 * builds a client from the settings input, parses the text into a JSON object and upserts it,
 * blocking until the service answers. Success carries no data; any failure, including text that is
 * not valid JSON, takes the Error outcome with its message.
 */
using Decisions.AzureServices;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using Microsoft.Azure.Documents.Client;
using System;
using System.Collections.Generic;

namespace Decisions.AzureServiceBus
{
    [AutoRegisterStep("Update Document in Azure Document DB", "Integration", "Azure Document DB")]
    [Writable()]
    public class UpdateDocumentInAzureDocumentDB : ISyncStep, IDataConsumer, IDataProducer
    {
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";

        private const string INPUT_SETTINGS = "Azure Document DB Settings";
        /// <summary>
        /// The document is supplied as JSON text, not as a typed object.
        /// </summary>
        private const string INPUT_DOCUMENT_DATA = "Document to Upsert";
        private const string ERROR_MESSAGE = "Error Message";

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>();
                inputData.Add(new DataDescription(new QuameVex(typeof(AzureDocumentDBSettings)), INPUT_SETTINGS, false));
                inputData.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_DOCUMENT_DATA, false));

                return inputData.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Success has no output data, so a flow learns only that the write completed.
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_SUCCESS
                    ),
                    new OutcomeScenarioData(PATH_ERROR,
                        new DataDescription(typeof(string), ERROR_MESSAGE)
                    )
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                AzureDocumentDBSettings settings = data[INPUT_SETTINGS] as AzureDocumentDBSettings;
                // A value that is not a string becomes null here, and the parse below then fails
                // into the Error path.
                string doc = data[INPUT_DOCUMENT_DATA] as string;

                DocumentClient client = settings.GetClient();
                // JObject.Parse accepts only a JSON object at the top level, so an array or a bare
                // value fails before anything is sent. Upsert replaces an existing document with
                // the same id and otherwise creates one.
                client.UpsertDocumentAsync(
                    UriFactory.CreateDocumentCollectionUri(settings.Database, settings.Collection), Newtonsoft.Json.Linq.JObject.Parse(doc)).GetAwaiter().GetResult();

                return new ResultData(PATH_SUCCESS);

            } catch (Exception ex)
            {
                // Parse errors and service errors both reach the flow as plain message text.
                string message = ex.Message;
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE, message));
            }
        }
    }
}
