/*
 * Describes one element a rule set will execute. It holds the item id, its execution type, tags, a
 * path and constant flow parameters. It is marked both for DataContract serialization and for the
 * Writable format, so each public property carries both attributes.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace Decisions.FlowSets
{
    [Writable]
    [DataContract]
    public class RuleSetElementToRun
    {
        /// <summary>
        /// Copies the arguments as given, with no checks for null.
        /// </summary>
        public RuleSetElementToRun(string executionItemId, 
            RuleSetExecutionType executionType, 
            string[] tags,
            string path, 
            DataPair[] constantData)
        {
            this.executionItemId = executionItemId;
            this.executionType = executionType;
            this.Tags = tags;
            this.Path = path;
            this.FlowConstantParameters = constantData;
        }

        /// <summary>
        /// Needed by both serializers, which create the object empty and then set its properties.
        /// </summary>
        public RuleSetElementToRun(){ }

        private string executionItemId;
        [WritableValue]
        [DataMember]
        public string ExecutionItemId { get => executionItemId; set => executionItemId = value; }

        private RuleSetExecutionType executionType;
        [WritableValue]
        [DataMember]
        public RuleSetExecutionType ExecutionType { get => executionType; set => executionType = value; }

        [WritableValue]
        [DataMember]
        public string[] Tags { get; set; }

        [WritableValue]
        [DataMember]
        public string Path { get; set; }

        [WritableValue]
        [DataMember]
        public DataPair[] FlowConstantParameters { get; set; }
    }
}
