/*
 * Serializable data contract that groups assignees by kind: account e-mails, group names, folder
 * rights and role ids. Its constructor starts every array empty, so an instance built with new
 * never holds null arrays.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    [DataContract]
    public class AssigneesHolder
    {
        [DataMember] 
        public string[] EmailsAccounts { get; set; }
        [DataMember]
        public string[] NamesGroups { get; set; }
        [DataMember]
        public AssignmentFolderRights[] FolderRights { get; set; }
        [DataMember]
        public string[] IdsRoles { get; set; }
        public AssigneesHolder()
        {
            EmailsAccounts = new string[] { };
            NamesGroups = new string[] { };
            FolderRights = new AssignmentFolderRights[] { };
            IdsRoles = new string[] { };
        }
    }
}
