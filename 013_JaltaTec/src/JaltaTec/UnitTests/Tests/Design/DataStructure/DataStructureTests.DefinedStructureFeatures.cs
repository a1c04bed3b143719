/*
 * Tests the defined data structure service end to end for file lists, subclassing, imported custom
 * attributes and a namespace with a repeated segment. Each test that creates a structure first
 * removes any leftover structure or ORM table with the same name. It then builds a
 * DefinedDataStructure with its member definitions, adds it through DataStructureService and reads
 * it back by namespace and name. It asserts on what the service returned, such as name, namespace,
 * member count and the generated runtime type. Removal of created structures sits in finally
 * blocks so it also runs when an assertion fails, and every service call uses the user context
 * from UserContextHolder.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using System;
using TorveNor;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    /// <summary>
    /// This class contains all the tests that are related to DataStructures and their functions
    /// </summary>
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {


        /// <summary>
        /// Checks that a database-stored structure whose only member is a non-nullable list of
        /// FileData can be added, is read back with exactly one member, and produces a type that
        /// TypeUtilities can find by its full name.
        /// </summary>
        public void TestDataStructureWithFileDataList()
        {

            // The name is fixed, so every run uses the same structure and table; the cleanup below
            // is what lets a run follow one that was aborted before its finally block.
            string tmpDataTypeName = "TmpTest_FileList";

            // Check to see if data type already exists. If so remove it
            DefinedDataStructure dataTypeTest = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, tmpDataTypeName) as DefinedDataStructure;
            // The structure is removed before its table is checked, so the add further down starts
            // with neither a stored definition nor a table under this name.
            if (dataTypeTest != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, tmpDataTypeName);

            // Make sure the orm table does not exist
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(tmpDataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(tmpDataTypeName));
            // The table name is kept in a local because the finally block reuses it to drop the
            // table this DatabaseStored structure may create.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(tmpDataTypeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // Create new Defined Data Type
            DefinedDataStructure newDataStructure = new DefinedDataStructure();
            // start in the added file
            newDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            // Set before the structure is passed to AddDataStructure, as it is for every structure
            // created in these tests.
            newDataStructure.IsAddMode = true;
            newDataStructure.DataTypeName = tmpDataTypeName;
            newDataStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // DatabaseStored is why this test checks for and drops an ORM table both before and
            // after; the subclassing test uses NotDatabaseStored and drops no tables when it
            // finishes.
            newDataStructure.StorageOption = StorageOption.DatabaseStored;

            DefinedDataTypeDataMember newDataTypeDataMember1 = new DefinedDataTypeDataMember();
            newDataTypeDataMember1.RelationshipName = "FilesList";
            // Member types are given as full type name strings taken from typeof(...).FullName,
            // not as Type objects.
            newDataTypeDataMember1.RelatedToDataType = typeof(FileData).FullName;
            newDataTypeDataMember1.IsList = true;
            // The member is marked as a list and not nullable, which is the combination this test
            // exists to cover.
            newDataTypeDataMember1.AllowNull = false;

            // A single-element array; the length check at 71 expects exactly this one member back.
            newDataStructure.Children = new DefinedDataTypeDataMember[] { newDataTypeDataMember1 };

            // The try starts only after the structure is built, so the finally cleanup runs once
            // an add has been attempted.
            try
            {
                //Add dataType
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newDataStructure);

                // The structure is fetched again instead of inspecting newDataStructure, so the
                // assertions check what the service stored and returns.
                DefinedDataStructure dataTypeFetched = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, tmpDataTypeName) as DefinedDataStructure;

                FrameworkUnitTestAssertion.AssertNotNull(dataTypeFetched, "The data structure is not found");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeName == tmpDataTypeName, "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.Children.Length == 1, "The data structure has a wrong number of properties");

                //get the auto-generated Datatype
                Type generatedDataType = TypeUtilities.FindTypeByFullName(dataTypeFetched.DataTypeFullName, true);
                FrameworkUnitTestAssertion.Assert(generatedDataType != null, "The type is not available");
            }
            finally
            {
                // Cleanup asks the service again rather than tracking whether the add succeeded,
                // so it works whether AddDataStructure threw before or after storing the
                // structure.
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, tmpDataTypeName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, tmpDataTypeName);

                // Make sure the orm table does not exist
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
        }


        /// <summary>
        /// Tests defined data type subclassing functionality
        /// </summary>
        public void TestDataStructureSubClassingDataStructure()
        {

            // Two names are needed because the subclass structure refers to the base by its full
            // name.
            string dataTypeBaseClassName = "TmpTest_DDBaseClass";
            string dataTypeSubClassName = "TmpTest_DDSubClass";

            // Check to see if data type that will be created already exists. If so remove it
            DefinedDataStructure baseDataTypeTest = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeBaseClassName) as DefinedDataStructure;
            if (baseDataTypeTest != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeBaseClassName);

            // Make sure the orm table for Base Class does not already exist
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeBaseClassName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeBaseClassName));

            // Create new BaseClass Defined Data Type
            DefinedDataStructure newDataBaseStructure = new DefinedDataStructure();
            // start in the added file
            newDataBaseStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            newDataBaseStructure.IsAddMode = true;
            newDataBaseStructure.DataTypeName = dataTypeBaseClassName;
            newDataBaseStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // The base gets two members, text1 of type string and number1 of type int; the
            // subclass adds only one member of its own.
            newDataBaseStructure.Children = new DefinedDataTypeDataMember[] { new DefinedDataTypeDataMember{ RelationshipName = "text1", RelatedToDataType = typeof(string).FullName },
                                                                   new DefinedDataTypeDataMember{ RelationshipName = "number1", RelatedToDataType = typeof(int).FullName } };
            newDataBaseStructure.StorageOption = StorageOption.NotDatabaseStored;

            try
            {
                // Add BaseClass dataType
                ORM<DefinedDataStructure> orm = new ORM<DefinedDataStructure>();
                // The base must be added before the subclass is built and added, because the
                // subclass takes its SuperClass value from this base.
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newDataBaseStructure);

                // create SubClass Defined Data Type
                DefinedDataStructure newDataSubStructure = new DefinedDataStructure();
                // start in the same added file
                newDataSubStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
                newDataSubStructure.IsAddMode = true;
                newDataSubStructure.DataTypeName = dataTypeSubClassName;
                newDataSubStructure.DataTypeNameSpace = TEST_NAMESPACE;
                newDataSubStructure.Children = new DefinedDataTypeDataMember[] { new DefinedDataTypeDataMember{ RelationshipName = "subtext1", RelatedToDataType = typeof(string).FullName } };

                // SuperClass holds the base's full type name read from the base object, linking
                // the two structures by name.
                newDataSubStructure.SuperClass = newDataBaseStructure.DataTypeFullName;
                newDataSubStructure.StorageOption = StorageOption.NotDatabaseStored;

                // Add SubClass dataType
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newDataSubStructure);

                // Retrieve the Subclass data structure
                DefinedDataStructure dataTypeFetched = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeSubClassName) as DefinedDataStructure;

                FrameworkUnitTestAssertion.AssertNotNull(dataTypeFetched, "The data structure is not found");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeName == dataTypeSubClassName, "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                // The expected count is the subclass's own member count, 1, so the fetched
                // Children must hold only the members declared on the subclass. If the base's two
                // members were returned with it, the count would be 3 and this assertion would
                // fail.
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.Children.Length == newDataSubStructure.Children.Length, "The data structure has a wrong number of properties");
            }
            finally
            {
                // The subclass is removed before the base, the reverse of the order they were
                // added, so the base is never removed while another structure still names it as
                // SuperClass.
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeSubClassName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeSubClassName);
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeBaseClassName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeBaseClassName);
            }
        }

        /// <summary>
        /// Tests the working of DefinedDataType with custom attribute properties
        /// </summary>
        public void DefinedDataStructureImportingCustomAttributeDefinition()
        {
            // This test does no setup or cleanup and depends on a structure named
            // DataStructureWithCustomAttributes already existing in TEST_NAMESPACE.
            DefinedDataStructure dataTypeFetched = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, "DataStructureWithCustomAttributes") as DefinedDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(dataTypeFetched, "The data structure is not found");

            // Indexes the first member's first custom attribute directly; if either collection is
            // empty this line throws before the NotNull assertion below can report.
            CustomAttributeDefinition attributeImported = dataTypeFetched.Children[0].CustomAttributes[0];

            FrameworkUnitTestAssertion.AssertNotNull(attributeImported,"Custom Attribute Has Not been Imported");
            FrameworkUnitTestAssertion.Assert(attributeImported.AttributeTypeName == "TorveNor.Design.Report.ReportFieldInfoAttribute", "Incorrect Custom Attribute Name Imported");
            // The argument is compared as source text including its quotes, so the expected value
            // wraps Name in escaped double quotes.
            FrameworkUnitTestAssertion.Assert(attributeImported.Arguments[0] == "\"Name\"", "Incorrect Custom Attribute Argument");



            // Besides importing the attribute, the structure must still generate a type that can
            // be found by its full name.
            Type generatedDataType = TypeUtilities.FindTypeByFullName(dataTypeFetched.DataTypeFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(generatedDataType, "Data Type not found");
        }

        /// <summary>
        /// Checks that a structure in a namespace whose segments repeat, Testing.Testing, can be
        /// added, is not left in the INVALID state, and that an instance of its generated type
        /// round-trips through DynamicORM.
        /// </summary>
        public void TestDefinedDataStructureWithRedundantNamespace()
        {
            string tmpDataTypeName = "TmpTest_DefinedData";
            string namespaceWithRedundantName = "Testing.Testing";

            // Check to see if data structure already exists. If so remove it
            DefinedDataStructure dataTypeTest = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceWithRedundantName, tmpDataTypeName) as DefinedDataStructure;
            if (dataTypeTest != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceWithRedundantName, tmpDataTypeName);

            // Make sure the orm table does not exist
            string databaseURL = Settings.GetSettings().GetDatabaseConnectionString();
            // The table name is derived from the bare type name only; the namespace plays no part
            // in it.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(tmpDataTypeName);
            if (DatabaseDriver.DoesTableExist(databaseURL, tableName))
            {
                DatabaseDriver.DeleteTable(databaseURL, tableName);
            }

            // GetTableName for namespace+name
            string tableNameNamespaceFullName = ORMEntityAttribute.GetTableNameFromTypeName(tmpDataTypeName);
            if (DatabaseDriver.DoesTableExist(databaseURL, tableNameNamespaceFullName))
            {
                DatabaseDriver.DeleteTable(databaseURL, tableNameNamespaceFullName);
            }

            // Create new Defined Data Type
            DefinedDataStructure newDataStructure = new DefinedDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID
,
                IsAddMode = true,
                DataTypeName = tmpDataTypeName,
                DataTypeNameSpace = namespaceWithRedundantName,
                StorageOption = StorageOption.DatabaseStored,
                Children = new DefinedDataTypeDataMember[2] {
                    new DefinedDataTypeDataMember{ RelationshipName = "Name", RelatedToDataType = typeof(string).FullName },
                    new DefinedDataTypeDataMember{ RelationshipName = "Age", RelatedToDataType = typeof(int).FullName }
                }
            };

            try
            {
                //Add dataType
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newDataStructure);

                DefinedDataStructure dataTypeFetched = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceWithRedundantName, tmpDataTypeName) as DefinedDataStructure;

                FrameworkUnitTestAssertion.AssertNotNull(dataTypeFetched, "Data structure is not found with the name " + newDataStructure.DataTypeFullName);
                // The state is read from the instance that was passed to AddDataStructure, not
                // from the copy fetched at 222.
                FrameworkUnitTestAssertion.Assert(newDataStructure.State != DefinedDataStructure.INVALID, "Data Structure with the name " + newDataStructure.DataTypeFullName + " should not have Invalid State");
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeName == tmpDataTypeName, "The data structure has a wrong name. Expected " + tmpDataTypeName + " and Actual " + dataTypeFetched.DataTypeName);
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.DataTypeNameSpace == namespaceWithRedundantName, "The data structure has a wrong namespace. Expected: " + namespaceWithRedundantName + " and Actual: " + dataTypeFetched.DataTypeNameSpace);
                // Two members were declared, Name and Age, so exactly two are expected back.
                FrameworkUnitTestAssertion.Assert(dataTypeFetched.Children.Length == 2, $"The data structure has a wrong number of properties. Expected: 2 and Actual: {dataTypeFetched.Children.Length}");

                //get the auto-generated Datatype
                Type generatedDataType = TypeUtilities.FindTypeByFullName(dataTypeFetched.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(generatedDataType, "The type is not available");

                // Create an instance of the type
                object dataTypeObj = Activator.CreateInstance(generatedDataType);

                // set data type properties
                string id = Guid.NewGuid().ToString();
                // The ID is a fresh GUID string so the Fetch below can find the row this run
                // stored and no other.
                DataUtilities.SetValue(dataTypeObj, "ID", id);

                string expectedName = "Dwanyne";
                DataUtilities.SetValue(dataTypeObj, "Name", expectedName);

                // expectedAge is a decimal while the Age member was declared as int; in the
                // comparison at 257 the int read back is promoted to decimal, so 10 and 10m
                // compare equal.
                decimal expectedAge = 10;
                DataUtilities.SetValue(dataTypeObj, "Age", expectedAge);

                // Store the object
                DynamicORM dynamicORM = new DynamicORM();
                // The object is stored through DynamicORM as an IORMEntity, which needs the table
                // created for this DatabaseStored structure.
                dynamicORM.Store(dataTypeObj as IORMEntity);

                // Fetch the stored dataTypeObject
                Type newDataTypeType = TypeUtilities.FindTypeByFullName(dataTypeFetched.DataTypeFullName, true);
                // Fetch is given the generated type and the GUID set at 239, so the object read
                // back is the row just stored.
                object fetchedTypeObject = dynamicORM.Fetch(newDataTypeType, id, false, false);

                // confirm that the stored values match the object
                int actualAge = (int)DataUtilities.GetValue(fetchedTypeObject, "Age");
                // The int read back is promoted to decimal for this comparison, so the Age stored
                // as 10 passes as long as it returns as 10.
                FrameworkUnitTestAssertion.Assert(actualAge == expectedAge, $"The fetched age value does not match. Expected: {expectedAge} and Actual: {actualAge}");
                string actualName = (string)DataUtilities.GetValue(fetchedTypeObject, "Name");
                // A mismatch here means the string member did not survive the store and fetch
                // through DynamicORM.
                FrameworkUnitTestAssertion.Assert(actualName == expectedName, "The fetched Name value does not match. Expected: " + expectedName + " and Actual: " + actualName);
            }
            finally
            {
                // Only the structure is removed here; its table is dropped by the checks at the
                // start of the next run of this test.
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceWithRedundantName, tmpDataTypeName) != null)
                {
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceWithRedundantName, tmpDataTypeName);
                }
            }
        }
    }
}
