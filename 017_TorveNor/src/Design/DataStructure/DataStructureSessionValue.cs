/*
 * Property bag describing a data structure in a design session, including its members, the ids of
 * the sessions it owns, an issue count and its enum values.
 */
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.DataStructure
{
    public class DataStructureSessionValue
    {
        public string ContextId { get; set; }
        
        public string SessionId { get; set; }

        public string Name { get; set; } 
        
        public string NameSpace { get; set; }
        
        public bool CanChangeName { get; set; }
        
        public bool HasValidationIssues { get; set; }

        public DataMemberSessionValue[] DataMembers { get; set; }

        public string[] OwnedSessions { get; set; }

        /// <summary>
        /// A count, unlike the issue array in DataStructureSessionInfo.
        /// </summary>
        public int Issues { get; set; }

        public EnumValue[] Values { get; set; }

    }
}
