/*
 * Carries one favorite across a serialization boundary as a data contract. Every property is
 * marked DataMember, and the copy constructor fills it from a Favorite.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [DataContract]
    public class FavoriteReturn
    {
        private string _referenceId;
        private string referenceIdType;
        private string name;
        private int orderNum;
        private FavoriteReferenceType typeOfFavorite;
        private bool showOnMobile;

        public FavoriteReturn()
        {

        }

        /// <summary>
        /// Copies six values plus FavoriteType from fav, taking the display name from
        /// fav.OverrideName. IsPinned is not set here, so it stays false. A null fav throws
        /// NullReferenceException on the first read.
        /// </summary>
        public FavoriteReturn(Favorite fav)
        {
            this.ReferenceId = fav.ReferenceId;
            this.Name = fav.OverrideName;
            this.TypeOfFavorite = fav.TypeOfFavorite;
            this.OrderNum = fav.OrderNum;
            this.ShowOnMobile = fav.ShowOnMobile;
            this.ReferenceIdType = fav.ReferenceIdType;
            this.FavoriteType = fav.FavoriteType;
        }

        [DataMember]
        public string ReferenceId { get { return _referenceId; } set { _referenceId = value; } }
        [DataMember]
        public string ReferenceIdType { get { return referenceIdType; } set { referenceIdType = value; } }
        [DataMember]
        public FavoriteReferenceType TypeOfFavorite { get { return typeOfFavorite; } set { typeOfFavorite = value; } }
        [DataMember]
        public string Name { get { return name; } set { name = value; } }
        [DataMember]
        public int OrderNum { get { return orderNum; } set { orderNum = value; } }
        [DataMember]
        public FavoriteType FavoriteType { get; set; }
        [DataMember]
        public bool ShowOnMobile { get { return showOnMobile; } set { showOnMobile = value; } }

        /// <summary>
        /// Pinned state is serialized like the other properties but is only set through this
        /// setter, never by either constructor.
        /// </summary>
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

        private bool isPinned;
    }
}
