/*
 * Runs a registered flow or rule for an API request and turns its outcome into a response string.
 * GetRunApiResultWithMethod, reached through the two shorter entry points, checks the registration
 * and builds one value per declared input with GetInputs. It then starts the flow or runs the rule
 * and formats the result with Json.NET or WriteXml, depending on the output type. IsJson and IsXML
 * decide how a body is read, and IsNullable guides XML deserialization of inputs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TorveNor.ServiceLayer.Services.APIService
{
    /// <summary>
    /// Runs flows and rules called as APIs (the portal's "?FlowId={id}&amp;Action=api" URLs); the REST
    /// execution service uses its helpers to tell how posted input data is written and whether a
    /// parameter type accepts null.
    /// </summary>
    [RegisterUser]
    [AutoRegisterService("FlowRuleExecutionAPIService", typeof(IFlowRuleExecutionAPIService), StartPolicy.OnInitialization)]
    public class FlowRuleExecutionAPIService : IFlowRuleExecutionAPIService
    {
        /// <summary>
        /// Shared by every JSON write here. An object graph that refers back to itself is written
        /// with the looping reference skipped instead of failing.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        public string RunFlowRuleAndGetResult(AbstractUserContext userContext, string componentRegistrationID, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType)
        {
            return GetRunApiResult(userContext, componentRegistrationID, postInputData, getInputData, outputType, requestType, null).OutputDataString;
        }

        public RunApiResult GetRunApiResult(AbstractUserContext userContext, string componentRegistrationID, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType, string queryString)
        {
            // requestType only chooses the HTTP method. Any RequestType other than Post is handled
            // as GET, so its body is ignored.
            return GetRunApiResultWithMethod(userContext, componentRegistrationID, postInputData, getInputData, outputType, requestType, queryString, requestType == RequestType.Post ? "POST" : "GET");
        }

        /// <summary>
        /// Runs the flow (to its end step) or the rule registered under the id with the inputs taken
        /// from the posted JSON or XML, else from the GET pairs (a GET has no body), and writes the
        /// outcome: Json and Xml as {outcome name: {output name: value}}, Raw, RawJson and RawXml as
        /// the first output value alone. A rule's outcome is its result pair.
        /// </summary>
        public RunApiResult GetRunApiResultWithMethod(AbstractUserContext userContext, string componentRegistrationId, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType, string queryString, string httpMethod)
        {
            if (userContext == null)
            {
                throw new BusinessRuleException("No valid user context found for executing the flow or rule.");
            }
            ElementRegistration registration = ElementRegistrationUtils.Fetch(componentRegistrationId, false, true);
            // A registration with no ElementAttribute counts as having no types and is rejected by
            // the check below.
            ElementType[] types = registration.ElementAttribute ?? new ElementType[] { };
            bool isFlow = types.Contains(ElementType.Flow);
            // Rules and truth tables both run through the rule service; anything else is refused
            // before any input is read.
            if (!isFlow && !types.Contains(ElementType.Rule) && !types.Contains(ElementType.TruthTable))
            {
                throw new BusinessRuleException(String.Format("'{0}' is neither a flow nor a rule.", registration.Name));
            }
            // Any method other than GET (compared ignoring case) counts as having a body. For
            // "get", the posted data is dropped and only the query pairs are used.
            bool hasBody = !String.Equals(httpMethod, "GET", StringComparison.OrdinalIgnoreCase);
            DataPair[] inputs = GetInputs(registration.InputData ?? new DataDescription[] { }, hasBody ? postInputData : null, getInputData ?? new DataPair[] { });

            string resultName;
            DataPair[] results;
            if (isFlow)
            {
                // A new GUID string is passed on each call, so no two requests share that id.
                FlowExecutionStateInstruction flowResult = FlowExecutionService.StartFlowWithData(userContext, componentRegistrationId, inputs, Guid.NewGuid().ToString(), false);
                if (flowResult is ExceptionResultInstruction exception)
                {
                    // A flow that ended in an exception is rethrown, wrapped in a LoggedException
                    // together with the exception value.
                    throw new LoggedException("Exception executing flow", exception.ExceptionValue);
                }
                FlowCompletedInstruction completed = flowResult as FlowCompletedInstruction;
                // A flow that stops without completing has no result data. Its outcome is named
                // after the instruction's class, and its single output "instruction" holds the
                // instruction object itself.
                resultName = completed != null ? completed.ResultName : flowResult.GetType().Name;
                results = completed != null ? completed.ResultData : new DataPair[] { new DataPair("instruction", flowResult) };
            }
            else
            {
                DataPair resultPair = RuleExecutionService.Instance.RunRuleWithData(userContext, componentRegistrationId, inputs);
                resultName = resultPair.Name;
                results = new DataPair[] { resultPair };
            }
            // A completed flow may report null result data; it becomes an empty array so the
            // writers below see no outputs instead of null.
            results = results ?? new DataPair[] { };
            DataPair first = results.FirstOrDefault();

            string output;
            switch (outputType)
            {
                case OutputType.Json:
                    output = JsonConvert.SerializeObject(new Dictionary<string, object> { { resultName, results.ToDictionary() } }, jsonSettings);
                    break;
                case OutputType.Xml:
                    output = WriteXml(resultName, results);
                    break;
                case OutputType.Raw:
                    // Returns null when there is no output or its value is null; otherwise the
                    // value's ToString, so an output of 42 gives "42".
                    output = first?.OutputValue?.ToString();
                    break;
                case OutputType.RawJson:
                    output = JsonConvert.SerializeObject(first?.OutputValue, jsonSettings);
                    break;
                case OutputType.RawXml:
                    // No root element is written here, so a single output becomes the whole
                    // document.
                    output = WriteXml(null, first == null ? new DataPair[] { } : new DataPair[] { first });
                    break;
                default:
                    throw new BusinessRuleException(String.Format("Output type {0} is not written for a flow or rule; use Xml, Json, Raw, RawJson or RawXml.", outputType));
            }
            return new RunApiResult { OutputDataString = output };
        }

        /// <summary>
        /// Each input of the element from the posted JSON property or XML element of its name
        /// (under a "Parameters" root), else from the GET pair of its name; null when none is given.
        /// </summary>
        private static DataPair[] GetInputs(DataDescription[] inputData, string postData, DataPair[] getData)
        {
            // The body is tried as JSON first, then as XML. Anything else, including null, leaves
            // every input to the GET pairs.
            InputType inputType = InputType.Plain;
            object posted = null;
            if (IsJson(postData))
            {
                inputType = InputType.Json;
                // HTML entities in the body are decoded before parsing, so &quot; becomes a quote.
                posted = JObject.Parse(HttpUtility.HtmlDecode(postData));
            }
            else if (IsXML(postData))
            {
                inputType = InputType.Xml;
                // Deserializing to object under a "Parameters" root leaves the unknown child
                // elements as XML nodes. The loop below enumerates these nodes and matches them by
                // element name.
                XmlSerializer serializer = XmlSerializerFactory.GetSerializerForTypeWithRoot(typeof(Object), new XmlRootAttribute { ElementName = "Parameters", IsNullable = true });
                using (TextReader reader = new StringReader(postData.Replace(Environment.NewLine, "")))
                {
                    posted = serializer.Deserialize(reader);
                }
            }

            List<DataPair> inputs = new List<DataPair>();
            foreach (DataDescription description in inputData)
            {
                // Every declared input produces exactly one pair, in declaration order, even when
                // nothing was supplied for it.
                Type type = description.GetNativeType();
                object value = null;
                bool wasSet = false;
                if (inputType == InputType.Json)
                {
                    // Property names match ignoring case, so "customerId" fills an input named
                    // CustomerId.
                    JToken token = ((JObject)posted).GetValue(description.Name, StringComparison.OrdinalIgnoreCase);
                    if (token != null)
                    {
                        // Simple types convert straight from the token. Complex types are read
                        // again from the token's text with TypeNameHandling.None, so a $type
                        // property in the body does not choose the created type.
                        value = !ConfigurationStorageService.IsComplex(type) ? token.ToObject(type) :
                            JsonConvert.DeserializeObject(token.ToString(), type, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
                        wasSet = true;
                    }
                }
                else if (inputType == InputType.Xml)
                {
                    XmlNode node = ((IEnumerable)posted).OfType<XmlNode>().FirstOrDefault(n => n.Name.Equals(description.Name, StringComparison.InvariantCultureIgnoreCase));
                    if (node != null)
                    {
                        // Each matched node is deserialized as the input's own type, with the node
                        // as its root. IsNullable lets a reference or Nullable type accept an
                        // xsi:nil element.
                        XmlSerializer serializer = XmlSerializerFactory.GetSerializerForTypeWithRoot(type, new XmlRootAttribute { ElementName = node.Name, IsNullable = IsNullable(type) });
                        using (TextReader reader = new StringReader(node.OuterXml))
                        {
                            value = serializer.Deserialize(reader);
                        }
                        wasSet = true;
                    }
                }
                DataPair getPair = getData.FirstOrDefault(dp => dp.Name.Equals(description.Name, StringComparison.InvariantCultureIgnoreCase));
                // GET pairs fill only what the body left unset, so a body value wins over a query
                // value of the same name.
                if (!wasSet && getPair != null)
                {
                    // Query values are converted to the underlying type: for an int? input, the
                    // text "42" goes through Convert.ChangeType to 42. Enum inputs parse their
                    // name with Enum.Parse, which is case-sensitive, and DateTime text uses the
                    // invariant culture. Text that does not convert throws.
                    Type targetType = Nullable.GetUnderlyingType(type) ?? type;
                    value = targetType == typeof(DateTime) ? DateTime.Parse(getPair.OutputValue as string, CultureInfo.InvariantCulture)
                        : targetType.IsEnum ? Enum.Parse(targetType, Convert.ToString(getPair.OutputValue, CultureInfo.InvariantCulture))
                        : Convert.ChangeType(getPair.OutputValue, targetType);
                }
                inputs.Add(new DataPair(description.Name, value));
            }
            return inputs.ToArray();
        }

        /// <summary>
        /// The pairs as elements named after them (each value written by its XmlSerializer), inside
        /// an element named rootName when one is given.
        /// </summary>
        private static string WriteXml(string rootName, DataPair[] pairs)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings { Indent = true }))
            {
                if (rootName != null)
                {
                    // XmlConvert.EncodeName turns any name into a legal element name, so "my
                    // output" becomes "my_x0020_output".
                    writer.WriteStartElement(XmlConvert.EncodeName(rootName));
                }
                foreach (DataPair pair in pairs)
                {
                    XmlRootAttribute root = new XmlRootAttribute(XmlConvert.EncodeName(pair.Name));
                    if (pair.OutputValue == null)
                    {
                        // A null value is written as an empty element of its name, because there
                        // is no runtime type to pick a serializer from.
                        writer.WriteElementString(root.ElementName, null);
                    }
                    else
                    {
                        // Each value gets a serializer for its runtime type, rooted at the pair's
                        // name, so the element is named after the output rather than after the
                        // type.
                        XmlSerializerFactory.GetSerializerForTypeWithRoot(pair.OutputValue.GetType(), root).Serialize(writer, pair.OutputValue);
                    }
                }
                if (rootName != null)
                {
                    writer.WriteEndElement();
                }
            }
            return xml.ToString();
        }
        /// <summary>
        /// Whether the text is a JSON object or array (leading and trailing white space ignored).
        /// </summary>
        public static bool IsJson(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return false;

            // A quick shape check on the trimmed text comes first, so only text that starts and
            // ends like an object or an array is parsed at all.
            input = input.Trim();
            if (!((input.StartsWith("{") && input.EndsWith("}")) || (input.StartsWith("[") && input.EndsWith("]"))))
                return false;

            try
            {
                // Only a JsonReaderException is caught and turned into false.
                JToken.Parse(input);
                return true;
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether the text is a well formed XML document.
        /// </summary>
        public static bool IsXML(string input)
        {
            if (string.IsNullOrWhiteSpace(input) || !input.TrimStart().StartsWith("<"))
                return false;

            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, LoadXml does not fetch any external DTD or entity the text
                // refers to.
                document.XmlResolver = null;
                document.LoadXml(input);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether a value of the type may be null: reference types and Nullable&lt;T&gt;.
        /// </summary>
        public static bool IsNullable(Type type)
        {
            // A missing type is treated as nullable.
            if (type == null)
                return true;
            return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
        }
    }
}
