/*
 * Carries one favorite folder back to callers as a data contract: a folder id, a display name and
 * whether it is pinned. Every property is marked as a data member, so all three are serialized.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [DataContract]
    public class FavoriteFolderReturn
    {
        string folderId;
        [DataMember]
        public string FolderId
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        string name;
        [DataMember]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Defaults to false when never set.
        /// </summary>
        bool isPinned;
        [DataMember]
        public bool IsPinned
        {
            get
            {
                return isPinned;
            }
            set
            {
                isPinned = value;
            }
        }

        public FavoriteFolderReturn()
        {
        }
    }
}
