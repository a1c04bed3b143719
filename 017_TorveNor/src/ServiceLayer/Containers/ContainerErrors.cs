/*
 * Holds one error record (flow id, work queue name, error type, message, trace and time) as a data
 * contract. All six properties carry DataMember, so each one takes part in data-contract
 * serialization, and every setter stores its value as given, with no checks or defaults.
 */
namespace TorveNor.ServiceLayer.Containers
{
    [System.Runtime.Serialization.DataContract]
    public class ContainerErrors
    {
        /// <summary>
        /// Each string field starts as null and stays null until its setter runs, so readers of
        /// this object must expect null for any member that was not set.
        /// </summary>
        private string flowId;
        [System.Runtime.Serialization.DataMember]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                flowId = value;
            }
        }
        
        private string workQueueName;
        [System.Runtime.Serialization.DataMember]
        public string WorkQueueName
        {
            get
            {
                return workQueueName;
            }
            set
            {
                workQueueName = value;
            }
        }
        
        private string errorType;
        [System.Runtime.Serialization.DataMember]
        public string ErrorType
        {
            get
            {
                return errorType;
            }
            set
            {
                errorType = value;
            }
        }
        
        private string errorMessage;
        [System.Runtime.Serialization.DataMember]
        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
            }
        }

        private string errorTrace;
        [System.Runtime.Serialization.DataMember]
        public string ErrorTrace
        {
            get
            {
                return errorTrace;
            }
            set
            {
                errorTrace = value;
            }
        }

        /// <summary>
        /// DateTime is a value type, so if this is never set it holds DateTime.MinValue rather than
        /// null.
        /// </summary>
        private System.DateTime errorDateTime;
        [System.Runtime.Serialization.DataMember]
        public System.DateTime ErrorDateTime
        {
            get
            {
                return errorDateTime;
            }
            set
            {
                errorDateTime = value;
            }
        }
    }
}
