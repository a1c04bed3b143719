/*
 * Maps a user's link to a folder onto the favorite_folder table through the ORM attributes. Each
 * field with an ORM attribute is stored in a column, and user_id and folder_id are also declared
 * together in an index. Instances are built either empty or from a user id and a folder id.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services
{
    [ORMEntity("favorite_folder")]
    [ORMTableIndex("favorite_folder_index", new string[] { "user_id", "folder_id" }, true)]
    public class FavoriteFolder : BaseORMEntity
    {
        // Primary key. Neither constructor assigns it, so it stays null until set through Id.
        [ORMPrimaryKeyField]
        string id;
        [PropertyHidden]
        [DataMember]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        // Stored in the user_id column through KeyFieldConverter. The two-argument constructor
        // accepts null here without checking.
        [ORMField("user_id", typeof(KeyFieldConverter))]
        string userid;
        public string UserId
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value;
            }
        }

        [ORMField("folder_id", typeof(KeyFieldConverter))]
        string folderid;
        public string FolderId
        {
            get
            {
                return folderid;
            }
            set
            {
                folderid = value;
            }
        }

        [ORMField]
        string overrideName;
        public string OverrideName
        {
            get
            {
                return overrideName;
            }
            set
            {
                overrideName = value;
            }
        }

        public FavoriteFolder()
        {

        }

        // Rejects only a null folderId, so an empty string still passes. Id and OverrideName are
        // left null.
        public FavoriteFolder(string userId, string folderId)
        {
            if (folderId == null)
                throw new ArgumentNullException("folderId");

            this.userid = userId;
            this.folderid = folderId;
        }
    }
}
