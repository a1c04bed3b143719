/*
 * Exercises validation and type generation for folder entity data structures against the live
 * data-structure service and database. Every test runs the same sequence: remove any stored
 * structure and ORM table left under the test type name, build a FolderEntityDataStructure in the
 * unit-test folder with two DefinedDataTypeDataMember children, act, assert, then remove the
 * structure and table again. Two tests call Store() and expect the structure to end up INVALID
 * with a specific validation reason. The other two register the structure through AddDataStructure
 * and expect a generated runtime type whose property names are the member names with a capitalised
 * first letter. Three tests share the type name TmpTest_FolderEntity, so each test's own setup and
 * cleanup keep it independent of the others' leftovers.
 */
using TorveNor.Data.ORMapper;
using TorveNor;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    /// <summary>
    /// The DataStructure test interfaces are used to test the Datastructure Framework. 
    /// In order to test the Datastructure Framework different tests have to be done. Depending on
    /// What kind of DataStructure is added to the Framework, some specific properties have to be
    /// checked.
    /// </summary>
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        // NOTE: These tests should remain without the [DataStructureTest] property as they are being tested in this way.

        /// <summary>
        /// Tests that related types dont have duplicate members
        /// </summary>
        public void TestFolderEntityDuplicateMembers()
        {
            // setup
            string typeName = "TmpTest_FolderEntity";
            // Looks up a structure stored by an earlier run under the same namespace and name; the
            // `as` cast yields null when the stored structure is not a FolderEntityDataStructure,
            // and then the removal below is skipped.
            FolderEntityDataStructure existingStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;
            // The stored definition is removed before its table is dropped, so a stale structure
            // cannot affect the duplicate check that follows.
            if (existingStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // First, make sure the test does not already exist
            string tableName;
            // The ORM table name is derived from the type name, so a table left by an earlier run
            // under this name is dropped here before the test starts.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            // Keeps the derived table name in a local so the cleanup at the end can check the same
            // table without deriving it again.
            tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            // Checks the table a second time under the stored name and drops it if it still
            // exists.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // IsAddMode marks the structure as new rather than an edit of an existing one; both
            // members use the same RelationshipName on purpose.
            FolderEntityDataStructure dataStructure = new FolderEntityDataStructure() {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName, // The name of the Data Structure (how it will show up on the Flows page 
                DataTypeNameSpace = TEST_NAMESPACE, // Namespace of the Data Structure
                Children = new[]
                {
                    new DefinedDataTypeDataMember
                    { 
                        // "text1" appears twice, once as a string and once as an int, so the types
                        // differ but the names collide; the test expects the name clash alone to
                        // be reported.
                        RelationshipName = "text1", 
                        RelatedToDataType = typeof(string).FullName,
                    },
                    new DefinedDataTypeDataMember
                    { 
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };


            // Act
            // This will validate it 
            dataStructure.Store();

            // Assert
            Assert.Assert(dataStructure.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
            // Contains is a case-sensitive substring match, so any validation reason that includes
            // "duplicated field name" passes, whatever else the message says.
            Assert.Assert(dataStructure.GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // Cleanup runs the same checks as setup, so no structure or table is left behind that
            // a later test using TmpTest_FolderEntity would find.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            // Uses the name stored in tableName during setup; it is the same value derived on the
            // line above.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Tests that an exception is thrown if a FolderEntity has a type name that is too long
        /// </summary>
        public void TestFolderEntityWithTooLongTypeName()
        {
            // setup
            string typeName = "TmpTest_TooLongFolderEntityNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";
            // The same lookup-and-remove setup as the duplicate test, here keyed on the very long
            // type name so a leftover from an earlier run is cleared first.
            FolderEntityDataStructure existingStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;
            if (existingStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // First, make sure the test does not already exist
            string tableName;
            // The long type name also drives the table-name derivation, so any table produced from
            // it is dropped before the act step.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            // Stores the derived table name for reuse in cleanup, as in the other tests.
            tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // The two members have distinct names and simple types, so the only thing left for
            // validation to reject is the length of DataTypeName.
            FolderEntityDataStructure dataStructure = new FolderEntityDataStructure() {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName, // The name of the Data Structure (how it will show up on the Flows page 
                DataTypeNameSpace = TEST_NAMESPACE, // Namespace of the Data Structure
                Children = new[]
                {
                    new DefinedDataTypeDataMember { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName }, 
                    new DefinedDataTypeDataMember { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName }
                }
            };


            // Act
            // This will validate it 
            dataStructure.Store();

            // Assert
            Assert.Assert(dataStructure.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
            // Equals requires the validation reason to match typeNameTooLongValidationMessage
            // exactly, unlike the substring check in the duplicate test; the same text is put into
            // the failure message.
            Assert.Assert(dataStructure.GetValidationIssues().Any(vi => vi.Reason.Equals(typeNameTooLongValidationMessage)), "Should have had message that " + typeNameTooLongValidationMessage);

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // Removes whatever Store() may have persisted under the long name, and any table
            // created from it.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Checks that member names which are C# keywords still produce a usable generated type:
        /// "class" and "catch" must become properties Class and Catch.
        /// </summary>
        public void TestFolderEntityMemberIsKeyword()
        {
            // setup
            string typeName = "TmpTest_FolderEntity";
            // Reuses the shared name TmpTest_FolderEntity, so this setup also clears anything the
            // duplicate test left under that name.
            FolderEntityDataStructure existingStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;
            if (existingStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // First, make sure the test does not already exist
            string tableName;
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }


            // Both members are named after reserved words; the generated type compiles only if
            // they are mapped to legal property identifiers.
            FolderEntityDataStructure dataStructure = new FolderEntityDataStructure() {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName, // The name of the Data Structure (how it will show up on the Flows page 
                DataTypeNameSpace = TEST_NAMESPACE, // Namespace of the Data Structure
                Children = new[]
                {
                    new DefinedDataTypeDataMember { RelationshipName = "class", RelatedToDataType = typeof(string).FullName }, 
                    new DefinedDataTypeDataMember { RelationshipName = "catch", RelatedToDataType = typeof(int).FullName }
                }
            };


            // Act
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);
            // Reads the structure back from the service instead of using the local object, so the
            // assertions check what AddDataStructure actually stored.
            FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;

            // Assert
            Assert.AssertNotNull(dataType, "The data structure is not found");
            // The stored name and namespace must be unchanged; only the member names are expected
            // to be adjusted.
            Assert.Assert(dataType.DataTypeName == typeName, "The data structure has a wrong name");
            Assert.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two children must remain, showing that neither keyword member was dropped or merged
            // during registration.
            Assert.Assert(dataType.Children.Length == 2, "The data structure has a wrong number of properties");
            // Resolves the generated CLR type by the structure's full name; a null result means no
            // type was produced for the stored structure.
            Type dataTypeType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            Assert.Assert(dataTypeType != null, "The data type is not available");
            // GetProperty without binding flags matches public properties by exact case, so this
            // passes only if "class" was turned into "Class" with a capital first letter.
            Assert.AssertNotNull(dataTypeType.GetProperty("Class"), "The data type does not have a property 'Class'");
            Assert.AssertNotNull(dataTypeType.GetProperty("Catch"), "The data type does not have a property 'Catch'");

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Checks that member names matching the built-in type keywords "bool" and "int" produce
        /// properties Bool and Int on the generated type.
        /// </summary>
        public void TestFolderEntityMemberIsClassName()
        {
            // setup
            string typeName = "TmpTest_FolderEntity";
            // Same setup as the keyword test, clearing any structure stored under
            // TmpTest_FolderEntity.
            FolderEntityDataStructure existingStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;
            if (existingStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // First, make sure the test does not already exist
            string tableName;
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }


            // A member named "bool" holds a string and one named "int" holds an int, so the test
            // depends only on the member names and not on their declared types.
            FolderEntityDataStructure dataStructure = new FolderEntityDataStructure() {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName, // The name of the Data Structure (how it will show up on the Flows page 
                DataTypeNameSpace = TEST_NAMESPACE, // Namespace of the Data Structure
                Children = new[]
                {
                    new DefinedDataTypeDataMember { RelationshipName = "bool", RelatedToDataType = typeof(string).FullName }, 
                    new DefinedDataTypeDataMember { RelationshipName = "int", RelatedToDataType = typeof(int).FullName }
                }
            };


            // Act
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);
            // Reads the structure back through the service, as in the keyword test, so the
            // assertions below check the stored version.
            FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderEntityDataStructure;

            // Assert
            Assert.AssertNotNull(dataType, "The data structure is not found");
            Assert.Assert(dataType.DataTypeName == typeName, "The data type data structure has a wrong name");
            Assert.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data type data structure has a wrong namespace");
            // Both members must survive registration; a count other than 2 means a name was
            // rejected or merged.
            Assert.Assert(dataType.Children.Length == 2, "The data type data structure has a wrong number of properties");
            // Resolves the generated type by full name so its properties can be inspected through
            // reflection.
            Type dataTypeType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            Assert.Assert(dataTypeType != null, "The data type is not available");
            // The property must be named exactly "Bool"; the lowercase member name alone would not
            // satisfy this case-sensitive lookup.
            Assert.AssertNotNull(dataTypeType.GetProperty("Bool"), "The data type does not have a property 'Bool'");
            Assert.AssertNotNull(dataTypeType.GetProperty("Int"), "The data type does not have a property 'Int'");

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            // Cleanup removes the stored structure and its table so the shared type name is free
            // for the next test that uses it.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
