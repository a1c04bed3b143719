using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;

namespace Decisions.DesignerRepository
{
    /// <summary>
    /// A check-in (or, with IsTag, a tag) of a branch, stored in the branch folder. While a commit
    /// runs, the resources it touches are tracked in Resources; their paths are stored with the
    /// check-in, one per line, so GetResources still lists them once the commit is done.
    /// </summary>
    [DataContract]
    public class RepositoryCheckin : AbstractRepositoryActivity
    {
        [ORMField]
        private string revisionId;

        [ORMField]
        private bool isTag;

        [ORMField(typeof(TextFieldConverter))]
        private string notes;

        [ORMField(typeof(EnumFieldConverter))]
        private RepositoryState repositoryState;

        [ORMField(typeof(TextFieldConverter))]
        private string resources;

        private List<ResourceDescription> trackedResources = new List<ResourceDescription>();

        [DataMember]
        public string RevisionId
        {
            get { return revisionId; }
            set { revisionId = value; }
        }

        [DataMember]
        public bool IsTag
        {
            get { return isTag; }
            set { isTag = value; }
        }

        [DataMember]
        public string Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        [DataMember]
        public RepositoryState RepositoryState
        {
            get { return repositoryState; }
            set { repositoryState = value; }
        }

        /// <summary>
        /// The resources tracked by this check-in in this process; not stored.
        /// </summary>
        public ResourceDescription[] Resources
        {
            get { return trackedResources.ToArray(); }
        }

        public void TrackResource(ResourceDescription resource)
        {
            trackedResources.Add(resource);
            string line = string.IsNullOrEmpty(resource.ResourcePath) ? resource.ResourceName : resource.ResourcePath + "/" + resource.ResourceName;
            resources = string.IsNullOrEmpty(resources) ? line : resources + "\n" + line;
        }

        /// <summary>
        /// The stored list of the resources of this check-in, one path per line.
        /// </summary>
        public string GetResources()
        {
            return resources ?? string.Empty;
        }
    }
}
