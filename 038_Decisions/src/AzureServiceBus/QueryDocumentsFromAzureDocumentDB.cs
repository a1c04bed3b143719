/*
 * Runs a SQL query text against one Azure Document DB collection and returns the matching
 * documents as a list of JSON strings. Run takes a settings object and the query from its inputs,
 * pages through the results MaxItemsPerFetch at a time, and stops at the total limit from the
 * settings. Any exception, including a rejected query, takes the Error outcome with its message.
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
    [AutoRegisterStep("Query Documents from Azure Document DB", "Integration", "Azure Document DB")]
    [Writable()]
    public class QueryDocumentsFromAzureDocumentDB : ISyncStep, IDataConsumer, IDataProducer
    {
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";

        private const string INPUT_SETTINGS = "Azure Document DB Settings";
        private const string INPUT_QUERY = "Query";
        private const string OUTPUT_DOCS = "Documents";
        private const string ERROR_MESSAGE = "Error Message";

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputData = new List<DataDescription>();
                inputData.Add(new DataDescription(new QuameVex(typeof(AzureDocumentDBSettings)), INPUT_SETTINGS, false));
                // The query is a plain string input that Run reads back under INPUT_QUERY.
                inputData.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_QUERY, false));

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
                AzureDocumentDBSettings settings = data[INPUT_SETTINGS] as AzureDocumentDBSettings;
                // A value that is not a string becomes null here instead of throwing.
                string query = data[INPUT_QUERY] as string;

                int maxItemPerFetch = settings.GetMaxItemsPerFetch();
                int queryLimit = settings.GetQueryLimit();

                DocumentClient client = settings.GetClient();
                // MaxItemCount sets the page size for each round trip; queryLimit below caps the
                // total.
                FeedOptions queryOptions = new FeedOptions { MaxItemCount = maxItemPerFetch };

                // This overload sends the query text to the service, so the service filters the
                // collection instead of Run.
                var queryResults = client.CreateDocumentQuery(
                    UriFactory.CreateDocumentCollectionUri(settings.Database, settings.Collection), query, queryOptions);

                List<string> docs = new List<string>();
                foreach(var q in queryResults)
                {
                    // Each result is converted to a Document so that ToString gives its JSON text.
                    Microsoft.Azure.Documents.Document d = q;
                    docs.Add(d.ToString());
                    // The check comes after each add, so with the default limit of 10 at most 10
                    // matches are returned, and a limit of zero or less still returns the first
                    // match.
                    if (docs.Count >= queryLimit)
                    {
                        break;
                    }
                }

                return new ResultData(PATH_SUCCESS, new KeyValuePair<string, object>(OUTPUT_DOCS, docs));

            } catch (Exception ex)
            {
                // Only the exception message reaches the flow, not its type or stack trace.
                string message = ex.Message;
                return new ResultData(PATH_ERROR, new KeyValuePair<string, object>(ERROR_MESSAGE, message));
            }
        }
    }
}
