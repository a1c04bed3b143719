/*
 * This data contract describes one favorite: the id it refers to, its name, whether it is pinned
 * and what kind of item it is. Each property simply reads or writes its backing field, with no
 * checks.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [DataContract]
    public class FavoriteReturn
    {
        private string _referenceId;
        private string name;
        private bool isPinned;
        private FavoriteReferenceType typeOfFavorite;
        [DataMember]
        public string ReferenceId
        {
            get
            {
                return _referenceId;
            }
            set
            {
                _referenceId = value;
            }
        }

        /// <summary>
        /// This is FavoriteReferenceType.None, the enum's zero value, when it is never set or when
        /// serialized data leaves it out.
        /// </summary>
        [DataMember]
        public FavoriteReferenceType TypeOfFavorite
        {
            get
            {
                return typeOfFavorite;
            }
            set
            {
                typeOfFavorite = value;
            }
        }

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
    }
}
