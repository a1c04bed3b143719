/*
 * Carries a single message string, marked as a data contract so serializers can include it.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
    [DataContract]
    public class UnitTestBreak
    {
        public UnitTestBreak(string message)
        {
            BreakMessage = message;
        }

        [DataMember]
        public string BreakMessage { get; set; }
    }
}
