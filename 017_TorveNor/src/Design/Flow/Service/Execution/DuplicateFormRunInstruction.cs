/*
 * Execution-state instruction whose only payload is a serialized message string; the parameterless
 * constructor leaves Message null until a serializer or caller sets it.
 */
namespace TorveNor.Design.Flow.Service.Execution
{
    [System.Runtime.Serialization.DataContract]
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class DuplicateFormRunInstruction : FlowExecutionStateInstruction
    {
        private string _message;

        public DuplicateFormRunInstruction()
        { }

        public DuplicateFormRunInstruction(string message)
        {
            this._message = message;
        }

        [System.Runtime.Serialization.DataMember]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
    }
}
