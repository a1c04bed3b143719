/*
 * Folder entity that records a resource deletion in a given revision. RepositoryResource reads
 * these markers from a resource folder, and when the newest completed check-in it finds matches
 * one, it reports the resource as Deleted with that revision. TypeName and Id identify the deleted
 * resource.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
namespace Decisions.DesignerRepository
{
    public class RepositoryResourceDelete : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key of this marker record.
        /// </summary>
        [ORMPrimaryKeyField]
        private string resourceDeletedId;

        [ORMField]
        private string revisionId;

        [ORMField]
        private string typeName;

        [ORMField(typeof(KeyFieldConverter))]
        private string id;

        public string ResourceDeletedId
        {
            get { return resourceDeletedId; }
            set { resourceDeletedId = value; }
        }

        public string RevisionId
        {
            get { return revisionId; }
            set { revisionId = value; }
        }

        public string TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
    }
}
