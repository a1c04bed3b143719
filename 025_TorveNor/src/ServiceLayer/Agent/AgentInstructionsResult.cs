using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// A result from an Agent Step which has a list of data mappings on it.  While in reality this information
    /// will just serve as the return value of the methods, this class is useful for being constructed when making
    /// agent results in a more flexible way.  It's meant primarily for client usage.
    /// </summary>
    [DataContract]
    public class AgentInstructionsResult
    {
        /// <summary>
        /// Data stays null until it is set, so clients building a result should assign an array,
        /// even an empty one.
        /// </summary>
        private DataPair[] data;

        [DataMember]
        public DataPair[] Data
        {
            get { return this.data; }
            set { this.data = value; }
        }
    }
}
