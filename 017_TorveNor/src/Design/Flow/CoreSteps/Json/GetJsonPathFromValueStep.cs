/*
 * A flow step that runs a JSONPath query against a JSON text and returns the path of every token
 * the query selects, as a string array on the Done outcome. Both inputs are read as strings; if
 * either is missing or empty, the step still takes Done but adds no path data. Any exception
 * raised while parsing or querying is caught, and its text leaves on the Error outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;


namespace TorveNor.Design.Flow.CoreSteps.Json
{
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    [ShapeImageAndColorProvider(null, "flow step images|type_json.svg")]
    [AutoRegisterStep("Get Json Path From Value", new string[] { "Data", "JSON" })]
    public class GetJsonPathFromValueStep : BaseFlowAwareStep, IDataConsumer, IDataProducer, ISyncStep
    {
        #region Output Path Names
        private const string DONE_PATH = "Done";
        private const string ERROR_PATH = "Error";
        #endregion
        #region Output Data Names
        private const string ERROR_MESSAGE_DATA_NAME = "Error Message";
        #endregion
        #region Input Data Names
        private const string JSON_STRING_DATA_NAME = "Json String";
        private const string TOKEN_DATA_NAME = "Token Value";
        #endregion
        private const string JSON_PATH_DATA_NAME = "Json Path";

        public DataDescription[] InputData
        {
            get
            {

                return new List<DataDescription>
                {
                    new DataDescription(new QuameVex(typeof(string)), JSON_STRING_DATA_NAME, false, false, false) { EditorAttribute = new LongTextPropertyEditorAttribute() },
                    new DataDescription(new QuameVex(typeof(string)), TOKEN_DATA_NAME, false, false, false)
                }.ToArray();
            }
        }

        // Done carries the matched paths as a string array, and Error carries the exception text;
        // these names must match the keys that Run writes into its output.
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData(DONE_PATH, new DataDescription[] { new DataDescription(new QuameVex(typeof(string[])), JSON_PATH_DATA_NAME) }),
                    new OutcomeScenarioData(ERROR_PATH, new DataDescription[] { new DataDescription(new QuameVex(typeof(string)), ERROR_MESSAGE_DATA_NAME) })
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            try
            {

                string jsonString = string.Empty;
                string tokeSearch = string.Empty;
                if (data.ContainsKey(JSON_STRING_DATA_NAME))
                {
                    jsonString = data[JSON_STRING_DATA_NAME] as string;
                }
                if (data.ContainsKey(TOKEN_DATA_NAME))
                {
                    tokeSearch = data[TOKEN_DATA_NAME] as string;
                }

                // With an empty JSON text or query, the result is Done with an empty output
                // dictionary, so consumers on Done cannot count on a Json Path entry.
                if (!(string.IsNullOrEmpty(jsonString)) && !(string.IsNullOrEmpty(tokeSearch)))
                {
                    // JObject.Parse accepts only a JSON object. Text that is an array, such as
                    // [1,2], or text that is not valid JSON throws, which sends the step down
                    // Error.
                    JObject jsonObj = JObject.Parse(jsonString);
                    if (jsonObj != null)
                    {
                        List<string> paths = new List<string>();
                        // No match gives an empty array. For example, $..name on
                        // {"a":{"name":1},"b":[{"name":2}]} yields the paths a.name and b[0].name.
                        IEnumerable<JToken> searchResults = jsonObj.SelectTokens(tokeSearch);
                        paths.AddRange(searchResults.Select(t => t.Path));
                        output[JSON_PATH_DATA_NAME] = paths.ToArray();
                    }

                }

                return new ResultData(DONE_PATH, output);

            }
            catch (Exception ex)
            {
                // ex.ToString() includes the exception type, its message and the stack trace, not
                // just the message.
                output[ERROR_MESSAGE_DATA_NAME] = ex.ToString();
                return new ResultData(ERROR_PATH, output);
            }
        }
    }
}
