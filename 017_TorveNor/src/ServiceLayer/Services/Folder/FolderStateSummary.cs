/*
 * Extends FolderSummary with a serializable state name, so a folder summary can also carry the
 * name of a state.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FolderStateSummary : FolderSummary
    {
        private string stateName;

        [DataMember]
        public string StateName
        {
            get { return stateName; }
            set { stateName = value; }
        }
    }
}
