/*
 * Defines two data contracts that share an Id and HandlerId pair: RuleRunInfo carries input data
 * pairs, and RuleOrFlowReturn carries result pairs with an exception flag and message.
 */
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class RuleOrFlowReturn
    {
        private string id;

        [DataMember()]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string handlerId;

        [DataMember()]
        public string HandlerId
        {
            get { return handlerId; }
            set { handlerId = value; }
        }
        /// <summary>
        /// Results may be null; the getter returns the stored array itself, so changes to its
        /// elements are seen by every holder of this object.
        /// </summary>
        private DataPair[] results;

        [DataMember()]
        public DataPair[] Results
        {
            get { return results; }
            set { results = value; }
        }
        /// <summary>
        /// Nothing ties this flag to ExceptionMessage or Results; callers set each one separately.
        /// </summary>
        private bool endedInException;

        [DataMember()]
        public bool EndedInException
        {
            get { return endedInException; }
            set { endedInException = value; }
        }
        private string exceptionMessage;

        [DataMember()]
        public string ExceptionMessage
        {
            get { return exceptionMessage; }
            set { exceptionMessage = value; }
        }
    }

    [DataContract]
    public class RuleRunInfo
    {
        private string id;

        [DataMember()]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string handlerId;

        [DataMember()]
        public string HandlerId
        {
            get { return handlerId; }
            set { handlerId = value; }
        }
        private DataPair[] inputData;

        [DataMember()]
        public DataPair[] InputData
        {
            get { return inputData; }
            set { inputData = value; }
        }
        /// <summary>
        /// Internal and without DataMember, so data contract serialization skips it; a deserialized
        /// RuleRunInfo has null here until code in this assembly assigns a handler.
        /// </summary>
        internal IFormRuleHandler RuleHandler { get; set; }
    }
}
