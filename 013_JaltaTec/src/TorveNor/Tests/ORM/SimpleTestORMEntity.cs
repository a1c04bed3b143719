using TorveNor.Data.ORMapper;

namespace TorveNor.Tests.ORM
{
    /// <summary>
    /// Entity of the transaction rollback test: UniqueField has a unique index, so storing a value
    /// another row holds fails.
    /// </summary>
    [ORMEntity("simple_test_orm_entity")]
    public class SimpleTestORMEntity : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string name;

        [ORMField]
        [ORMFieldIndex("simple_test_unique_field_idx", true)]
        private string uniqueField;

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

        public string UniqueField
        {
            get { return uniqueField; }
            set { uniqueField = value; }
        }
    }
}
