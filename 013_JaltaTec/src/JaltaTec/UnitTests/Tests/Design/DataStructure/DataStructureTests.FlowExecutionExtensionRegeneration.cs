/*
 * Tests for flow execution extension data structures. Each test defines or looks up a structure
 * through DataStructureService, reloads it by namespace and name, and checks two things: the
 * stored definition, and the runtime type found by the structure's full type name, inspected via
 * reflection. The tests that create a structure first remove any leftover structure with that name
 * and drop its table. They then add the structure, run their assertions and clean up again, so
 * they depend on that name and table being free. One test also replaces the member list and
 * expects the runtime type to carry the new properties. The import test only reads a structure
 * that must already exist under TEST_NAMESPACE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {

        /// <summary>
        /// Adds a structure with two members and checks its generated type. It then replaces the
        /// members with three new ones through UpdateDataStructure, reloads the structure, and
        /// checks that it lists three members and that its runtime type has a property for each.
        /// </summary>
        public void TestFlowExecutionExtensionDataStructureIsReGenerated()
        {
            // The same type name appears in the nullable and namespace tests below. Its table name
            // comes from the type name alone, so all three tests drop that table before creating
            // the structure.
            string dataStructureName = "TmpTest_FlowExecExt";
            
            // Clean before test
            FlowExecutionExtensionDataStructure definedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
            // Removing a structure left by an earlier run keeps AddDataStructure from meeting a
            // name that is already taken. The as-cast also yields null when a structure of another
            // kind holds that name, and in that case nothing is removed.
            if (definedDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
            // The table check runs whether or not a structure record was found, so a table left
            // behind without its structure is dropped as well.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

            // Kept in a variable so the cleanup at the end of the method can reuse it.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
            
            // подготовка типа данных
            FlowExecutionExtensionDataStructure dataStructure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember
                    {
                        // Each member is given by name and by the full CLR type name, for example
                        // System.String and System.Int32. The reflection checks below expect the
                        // member names to appear as property names on the generated type.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };
            
            // Create a test data structure
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);
            
            // Reload data structure
            FlowExecutionExtensionDataStructure reLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
            
            // Assert the data structure is generated
            FrameworkUnitTestAssertion.AssertNotNull(reLoadedDataStructure, "The data structure is not found");
            // Name and namespace are compared with the values given at creation, to confirm the
            // round trip through storage kept them.
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeName == dataStructureName, 
                "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE, 
                "The data structure has a wrong namespace");
            // Two members were defined, so two children are expected after reloading.
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.Children.Length == 2, 
                "The data structure has a wrong number of properties");
            // The runtime type is looked up by the structure's full type name. The loop below
            // calls GetProperty on it, so it must not be null.
            Type runtimeDataType = TypeUtilities.FindTypeByFullName(reLoadedDataStructure.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(runtimeDataType != null, "The data type is not available");
            // Walks the stored members rather than a fixed list, so each member the service kept
            // must have a matching property on the type.
            foreach (DefinedDataTypeDataMember prop in reLoadedDataStructure.Children)
            {
                // GetProperty returns null when there is no public property of that exact name,
                // and AssertNotNull turns that into a failure.
                PropertyInfo propInfo = runtimeDataType.GetProperty(prop.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have a property '" + prop.RelationshipName + " '");
            }
            
            // Change the data structure
            reLoadedDataStructure.Children = new DefinedDataTypeDataMember[]
            {
                new DefinedDataTypeDataMember
                {
                    // The new list shares no names with the first one (text1, number1). A runtime
                    // type still built from the first definition would lack text2 and fail the
                    // property checks below.
                    RelationshipName = "text2",
                    RelatedToDataType = typeof(string).FullName
                },
                new DefinedDataTypeDataMember
                {
                    RelationshipName = "number2",
                    RelatedToDataType = typeof(int).FullName
                },
                new DefinedDataTypeDataMember
                {
                    RelationshipName = "date2",
                    RelatedToDataType = typeof(DateTime).FullName
                }
            };
            // The reloaded object is sent back with only Children replaced, so its name and
            // namespace stay as they were read from storage.
            DataStructureService.Instance.UpdateDataStructure(UserContextHolder.GetCurrent(), reLoadedDataStructure);
            
            // Reload data structure
            reLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
            
            // Test changed data structure
            FrameworkUnitTestAssertion.AssertNotNull(reLoadedDataStructure, "The changed data structure is not found");
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeName == dataStructureName, 
                "The changed data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE, 
                "The changed data structure has a wrong namespace");
            // Three members are expected after the update: text2, number2 and date2.
            FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.Children.Length == 3, 
                "The changed data structure has a wrong number of properties");
            // The type is looked up again after the update. The property loop checks it against
            // the new members, so a type that was not rebuilt would show up here.
            Type rtDataType = TypeUtilities.FindTypeByFullName(reLoadedDataStructure.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(rtDataType != null, "The changed data type is not available");
            // Same check as before the update, now over the three new members.
            foreach (DefinedDataTypeDataMember prop in reLoadedDataStructure.Children)
            {
                PropertyInfo propInfo = rtDataType.GetProperty(prop.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, 
                    "The changed data type does not have a property '" + prop.RelationshipName + " '");
            }
            
            // Clean after test
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName
                    (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
            // Cleanup mirrors the setup so that the name and table are free for the other tests
            // that use them.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Validates a predefined data type is imported.
        /// </summary>
        public void TestFlowExecutionExtensionDataStructureIsImported()
        {
            // This test creates nothing. The structure must already be defined under
            // TEST_NAMESPACE with exactly the four members listed below.
            string dataStructureName = "UnitTestsFlowExecExt";

            // Prep a list of base names and types
            Dictionary<string, Type> expectedProperties = new Dictionary<string, Type>();
            // Each entry pairs a property name with the exact CLR type that the generated property
            // must have.
            expectedProperties.Add("text1", typeof(string));
            expectedProperties.Add("number1", typeof(int));
            expectedProperties.Add("date1", typeof(DateTime));
            expectedProperties.Add("logical1", typeof(bool));
            
            // Get the data structure
            FlowExecutionExtensionDataStructure dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
            // The as-cast yields null if the name is missing or belongs to a structure of another
            // kind, and both cases fail here.
            FrameworkUnitTestAssertion.AssertNotNull(dataStructure, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeName == dataStructureName, 
                "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataStructure.DataTypeNameSpace == TEST_NAMESPACE, 
                "The data structure has a wrong namespace");
            // Four children are expected, one for each of the four dictionary entries.
            FrameworkUnitTestAssertion.Assert(dataStructure.Children.Length == 4, 
                "The data structure has a wrong number of properties");
            // The runtime type must exist before its properties can be read.
            Type dataType = TypeUtilities.FindTypeByFullName(dataStructure.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(dataType != null, "The data type is not available");

            // Test properties
            PropertyInfo[] props = dataType.GetProperties();
            // For each expected entry, the public properties of the runtime type are searched by
            // exact name.
            foreach (KeyValuePair<string,Type> expProp in expectedProperties)
            {
                // FirstOrDefault returns null when no property has that name, which the next
                // assertion reports.
                PropertyInfo defPoroperty = props.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(defPoroperty, 
                    "The data type does not have an expected property '{0}'", expProp.Key);
                // Types are compared with ==, so a property generated as int? would not match
                // typeof(int).
                FrameworkUnitTestAssertion.Assert(defPoroperty.PropertyType == expProp.Value,
                    "The data type has a property '{0}' with a wrong type", expProp.Key);
            }
        }
        
        /// <summary>
        /// Create a data structure with predefined nullable members.
        /// Check whether the propery type is nullable.
        /// </summary>
        public void TestFlowExecutionExtensionWithNullableMembers()
        {
            // Uses the same name, setup and cleanup as the regeneration test, but with a single
            // member marked AllowNull.
            string dataStructureName = "TmpTest_FlowExecExt";
            
            // Clean before test
            FlowExecutionExtensionDataStructure definedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
            // Clears a structure left by the earlier test or an earlier run under this name.
            if (definedDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // prep the data strucuture
            FlowExecutionExtensionDataStructure dataStructure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataStructureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember
                    {
                        // With AllowNull set and int as the related type, the checks below expect
                        // the property to be a nullable int.
                        RelationshipName = "number1",
                        AllowNull = true,
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };
            
            // The finally block runs cleanup even when a step in the try throws, so a failed run
            // does not leave the structure or its table behind.
            try
            {
                // Create a test data structure
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

                // Reload data structure
                FlowExecutionExtensionDataStructure reLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                    (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;

                // Assert the data structure is generated
                FrameworkUnitTestAssertion.AssertNotNull(reLoadedDataStructure, "The data structure is not found");
                // Name and namespace must match the values given at creation.
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeName == dataStructureName,
                    "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeNameSpace == TEST_NAMESPACE,
                    "The data structure has a wrong namespace");
                // Compared with the length of the array given at creation, which is 1 here.
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.Children.Length == dataStructure.Children.Length,
                    "The data structure has a wrong number of properties");
                // The runtime type must exist before its property can be inspected.
                Type runtimeDataType = TypeUtilities.FindTypeByFullName(reLoadedDataStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.Assert(runtimeDataType != null, "The data type is not available");

                // Validate a propery type
                PropertyInfo propInfo = runtimeDataType.GetProperty("number1");
                // The property name comes straight from the member's RelationshipName.
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have a property 'number1'");
                // Together these two checks describe int? for this member: the type's inner type
                // must be int, and the type itself must report as nullable.
                FrameworkUnitTestAssertion.Assert(propInfo.PropertyType.GetInnerType() == typeof(int), 
                    "The property inner type is not Int32");
                FrameworkUnitTestAssertion.Assert(propInfo.PropertyType.IsNullable(), 
                    "The property type is not nullable");
            }
            finally
            {
                // Clean
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName
                    (UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
                // Drops the table tied to the type name if it is still present after the structure
                // was removed.
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
                
            }
        }
        
        /// <summary>
        /// Create a data structure in a dotted namespace and check it is reloaded with that namespace.
        /// </summary>
        public void TestFlowExecutionExtensionWithRedundantNamespace()
        {
            // Uses the same type name as the tests above, but under a namespace that contains a
            // dot.
            string dataStructureName = "TmpTest_FlowExecExt";
            // The namespace repeats one segment. The test expects the structure to be found under
            // exactly this string after the round trip.
            string namespaceName = "Testing.Testing";

            // Clean before test
            FlowExecutionExtensionDataStructure definedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                (UserContextHolder.GetCurrent(), namespaceName, dataStructureName) as FlowExecutionExtensionDataStructure;
            // Only a structure under this dotted namespace is removed here, since the lookup uses
            // namespaceName rather than TEST_NAMESPACE.
            if (definedDataStructure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceName, dataStructureName);

            // Read once and reused for both table checks below.
            string connectionString = Settings.GetSettings().GetDatabaseConnectionString();
            // The table name depends only on the type name, not on the namespace, so this is the
            // same table the other tests in this class drop.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
            if (DatabaseDriver.DoesTableExist(connectionString, tableName))
            {
                DatabaseDriver.DeleteTable(connectionString, tableName);
            }

            string tableNameForDefinedDataStructure = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
            if (DatabaseDriver.DoesTableExist(connectionString, tableNameForDefinedDataStructure))
            {
                DatabaseDriver.DeleteTable(connectionString, tableNameForDefinedDataStructure);
            }

            // prep the data strucuture
            FlowExecutionExtensionDataStructure dataStructure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataStructureName,
                DataTypeNameSpace = namespaceName,
                Children = new[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // These members do not set AllowNull, and the checks below expect exactly
                        // string and int.
                        RelationshipName = "Name",
                        RelatedToDataType = typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "Age",
                        RelatedToDataType = typeof(int).FullName
                    }
                }
            };
            // Steps sit inside try so that the finally cleanup runs whether or not one of them
            // throws.
            try
            {
                // Create a test data structure
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

                // Reload data structure
                FlowExecutionExtensionDataStructure reLoadedDataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName
                    (UserContextHolder.GetCurrent(), namespaceName, dataStructureName) as FlowExecutionExtensionDataStructure;

                // Assert the data structure is generated
                FrameworkUnitTestAssertion.AssertNotNull(reLoadedDataStructure, $"Data structure is not found with the name {dataStructure.DataTypeFullName}");
                // State is read from the object that was passed to AddDataStructure, and it must
                // differ from INVALID after the add.
                FrameworkUnitTestAssertion.Assert(dataStructure.State != FlowExecutionExtensionDataStructure.INVALID, $"Data Structure with the name {dataStructure.DataTypeFullName} should not have Invalid State");
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeName == dataStructureName, $"The data structure has a wrong name. Expected {dataStructureName} and Actual {reLoadedDataStructure.DataTypeName}");
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.DataTypeNameSpace == namespaceName, $"The data structure has a wrong namespace. Expected: {reLoadedDataStructure.DataTypeNameSpace} and Actual: {namespaceName}");
                // Two members were defined, so two children are expected.
                FrameworkUnitTestAssertion.Assert(reLoadedDataStructure.Children.Length == 2, $"The data structure has a wrong number of properties. Expected: 2 and Actual: {reLoadedDataStructure.Children.Length}");

                // Looking the type up by full name checks that a runtime type was generated for
                // the structure in the dotted namespace.
                Type runtimeDataType = TypeUtilities.FindTypeByFullName(reLoadedDataStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(runtimeDataType, "The type is not available");

                // Validate a propery
                PropertyInfo nameProperty = runtimeDataType.GetProperty("Name");
                // GetProperty returns null when the generated type has no public property named
                // Name.
                FrameworkUnitTestAssertion.AssertNotNull(nameProperty, "The data type does not have a property 'Name'");
                // Exact type equality. Since string is a reference type, no nullable wrapper
                // applies here.
                FrameworkUnitTestAssertion.Assert(nameProperty.PropertyType == typeof(string), "The property 'Name' type is not string");

                PropertyInfo ageProperty = runtimeDataType.GetProperty("Age");
                FrameworkUnitTestAssertion.AssertNotNull(ageProperty, "The data type does not have a property 'Age'");
                // Exact comparison with int, so a nullable int property would fail this check.
                FrameworkUnitTestAssertion.Assert(ageProperty.PropertyType == typeof(int), "The property 'Age' type is not int");
            }
            finally
            {
                // Clean
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceName, dataStructureName) != null)
                {
                    // This cleanup removes only the structure record through the service; no table
                    // drop follows in this test.
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), namespaceName, dataStructureName);
                }
            }
        }
    }
}
