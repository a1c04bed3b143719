using System;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services
{
	///-------------------------------------------------------------------------
	/// <summary>This is the definition of the Favorite ORM entity.</summary>
	/// <remarks>
	/// This class is part of the ORMapper and was generated using the ORM entity
	/// generation tool. It represents the ORM entity data model for the table: favorite
	/// </remarks>
	///-------------------------------------------------------------------------
	
	[Exportable]
	[Writable]
	[ORMEntity("favorite")]
	public class Favorite : BaseORMEntityWithLogicalDelete
	{
        #region Constructors

        ///-------------------------------------------------------------------------
        /// <summary>
        /// Empty contructor.
        /// </summary>
        ///-------------------------------------------------------------------------
        public Favorite()
		{
		}

        ///-------------------------------------------------------------------------
        /// <summary>
        /// A constructor that is used to create a favorite folder object.
        /// </summary>
        /// <param name="userId">The unique id of the user.</param>
        /// <param name="folderId">The unique id of the folder.</param>
        ///-------------------------------------------------------------------------
        public Favorite(string userId, string folderId)
        {
            // A favourite must always point at something, so the reference id is required; the
            // user id is not checked and may be null.
            if (folderId == null)
                throw new ArgumentNullException(nameof(folderId));

            userid = userId;
            referenceId = folderId;
            
        }

        #endregion

        #region properties

        ///-------------------------------------------------------------------------
        /// <summary>
        /// A unique identifier for the favorite item.
        /// </summary>
        /// <schemaType name="id">
        /// <dataType>system.string</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;

        /// <summary>
        /// The key is exposed for data contracts but hidden from the property editor.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string Id { get { return id; } set { id = value; } }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// The id of the user.
        /// </summary>
        /// <schemaType name="user_id">
        /// <dataType>system.string</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        
        [ORMField("user_id", typeof(KeyFieldConverter))]
        [WritableValue]
        private string userid;

        /// <summary>
        /// Owner of the favourite; favourites are stored per user.
        /// </summary>
        public string UserId
        {
            get { return userid; }
            set { userid = value; }
        }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// The original id of the object.
        /// </summary>
        /// <schemaType name="reference_id">
        /// <dataType>system.string</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        
        [ORMField("reference_id", typeof(KeyFieldConverter))]
        [WritableValue]
        private string referenceId;

        /// <summary>
        /// Id of the item the favourite points at, set from the folder id passed to the
        /// constructor.
        /// </summary>
        public string ReferenceId
        {
            get { return referenceId; }
            set { referenceId = value; }
        }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// string that hold the fullname for reference_id. used to load the item in the dashboard
        /// </summary>
        /// <schemaType name="reference_type">
        /// <dataType>system.string</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        [ORMField("reference_type", typeof(KeyFieldConverter))]
        [WritableValue]
        private string _referenceIdType;
        /// <summary>
        /// Full type name of the referenced item, needed to load the item without first looking up
        /// its type.
        /// </summary>
        public string ReferenceIdType
        {
            get { return _referenceIdType; }
            set { _referenceIdType = value; }
        }

        ///-------------------------------------------------------------------------
        /// <summary>
        /// Flag to determine if favorite is a file or a folder.
        /// </summary>
        /// <schemaType name="type_of_favorite">
        /// <dataType>system.string</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        [ORMField("type_of_favorite")]
        [WritableValue]
        private FavoriteReferenceType typeOfFavorite;
        /// <summary>
        /// Tells whether the reference is a folder or another kind of item.
        /// </summary>
        public FavoriteReferenceType TypeOfFavorite
        {
            get { return typeOfFavorite; }
            set { typeOfFavorite = value; }
        }


        ///-------------------------------------------------------------------------
        /// <summary>
        /// A name set by the user to override the name of the list item.
        /// </summary>
        ///-------------------------------------------------------------------------
        [ORMField()]
        [WritableValue]
        private string overrideName;

        /// <summary>
        /// When set, shown instead of the referenced item's own name.
        /// </summary>
        public string OverrideName
        {
            get { return overrideName; }
            set { overrideName = value; }
        }
        
        ///-------------------------------------------------------------------------
        /// <summary>
        /// A counter to determine the display order to use when displaying the list of favorites.
        /// </summary>
        /// <schemaType name="order_num">
        /// <dataType>Integer</dataType>
        /// </schemaType>
        ///-------------------------------------------------------------------------
        [ORMField()]
        [WritableValue]
        private int orderNum;

        /// <summary>
        /// Favourites are displayed in ascending order of this number.
        /// </summary>
        public int OrderNum
        {
            get { return orderNum; }
            set { orderNum = value; }
        }

        /// <summary>
        /// Controls whether the favourite appears in mobile views; it defaults to false.
        /// </summary>
        [ORMField()]
        [WritableValue]
        private bool showOnMobile;
        /// <summary>
        /// Stored alongside the other fields so the setting persists per favourite.
        /// </summary>
        public bool ShowOnMobile { get { return showOnMobile; } set { showOnMobile = value; } }

        /// <summary>
        /// Not stored.
        /// </summary>
        internal FavoriteType FavoriteType { get; set; }
        #endregion
    }
}
