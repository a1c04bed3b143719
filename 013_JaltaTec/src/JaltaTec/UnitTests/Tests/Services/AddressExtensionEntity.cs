/*
 * Declares a non-user-settable extension holding one ORM-mapped Address string, attached to
 * PersonTestFolderEntity through ExtensionForType.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Tests.Services
{
    [ExtensionForType(typeof(PersonTestFolderEntity))]
    public class AddressExtensionEntity : AbstractEntityExtensionData
    {
        public override bool IsUserSettable
        {
            get { return false; }
        }

        [ORMField]
        public string Address { get; set; }
    }
}
