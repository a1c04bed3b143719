/*
 * Holds one stored favorite marking for an action, keyed by the action's category and name and the
 * runtime type name of the entity it was set on. It can be narrowed to a subtype and to one user
 * account, and can carry a replacement display name. ActionFavoriteHandler fills these properties,
 * stores them through DynamicORM and later reads them back from EntityCache to flag matching
 * actions.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [ORMEntity]
    public class ActionFavorite : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;
        [ORMField]
        private string actionCategory;
        [ORMField]
        private string actionName;
        /// <summary>
        /// Subtype string: a folder behavior type, an element behavior type or fallback element
        /// kind name, or an extension data type name. Empty means the favorite matches any subtype.
        /// </summary>
        [ORMField]
        private string _subType;
        [ORMField]
        private string entityType;
        /// <summary>
        /// Set when a per-subtype favorite was requested, even if no subtype was found; the
        /// handler's matching reads SubType, not this flag.
        /// </summary>
        [ORMField]
        private bool forSubType;
        /// <summary>
        /// Null or empty makes the favorite shared by all users; otherwise it is the account ID of
        /// the user who added it.
        /// </summary>
        [ORMField]
        private string userId;
        /// <summary>
        /// When non-empty, it replaces the action's Name once the favorite is applied.
        /// </summary>
        [ORMField]
        private string overrideName;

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


        public string ActionCategory
        {
            get
            {
                return actionCategory;
            }
            set
            {
                actionCategory = value;
            }
        }

        public string ActionName
        {
            get
            {
                return actionName;
            }
            set
            {
                actionName = value;
            }
        }


        public string SubType
        {
            get
            {
                return _subType;
            }
            set
            {
                _subType = value;
            }
        }

        public string EntityType
        {
            get
            {
                return entityType;
            }
            set
            {
                entityType = value;
            }
        }

        public bool ForSubType
        {
            get
            {
                return forSubType;
            }
            set
            {
                forSubType = value;
            }
        }

        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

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

    }
}
