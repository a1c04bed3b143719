/*
 * ORM-mapped folder entity for the service tests. It has a string primary key and a name behind
 * plain properties and offers no actions to any user.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Services
{
    /// <summary>
    /// Folder entity that AddressExtensionEntity extends.
    /// </summary>
    [ORMEntity]
    public class PersonTestFolderEntity : AbstractFolderEntity
    {
        /// <summary>
        /// The ORM primary key. Id reads and writes it directly, with no checks.
        /// </summary>
        [ORMPrimaryKeyField]
        private string id;

        /// <summary>
        /// Mapped by the ORM as an ordinary field and exposed through Name.
        /// </summary>
        [ORMField]
        private string name;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Ignores both arguments and returns a new empty array on every call, never null.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[0];
        }
    }
}
