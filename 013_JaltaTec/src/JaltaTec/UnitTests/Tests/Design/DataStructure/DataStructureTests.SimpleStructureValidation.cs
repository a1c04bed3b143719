/*
 * Exercises creation and validation of simple data structures against a live store and database.
 * Every test follows one sequence: look up and remove any structure with the same namespace and
 * name, drop its table if one exists, build a new SimpleDataStructure with member definitions,
 * save it, assert on the result, then remove the structure and drop its table again. The first
 * test saves through Store and checks the validation outcome. The other three save through
 * DataStructureService.AddDataStructure and reload the definition by namespace and name. Three
 * tests reuse the name "TmpTest_SimpleData", so each depends on its own opening cleanup to start
 * from an empty slot.
 */
using System;
using System.Linq;
using System.Web;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using NUnit.Framework.Internal;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure {
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest {

        /// <summary>
        /// Checks that a type name over the allowed length makes Store mark the structure INVALID
        /// and record the type-name-too-long validation reason, rather than saving a valid
        /// definition.
        /// </summary>
        public void TestSimpleDataStructureWithTooLongTypeName() {

            // The name only has to be long enough to fail the type name length rule. Its
            // characters carry no meaning, and the "TmpTest_" prefix matches the other temporary
            // test structures.
            string simpleDataStructureName =
                "TmpTest_TooLongDataStructureNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";

            // The cast with "as" gives null when nothing is stored under this name, or when the
            // stored structure is not a SimpleDataStructure. In either case the removal below is
            // skipped.
            var existingDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            if (existingDataStructure != null) {
                // Removes a definition left over from an earlier run, so that the Store call below
                // starts from add mode on an unused name.
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            // The table name comes from ORMEntityAttribute.GetTableNameFromTypeName, so the check
            // and the delete target whatever table the ORM would map to this type name.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName));
            }

            // the rule of recommended 30 characters for the command index name has been lifted on SQL Server
            // so even if the data structure name is too long, a database table is going to be created
            string sqlConstraintName = ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName);
            // sqlConstraintName is derived by the same GetTableNameFromTypeName call as the table
            // checked just above. It is also dropped at the end of the test, per the note on SQL
            // Server naming.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), sqlConstraintName)) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), sqlConstraintName);
            }

            // The definition sits in the unit-test folder under TEST_NAMESPACE with IsAddMode set.
            // It has two ordinary members, a string and an int, so the only thing that can fail
            // validation is the type name.
            SimpleDataStructure dataStructure = new SimpleDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = simpleDataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember {
                        // RelatedToDataType holds a CLR full type name string, here
                        // "System.String", produced by typeof(...).FullName.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };

            // Store is called on the structure itself rather than through DataStructureService.
            // The assertions then read State and GetValidationIssues from the same instance, not
            // from a reloaded copy.
            dataStructure.Store();
            // AbstractDataType.INVALID is the state constant the test expects Store to leave on a
            // structure that fails validation.
            FrameworkUnitTestAssertion.Assert(dataStructure.State == AbstractDataType.INVALID,
                 "Data Structure should have Invalid State");
            // Any passes when at least one issue's Reason exactly equals
            // typeNameTooLongValidationMessage. Other issues may be present; the comparison is
            // ordinal and case-sensitive.
            FrameworkUnitTestAssertion.Assert(
                dataStructure
                .GetValidationIssues()
                .Any(vi => vi.Reason.Equals(this.typeNameTooLongValidationMessage)),
                "Should have had message that " + this.typeNameTooLongValidationMessage);

            // The existence check comes before removal because Store may or may not have persisted
            // an invalid definition. The cleanup has to work in both cases.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            // Drops the table again in case Store created one despite the invalid state.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName));
            }
            // Second drop, using the sqlConstraintName computed above, mirroring the opening
            // cleanup.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), sqlConstraintName)) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), sqlConstraintName);
            }
        }


        /// <summary>
        /// Checks that a structure with a list member can be added through the service and is
        /// stored with all three members when reloaded.
        /// </summary>
        public void TestSimpleDataStructureWithMemberIsListOfSimpleData() {
            // Shared with the keyword and class-name tests below, so whichever test runs next
            // relies on its own opening cleanup to clear this name.
            string simpleDataStructureName = "TmpTest_SimpleData";

            var existingDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            // Removal goes through the service, and the table is dropped separately below, so the
            // definition and its table are both gone before the add.
            if (existingDataStructure != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName));
            }

            // tableName is computed by the same call as the check just above, so this block
            // repeats that drop on the same table name.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName)) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // Three members: a plain string, a plain int, and "list1", whose element type is
            // string with IsList set to true.
            SimpleDataStructure dataStructure = new SimpleDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = simpleDataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember {
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName
                    },
                    new DefinedDataTypeDataMember {
                        RelationshipName = "list1",
                        RelatedToDataType = typeof(string).FullName,
                        IsList = true,
                    }
                }
            }; 
            
            // AddDataStructure takes the current user context, like the lookup and removal calls,
            // and persists the definition under TEST_NAMESPACE.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            // Reloads by namespace and name instead of reusing dataStructure, so the assertions
            // check what the service stored and returns.
            var testDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            // If the lookup returns null, the later asserts that read testDataStructure members
            // would dereference null.
            FrameworkUnitTestAssertion.AssertNotNull(testDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeName == simpleDataStructureName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // A count of 3 shows that the IsList member is kept as a child alongside the two
            // scalar members, not dropped or split into extra children.
            FrameworkUnitTestAssertion.Assert(testDataStructure.Children.Length == 3, "The data structure has a wrong number of properties");

            // Removal is conditional on the definition still being found by namespace and name.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            // The table name is derived from the reloaded DataTypeName, which the assertion above
            // requires to equal simpleDataStructureName, so this targets the same table as the
            // opening cleanup.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName));
            }
        }

        /// <summary>
        /// Checks that members named after C# keywords ("class", "catch") can be added, and that
        /// the generated CLR type exposes them as properties whose names begin with a capital
        /// letter.
        /// </summary>
        public void TestSimpleDataStructureMemberIsKeyword() {
            string simpleDataStructureName = "TmpTest_SimpleData";

            // Same pre-cleanup as the other tests using "TmpTest_SimpleData": remove the
            // definition if it is found, then drop its table.
            var existingDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            if (existingDataStructure != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName));
            }

            // Repeats the table drop with the name held in a local, matching the pattern of the
            // other tests.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName)) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // "class" is typed as string and "catch" as int. Only the member names matter here;
            // the types are ordinary.
            SimpleDataStructure dataStructure = new SimpleDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = simpleDataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember {
                        RelationshipName = "class",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember {
                        RelationshipName = "catch",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };
            
            // Adding through the service is expected to produce a CLR type as well as the stored
            // definition, which the reflection checks below inspect.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            var testDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            // Same reload checks as the list test, with two expected children.
            FrameworkUnitTestAssertion.AssertNotNull(testDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeName == simpleDataStructureName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(testDataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // DataTypeFullName of the reloaded definition is resolved to a CLR Type by
            // TypeUtilities.FindTypeByFullName.
            var dataStructureType = TypeUtilities.FindTypeByFullName(testDataStructure.DataTypeFullName, true);

            // If this fails, the GetProperty calls below would dereference a null Type.
            FrameworkUnitTestAssertion.Assert(dataStructureType != null, "The data type is not available");
            // Type.GetProperty with only a name matches public properties case-sensitively. The
            // member "class" must therefore surface exactly as "Class", and the lowercase keyword
            // name would not be found.
            FrameworkUnitTestAssertion.AssertNotNull(dataStructureType.GetProperty("Class"), "The data type does not have a property 'Class'");
            FrameworkUnitTestAssertion.AssertNotNull(dataStructureType.GetProperty("Catch"), "The data type does not have a property 'Catch'");


            // Cleanup order matches the other tests: remove the definition through the service
            // first, then drop the table by its ORM-derived name.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName));
            }
        }

        /// <summary>
        /// Same flow as the keyword test, but with members named "bool" and "int", which are C#
        /// keywords that alias System.Boolean and System.Int32.
        /// </summary>
        public void TestSimpleDataStructureMemberIsClassName() {
            string simpleDataStructureName = "TmpTest_SimpleData";

            // Clears any "TmpTest_SimpleData" left by the previous tests or an earlier run before
            // adding.
            var existingDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            if (existingDataStructure != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName));
            }

            // Drops the table under the ORM-derived name once more before the structure is built.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(simpleDataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName)) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // The member names are independent of the member types: "bool" holds a string and
            // "int" holds an int.
            SimpleDataStructure dataStructure = new SimpleDataStructure {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = simpleDataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember {
                        RelationshipName = "bool",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember {
                        RelationshipName = "int",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };


            // Adds the definition for the current user context; the reload below confirms it was
            // persisted.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            // The "as" cast yields null if the stored structure is not a SimpleDataStructure,
            // which the AssertNotNull below reports.
            var testDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) as SimpleDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(testDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeName == simpleDataStructureName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(testDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(testDataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // Resolves the generated type from the reloaded DataTypeFullName, so the property
            // checks see the compiled shape of the stored definition.
            var dataStructureType = TypeUtilities.FindTypeByFullName(testDataStructure.DataTypeFullName, true);

            FrameworkUnitTestAssertion.Assert(dataStructureType != null, "The data type is not available");
            // The properties are expected under the names "Bool" and "Int", with a capital first
            // letter. The lookup is case-sensitive, just as in the keyword test.
            FrameworkUnitTestAssertion.AssertNotNull(dataStructureType.GetProperty("Bool"), "The data type does not have a property 'Bool'");
            FrameworkUnitTestAssertion.AssertNotNull(dataStructureType.GetProperty("Int"), "The data type does not have a property 'Int'");


            // The lookup before removal makes the cleanup succeed whether or not the structure is
            // still stored.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName) != null) {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, simpleDataStructureName);
            }
            // Drops the table by the name derived from the reloaded DataTypeName, leaving
            // "TmpTest_SimpleData" free for the next run.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName))) {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDataStructure.DataTypeName));
            }
        }
    }
}
