using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
    /// <summary>
    /// Extra data for initializing debugging. 
    /// This is used for when there is a new process initialized (when you click on run diagnostics button in the designer)
    /// </summary>
    [DataContract]
    public class InitializeDebugStartData
    {
        
        /// <summary>
        /// When true this means 'Remember run to recents' for running the process is checked.
        /// </summary>
        [DataMember]
        public bool ShowRememberToRecents { get; set; }
    }
}
