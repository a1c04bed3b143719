/*
 * ORM entity recording one repository action on a module: the branch and revision, when it
 * happened, the action name and message, and the acting user's email. The primary key is a string
 * Id.
 */
using TorveNor.Data.ORMapper;
using System;

namespace Decisions.DesignerRepository.Client.Service
{
    [ORMEntity]
    public class RepositoryActionsLog : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string Id {get; set;}
        [ORMField]
        public string ModuleName { get; set; }
        [ORMField]
        public string BranchName { get; set; }
        [ORMField]
        public string RevisionId { get; set; }
        [ORMField]
        public DateTime? Date { get; set; }
        [ORMField]
        public string Action { get; set; }
        [ORMField]
        public string Message { get; set; }
        [ORMField]
        public string UserEmail { get; set; }
    }
}
