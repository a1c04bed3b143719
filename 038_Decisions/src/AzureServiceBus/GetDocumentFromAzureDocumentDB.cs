/*
 * Reads documents from one Azure Document DB collection, with no filter, and returns them as a
 * list of JSON strings. Run builds a client from the settings input, pages through the collection
 * MaxItemsPerFetch at a time, and stops once the total limit is reached. Any exception sends the
 * flow down the Error outcome, carrying the exception's message.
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
    [AutoRegisterStep("Get Documents from Azure Document DB", "Integration", "Azure Document DB")]
    [Writable()]
    public class GetDocumentFromAzureDocumentDB : ISyncStep, IDataConsumer, IDataProducer
    {
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";

        private const string INPUT_SETTINGS = "Azure Document DB Settings";
        private const string OUTPUT_DOCS = "Documents";
        private const string ERROR_MESSAGE = "Error Message";

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>();
                // The settings arrive as one input named INPUT_SETTINGS, and Run reads them back
                // under the same key.
                inputData.Add(new DataDescription(new QuameVex(typeof(AzureDocumentDBSettings)), INPUT_SETTINGS, false));

                return inputData.ToArray();
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Success carries the document list under OUTPUT_DOCS; Error carries only the
                // message text.
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_SUCCESS,
                        new DataDescription(typeof(string), OUTPUT_DOCS,  true)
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
                // A missing or wrongly typed input leaves settings null, and the exception from
                // the next line takes the Error path.
                AzureDocumentDBSettings settings = data[INPUT_SETTINGS] as AzureDocumentDBSettings;

                int maxItemPerFetch = settings.GetMaxItemsPerFetch();
                int queryLimit = settings.GetQueryLimit();

                DocumentClient client = settings.GetClient();
                // MaxItemCount sets the page size for each round trip, not the total; queryLimit
                // below caps the total.
                FeedOptions queryOptions = new FeedOptions { MaxItemCount = maxItemPerFetch };

                var docResults = client.CreateDocumentQuery(
                    UriFactory.CreateDocumentCollectionUri(settings.Database, settings.Collection), queryOptions);

                List<string> docs = new List<string>();
                foreach(var d in docResults)
                {
                    // ToString renders each document as its JSON text.
                    docs.Add(d.ToString());
                    // The limit is checked after each add, so the defaults of 10 and 10 return at
                    // most 10 documents, and a limit of zero or less still returns one document
                    // when the collection is not empty.
                    if (docs.Count >= queryLimit)
                    {
                        break;
                    }
                }

                return new ResultData(PATH_SUCCESS, new KeyValuePair<string, object>(OUTPUT_DOCS, docs));

            } catch (Exception ex)
            {
                // Failures from the settings, the client or the query all end here, and only the
                // message text is passed on.
                string message = ex.Message;
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE, message));
            }
        }
    }
}
