using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Tells the client that a standalone form has been launched and the content of the form
    /// </summary>
    [DataContract]
    [Writable]
    public class StandAloneFormInstruction : NextFormInSessionInstruction
    {
        /// <summary>
        /// ExecutionData is not marked WritableValue, unlike most fields in these instructions.
        /// </summary>
        public StandAloneFormInstruction()
        {
        }

        /// <summary>
        /// Execution form data.
        /// </summary>
        /// <value>
        /// The execution data.
        /// </value>
        [DataMember]
        public FormExecutionData ExecutionData { get; set; }
    }
}
