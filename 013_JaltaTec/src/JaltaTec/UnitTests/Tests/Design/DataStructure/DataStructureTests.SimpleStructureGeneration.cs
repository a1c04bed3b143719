/**************************
 * Data Structure Tests *
 *************************/

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using NUnit.Framework;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;


namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        #region Heuristic tests

        /// <summary>
        /// Builds a two-member simple data structure from scratch and checks that the service
        /// stores it and generates a matching CLR type. The flow is: remove leftovers, add, reload,
        /// assert the stored fields, resolve the type, check each member's property, then remove
        /// everything again. The opening cleanup means a rerun starts from an empty state even if
        /// an earlier run stopped before reaching its own cleanup at the end.
        /// </summary>
        public void TestSimpleDataStructureIsGenerated()
        {
            // The same name is used by the regeneration and nullable tests, so those tests all
            // create and delete the same stored structure and table.
            string name = "TmpTest_SimpleData";

            // Remove the data structure if already exists.
            SimpleDataStructure exDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // The lookup above is cast with as, so a structure stored under this name that is not
            // a SimpleDataStructure gives null here and is left in place.
            if (exDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                );

            // Remove the data type table if already exists
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)
                );

            // Remove the data data structure table if already exists
            string dsTable = ORMEntityAttribute.GetTableNameFromTypeName(name);
            // dsTable is computed the same way as the table name in the previous step, from the
            // type name alone.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dsTable))
            {
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), dsTable
                );
            }

            // IsAddMode is set to true and the structure is placed in the unit-tests folder. Each
            // member's RelatedToDataType is a CLR full name, for example "System.String" for text1
            // and "System.Int32" for number1.
            SimpleDataStructure ds = new SimpleDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = name,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // RelationshipName is the property name that the later GetProperty check
                        // looks up on the generated type.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName,
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName,
                    },
                }
            };

            // Create the data structure
            DataStructureService.Instance.AddDataStructure(
                UserContextHolder.GetCurrent(), ds
            );

            // Load the data structure
            SimpleDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // Test the data structure
            FrameworkUnitTestAssertion.AssertNotNull(dataStructure, "The data structure is not found");
            // Name and namespace are compared with the inputs, so a lookup that returned a
            // different structure fails here.
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == name, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two is the number of members passed in at creation.
            FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // Test the data structure type
            Type type = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
            // The type is resolved from the reloaded structure's DataTypeFullName rather than from
            // the local name. This exercises the full name the service stored.
            FrameworkUnitTestAssertion.AssertNotNull(type, "The data type is not available");
            // The loop walks the reloaded Children, not ds.Children. Each stored member must map
            // to a public property whose name matches exactly, since GetProperty(string) is
            // case-sensitive.
            foreach (DefinedDataTypeDataMember expDataMember in dataStructure.Children)
            {
                PropertyInfo prop = type.GetProperty(expDataMember.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have a property '" + expDataMember.RelationshipName + " '");
            }

            // Remove the data structure
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) != null)
            {
                // The structure is removed only after the checks have passed. The existence check
                // avoids calling remove on a name the service no longer holds.
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                );
            }

            // Remove the data data structure table if already exists
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructure.DataTypeName)))
            {
                // dataStructure.DataTypeName was asserted equal to name above, so this targets the
                // same table the setup cleared.
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructure.DataTypeName)
                );
            }
        }

        /// <summary>
        /// Creates the same two-member structure as the generation test, then replaces its members
        /// and updates it in place. The test then checks that a reload reports the new members and
        /// that the freshly resolved type exposes a property for each of them. The setup and
        /// teardown repeat the generation test, with the same name and the same table.
        /// </summary>
        public void TestSimpleDataStructureIsReGenerated()
        {
            // The same name as the generation test, so the two must not run at the same time
            // against one database.
            string name = "TmpTest_SimpleData";

            // Remove the data structure if already exists.
            SimpleDataStructure exDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // As in the generation test, a non-simple structure under this name is not removed,
            // because the as-cast yields null.
            if (exDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                );

            // Remove the data type table if already exists
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)
                );

            // Remove the data data structure table if already exists
            string dsTable = ORMEntityAttribute.GetTableNameFromTypeName(name);
            // The same table name as the step above.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dsTable))
            {
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), dsTable
                );
            }

            // The initial shape: text1 as string and number1 as int. It is later replaced with
            // three different members.
            SimpleDataStructure ds = new SimpleDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = name,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // These first names differ from the replacement names, so the later
                        // property checks can only pass if the regenerated type carries the new
                        // members.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName,
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName,
                    },
                }
            };

            // Create the data structure
            DataStructureService.Instance.AddDataStructure(
                UserContextHolder.GetCurrent(), ds
            );

            // Load the data structure
            SimpleDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // Test the data structure
            FrameworkUnitTestAssertion.AssertNotNull(dataStructure, "The data structure is not found");
            // The first round of assertions confirms that the initial creation worked before the
            // update is attempted.
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == name, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // The initial shape has two members.
            FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // Test the data structure type
            Type type = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
            // The not-null check here is written as a boolean assertion rather than AssertNotNull.
            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
            // The loop checks the initial property names, text1 and number1.
            foreach (DefinedDataTypeDataMember expDataMember in dataStructure.Children)
            {
                // GetProperty returns null for a missing public property, which the next line
                // turns into a test failure.
                PropertyInfo prop = type.GetProperty(expDataMember.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have a property '" + expDataMember.RelationshipName + " '");
            }

            // Change the data structure
            dataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember()
                {
                    // All three replacement names are new (text2, number2, date2), and a DateTime
                    // member is added, so the count goes from 2 to 3.
                    RelationshipName = "text2",
                    RelatedToDataType = typeof(string).FullName,
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "number2",
                    RelatedToDataType = typeof(int).FullName,
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "date2",
                    RelatedToDataType = typeof(DateTime).FullName,
                }
            };

            // The loaded instance itself is sent back with only Children replaced, so its name and
            // namespace stay as stored.
            DataStructureService.Instance.UpdateDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            // Load the data structure
            SimpleDataStructure newDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // Test the data structure
            FrameworkUnitTestAssertion.AssertNotNull(newDataStructure, "The changed data structure is not found");
            // The update must not change identity: the reload by the same name and namespace must
            // still match.
            FrameworkUnitTestAssertion.Assert(newDataStructure.DataTypeName == name, "The changed data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(newDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The changed data structure has a wrong namespace");
            // Three is the count of the replacement members.
            FrameworkUnitTestAssertion.Assert(newDataStructure.Children.Length == 3, "The changed data structure has a wrong number of properties");

            // Test the data structure type
            Type newType = TypeUtilities.FindTypeByFullName(newDataStructure.DataTypeFullName, true);
            // As before, a missing type fails here, before the property loop dereferences newType.
            FrameworkUnitTestAssertion.Assert(newType != null, "The changed data type is not available");
            // Only the new names are checked. Whether text1 or number1 still exist on the new type
            // is not asserted.
            foreach (DefinedDataTypeDataMember expDataMember in newDataStructure.Children)
            {
                // A missing replacement property gives null and fails the next assertion.
                PropertyInfo prop = newType.GetProperty(expDataMember.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The changed data type does not have a property '" + expDataMember.RelationshipName + " '");
            }

            // Remove the data structure
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) != null)
            {
                // Teardown mirrors the generation test, removing the structure only if the service
                // still finds it.
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                );
            }

            // Remove the data data structure table if already exists
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructure.DataTypeName)))
            {
                // The name comes from the first loaded instance, which was asserted equal to name.
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructure.DataTypeName)
                );
            }
        }

        /// <summary>
        /// Checks a structure named UnitTestsSimpleData that this test neither creates nor removes,
        /// so it must already exist in TEST_NAMESPACE when the test runs. It asserts four members
        /// and checks the exact CLR type of each expected property on the resolved type.
        /// </summary>
        public void TestSimpleDataStructureIsImported()
        {
            // This name has no TmpTest_ prefix and is not cleaned up here, unlike the other tests.
            string name = "UnitTestsSimpleData";

            // Maps each expected property name to its exact CLR type. The comparison below uses
            // ==, so a property generated as Nullable<int> would fail the number1 entry, because
            // typeof(int?) is not typeof(int).
            var expProperties = new Dictionary<string, Type>()
            {
                { "text1", typeof(string) },
                { "number1", typeof(int) },
                { "date1", typeof(DateTime) },
                { "logical1", typeof(System.Boolean) },
            };

            // Load the data structure
            SimpleDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // Test the data structure
            FrameworkUnitTestAssertion.AssertNotNull(dataStructure, "The data structure is not found");
            // Name and namespace must match the lookup keys.
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == name, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Four matches the number of dictionary entries.
            FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == 4, "The data structure has a wrong number of properties");

            // Test the data structure type
            Type type = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
            // A null type here stops the test before type.GetProperties() is called.
            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
            // GetProperties() with no arguments returns only public properties, so the expected
            // members must be generated as public properties.
            PropertyInfo[] typeProperties = type.GetProperties();

            // Iteration is over the expected names, so extra properties on the type, such as ones
            // the generator adds, do not fail the test.
            foreach (var expProp in expProperties)
            {
                // FirstOrDefault with an exact, case-sensitive name match gives null when the
                // property is absent.
                PropertyInfo prop = typeProperties.FirstOrDefault(p => p.Name == expProp.Key);
                // The name is passed as a format argument for the {0} placeholder in the message.
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have an expected property '{0}'", expProp.Key);
                // Reference equality on Type objects: the generated property type must be exactly
                // string, int, DateTime or bool, as listed.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType == expProp.Value, "The data type has a property '{0}' with a wrong type", expProp.Key);
            }
        }

        /// <summary>
        /// Creates a one-member structure whose int member allows null, then checks that the
        /// generated property is a nullable wrapper around Int32. The checks sit in try/finally, so
        /// the structure and its table are removed even when creation, lookup or an assertion
        /// throws.
        /// </summary>
        public void TestSimpleDataStructureWithNullableMembers()
        {
            // This reuses the shared temporary name, so it collides with the generation and
            // regeneration tests if they run concurrently.
            string name = "TmpTest_SimpleData";

            // Remove the data structure if already exists.
            SimpleDataStructure exDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
            ) as SimpleDataStructure;

            // A non-simple structure under this name is skipped here, as in the other tests.
            if (exDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                );

            // Remove the data type table if already exists
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)
                );

            // Remove the data data structure table if already exists
            string dsTable = ORMEntityAttribute.GetTableNameFromTypeName(name);
            // dsTable is also reused in the finally block for the teardown table check.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dsTable))
            {
                // A table left from an earlier run is dropped before the structure is added again.
                DatabaseDriver.DeleteTable(
                    Settings.GetSettings().GetDatabaseConnectionString(), dsTable
                );
            }

            // The only member: number1 as Int32 with AllowNull set to true.
            var members = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "number1",
                    AllowNull = true,
                    RelatedToDataType = typeof(int).FullName,
                }
            };

            // This is the same structure setup as the other tests except for the single nullable
            // member.
            SimpleDataStructure ds = new SimpleDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = name,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = members
            };

            // Setup happens before try, so failures during setup skip the finally teardown; only
            // the steps from AddDataStructure on are covered.
            try
            {
                // Create the data structure
                DataStructureService.Instance.AddDataStructure(
                    UserContextHolder.GetCurrent(), ds
                );

                // Load the data structure
                SimpleDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                    UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                ) as SimpleDataStructure;

                // Test the data structure
                FrameworkUnitTestAssertion.AssertNotNull(dataStructure, "The data structure is not found");
                // These are the same identity checks as the other tests, now inside try.
                FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == name, "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                // The expected count comes from ds.Children, which is 1 here, instead of a
                // literal.
                FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == ds.Children.Length, "The data structure has a wrong number of properties");

                // Test the data structure type
                Type type = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
                // A missing type fails here before GetProperty is called on it.
                FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
                // Only number1 is checked, because it is the single member.
                PropertyInfo prop = type.GetProperty("number1");
                // A missing property fails here, before PropertyType is read on the next line.
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have a property 'number1'");
                // Together with the next check, this expects number1 to be generated as a nullable
                // wrapper whose inner type is Int32, that is int? in C#, rather than plain int.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
                // Checking nullability separately means a plain int property, whose inner type
                // could also be Int32, still fails the test.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType.IsNullable(), "The property type is not nullable");
            }
            finally
            {
                // Remove the data structure
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                        UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                ) != null)
                {
                    // This runs in finally, so the structure is removed whether or not the
                    // assertions above passed.
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(
                        UserContextHolder.GetCurrent(), TEST_NAMESPACE, name
                    );
                }

                // Remove the data data structure table if already exists
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dsTable))
                {
                    // The table is dropped last, after the structure record, using the dsTable
                    // name computed during setup.
                    DatabaseDriver.DeleteTable(
                        Settings.GetSettings().GetDatabaseConnectionString(), dsTable
                    );
                }
            }
        }

        #endregion
    }
}
