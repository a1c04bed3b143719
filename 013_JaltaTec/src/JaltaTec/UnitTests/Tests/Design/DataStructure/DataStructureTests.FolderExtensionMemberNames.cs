/*
 * Tests creating folder extension data structures through DataStructureService and reading them
 * back. Each test first removes any leftover structure and database table under one shared
 * temporary name. It then builds a FolderExtensionDataStructure with its child members, adds it,
 * reloads it by namespace and name, and checks the name, namespace and member count. Three tests
 * also resolve the generated .NET type from the loaded structure's full type name and use
 * reflection to check for properties matching the members, including members named after C#
 * keywords. Because every test uses the same name, the structure and table are shared, so running
 * the tests in parallel would make them interfere.
 */
using System;
using System.Reflection;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        #region Test Constants



        #endregion

        #region Test cases

        /// <summary>
        /// Tests the creation of a folder extension data structure to make sure the child fields aren't missing
        /// </summary>
        public void TestFolderExtensionDataStructureWithMemberIsListOfSimpleData()
        {
            // Every test in this file uses this name, so the setup of each one also clears what
            // another test, or an earlier run of this one, may have left behind.
            string TEMP_NAME = "TmpTest_FolderExtension";

            //Cleanup
            FolderExtensionDataStructure oTestDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            // The lookup is cast with as, so a structure stored under this name that is not a
            // folder extension becomes null here and is not removed by this branch.
            if (oTestDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME);
            // The table is checked separately from the structure record, so a table that exists
            // without its record is still dropped before the new structure is added.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            // Kept in a local so the closing cleanup can check this table name again after the
            // assertions.
            String strTableName = ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME);
            // The delete only runs when the table is present, so a table that is already gone is
            // not an error.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
            }
            // Create a new data structure
            FolderExtensionDataStructure oNewDataStructure = new FolderExtensionDataStructure();
            oNewDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            // Flag, name and namespace are all set before the add call, and the reload below finds
            // the structure by exactly this namespace and name pair.
            oNewDataStructure.IsAddMode = true;
            oNewDataStructure.DataTypeName =TEMP_NAME;
            oNewDataStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // The third member has IsList set, which is the case this test targets; three members
            // go in, so a list member lost on save or load shows up as a count of 2 instead of 3.
            oNewDataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember() {RelationshipName="text1", RelatedToDataType=typeof(String).FullName},
                new DefinedDataTypeDataMember() {RelationshipName="number1", RelatedToDataType=typeof(int).FullName},
                new DefinedDataTypeDataMember() {RelationshipName="list1", RelatedToDataType=typeof(String).FullName, IsList=true}
            };
            // The structure is read back from the service afterwards rather than inspected in
            // memory, so the checks below cover what was actually stored.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), oNewDataStructure);

            // Load the data structure and check its details
            FolderExtensionDataStructure oLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            // If the reload returns nothing, or a structure that is not a folder extension, the as
            // cast leaves null and this assertion reports it.
            FrameworkUnitTestAssertion.AssertNotNull(oLoadedDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeName == TEMP_NAME, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Three matches the three members supplied above, the string, the int and the list of
            // strings.
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.Children.Length == 3, "The data structure has a wrong number of properties");

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME);
            // The end cleanup mirrors the setup: the record is removed only if it is still found,
            // and the table is dropped only if it still exists.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
        }


        /// <summary>
        /// This test is to ensure we are ignoring C# keywords in FolderExtension names
        /// </summary>
        public void TestFolderExtensionDataStructureMemberIsKeyword()
        {
            // Same shared temporary name as the other tests, so the setup below also removes their
            // leftovers.
            string TEMP_NAME = "TmpTest_FolderExtension";

            // Cleanup
            FolderExtensionDataStructure oTestDataStructure =
                DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            if (oTestDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME);
            // Drops a table left under the derived name even if no structure record was found
            // above.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
                    ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            String strTableName =
                ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
            }

            // Create a new data structure
            FolderExtensionDataStructure oNewDataStructure = new FolderExtensionDataStructure();
            oNewDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            oNewDataStructure.IsAddMode = true;
            oNewDataStructure.DataTypeName = TEMP_NAME;
            oNewDataStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // Both member names are reserved C# keywords, which are not valid as plain C#
            // identifiers; the assertions below expect the generated type to expose them as
            // properties Class and Catch.
            oNewDataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "class",
                    RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                    {RelationshipName = "catch", RelatedToDataType = typeof(int).FullName}
            };
            // Added under the current user's context, then reloaded before anything is checked.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), oNewDataStructure);

            // Load the data structure and check its details
            FolderExtensionDataStructure oLoadedDataStructure = 
                DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(oLoadedDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeName == TEMP_NAME,
                "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE,
                "The data structure has a wrong namespace");
            // Two members supplied, so two are expected back.
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.Children.Length == 2,
                "The data structure has a wrong number of properties");


            // evaluate generated type
            Type oType = oLoadedDataStructure.DataTypeFullName.FindTypeByFullName(true);
            FrameworkUnitTestAssertion.Assert(oType != null, "The data type is not available");
            // GetProperty with only a name matches public members case-sensitively, so this needs
            // a public property spelled exactly Class, the keyword with its first letter
            // upper-cased.
            FrameworkUnitTestAssertion.AssertNotNull(oType.GetProperty("Class"),
                "The data type does not have a property 'Class'");
            // The same rule applies here: catch must appear as Catch.
            FrameworkUnitTestAssertion.AssertNotNull(oType.GetProperty("Catch"),
                "The data type does not have a property 'Catch'");


            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), 
                TEST_NAMESPACE, TEMP_NAME) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), 
                    TEST_NAMESPACE, TEMP_NAME);
            // The table name is derived again from TEMP_NAME, just as in the setup.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), 
                ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
                    ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            // The stored table name is checked a second time, and the delete runs only if that
            // table is still present.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
        }


        /// <summary>
        /// This test is to ensure we are ignoring C# keywords in FolderExtension names
        /// </summary>
        public void TestFolderExtensionDataStructureMemberIsClassName()
        {
            // Same shared temporary name; this test uses member names that are C# keywords for
            // built-in types.
            string TEMP_NAME = "TmpTest_FolderExtension";

            // Cleanup
            FolderExtensionDataStructure oTestDataStructure =
                DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            if (oTestDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME);
            // A leftover table under the derived name is dropped whether or not its structure
            // record was found.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
                    ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            String strTableName = ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
            }

            // Create a new data structure
            FolderExtensionDataStructure oNewDataStructure = new FolderExtensionDataStructure();
            oNewDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            oNewDataStructure.IsAddMode = true;
            oNewDataStructure.DataTypeName = TEMP_NAME;
            oNewDataStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // bool and int are C# keywords that alias System.Boolean and System.Int32; the member
            // named bool is typed as string, so only the names are under test here, not any match
            // between a name and its type.
            oNewDataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "bool",
                    RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                    {RelationshipName = "int", RelatedToDataType = typeof(int).FullName}
            };
            // Nothing is checked until the structure has been read back from the service.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), oNewDataStructure);

            // Load the data structure and check its details
            FolderExtensionDataStructure oLoadedDataStructure =
                DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(oLoadedDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeName == TEMP_NAME,
                "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE,
                "The data structure has a wrong namespace");
            // Two members supplied, two expected after the reload.
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.Children.Length == 2,
                "The data structure has a wrong number of properties");

            // evaluate generated type
            Type oType = oLoadedDataStructure.DataTypeFullName.FindTypeByFullName(true);
            FrameworkUnitTestAssertion.Assert(oType != null, "The data type is not available");
            // Expects Bool and Int with the first letter upper-cased, matched exactly because
            // GetProperty by name alone is case-sensitive.
            FrameworkUnitTestAssertion.AssertNotNull(oType.GetProperty("Bool"),
                "The data type does not have a property 'Bool'");
            FrameworkUnitTestAssertion.AssertNotNull(oType.GetProperty("Int"),
                "The data type does not have a property 'Int'");


            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                TEST_NAMESPACE, TEMP_NAME) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
                    TEST_NAMESPACE, TEMP_NAME);
            // This cleanup takes the table name from the loaded structure's DataTypeName, which
            // the assertion above compared with TEMP_NAME, and unlike the other tests it checks no
            // separately stored table name.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
                ORMEntityAttribute.GetTableNameFromTypeName(oLoadedDataStructure.DataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
                    ORMEntityAttribute.GetTableNameFromTypeName(oLoadedDataStructure.DataTypeName));
        }


        /// <summary>
        /// Tests the creation of a folder extension data structure to make sure it can be created successfully
        /// and that it's available when it's loaded
        /// </summary>
        public void TestFolderExtensionDataStructureIsGenerated()
        {
            // Same shared temporary name; this is the base case, two plain members with no list
            // flag and no keyword names.
            string TEMP_NAME = "TmpTest_FolderExtension";

            // Cleanup
            FolderExtensionDataStructure oTestDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            if (oTestDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME);
            // The table is checked apart from the record, so an orphaned table is dropped before
            // the add.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            String strTableName = ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME);
            // The stored name is checked once more, and the delete runs only if that table still
            // exists.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
            }
            // Create a new data structure
            FolderExtensionDataStructure oNewDataStructure = new FolderExtensionDataStructure();
            oNewDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            oNewDataStructure.IsAddMode = true;
            oNewDataStructure.DataTypeName = TEMP_NAME;
            oNewDataStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // A string member and an int member, so the count check below expects 2.
            oNewDataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember() {RelationshipName="text1", RelatedToDataType=typeof(String).FullName},
                new DefinedDataTypeDataMember() {RelationshipName="number1", RelatedToDataType=typeof(int).FullName}
            };
            // The structure is added and then reloaded, so every check below runs against stored
            // data.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), oNewDataStructure);

            // Load the data structure and check its details
            FolderExtensionDataStructure oLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) as FolderExtensionDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(oLoadedDataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeName == TEMP_NAME, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two members supplied, two expected back.
            FrameworkUnitTestAssertion.Assert(oLoadedDataStructure.Children.Length == 2, "The data structure has a wrong number of properties");

            // evaluate generated type
            Type oType = oLoadedDataStructure.DataTypeFullName.FindTypeByFullName(true);
            FrameworkUnitTestAssertion.Assert(oType != null, "The data type is not available");
            // The loop iterates the members as reloaded, so the property names it checks come from
            // storage, not from the array built above.
            foreach (DefinedDataTypeDataMember oChild in oLoadedDataStructure.Children)
            {
                // The property is looked up case-sensitively by the stored relationship name
                // exactly as it is, for example text1.
                PropertyInfo pi = oType.GetProperty(oChild.RelationshipName);
                // A missing property fails with the member's name in the message, so each absent
                // member is reported separately.
                FrameworkUnitTestAssertion.AssertNotNull(pi, "The data type does not have a property '" + oChild.RelationshipName + " '");
            }

            // Cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TEMP_NAME);
            // End cleanup: the table derived from TEMP_NAME is dropped if it still exists after
            // the structure record is removed.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TEMP_NAME));
            // The table name kept from the setup is checked once more before its delete.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), strTableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), strTableName);
        }
        #endregion
    }
}
