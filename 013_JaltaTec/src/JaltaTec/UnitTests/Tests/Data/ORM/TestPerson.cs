using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    /// <summary>
    /// Person entity of the basic data layer tests, stored in "test_person" (the tests query its
    /// "name" column directly). Id is given by Store when not set.
    /// </summary>
    [ORMEntity("test_person")]
    public class TestPerson : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        private string id;

        [ORMField]
        private string name;

        [ORMField]
        private int age;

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

        public int Age
        {
            get { return age; }
            set { age = value; }
        }
    }
}
