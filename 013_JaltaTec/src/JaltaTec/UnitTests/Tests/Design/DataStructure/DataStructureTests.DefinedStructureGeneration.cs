/*
 * Integration tests for defined data structures: each one drives the shared DataStructureService
 * singleton for the current user context and then checks, by reflection, the runtime type that the
 * structure produces. The create, regenerate and nullable tests share one structure name under
 * TEST_NAMESPACE, so each first removes any leftover structure record and table, then builds and
 * adds a DefinedDataStructure, reads it back, and removes both again at the end. The import test
 * only reads a structure that must already exist and leaves it in place. Tables are handled
 * directly through DynamicORM.DatabaseDriver, using the connection string from the service-layer
 * settings.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using NUnit.Framework;

using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        
        /// <summary>
        /// Checks that adding a two-member structure stores it with the given name, namespace and
        /// member count, and yields a loadable type with one property per member. It runs in a
        /// fixed order: clean leftovers, add, read back, check the type, clean up.
        /// </summary>
        public void TestDefinedDataStructureIsGenerated()
        {
            // The regenerate and nullable tests use this same name, so every one of them must
            // clear leftovers first or a prior run's structure or table would collide with the
            // add.
            string DTName = "TmpTest_DefinedData";

            // Remove all leftovers if any
            var existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            // Removal goes through the service only when the lookup found a DefinedDataStructure,
            // because the `as` cast gives null for a missing structure and also for one of another
            // kind.
            if (existingDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

            // The table is checked and dropped apart from the structure record, so a table that
            // outlived its record is also cleared before the add.
            string dtTableName = TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);

            // Same call on the same name as dtTableName.
            string dsTableName = ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
            {
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
            }

            // Add a new one
            var dataStructure = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = DTName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember
                    {
                        // RelationshipName becomes the property name checked later, and
                        // RelatedToDataType takes the CLR full name (for example "System.String")
                        // rather than a Type object.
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
            // The add is made with IsAddMode set and the folder ID of the unit-test folder;
            // nothing here checks a return value, so success is judged only by reading the
            // structure back.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            // Verify its existence
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            // The structure is re-fetched instead of reusing the local object, so these checks
            // cover what the service stored, not what the test built.
            FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeName == DTName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two members were added, text1 and number1, so a stored count other than 2 fails
            // here.
            FrameworkUnitTestAssertion.Assert(ds.Children.Length == 2, "The data structure has a wrong number of properties");

            // The generated type is found by the structure's full type name, which ties the stored
            // definition to a real runtime type.
            Type type = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(type != null, "The type is not available");
            // Only the presence of each property is checked; member types are not compared in this
            // test.
            foreach (var p in ds.Children)
            {
                // Type.GetProperty(string) matches public properties by exact, case-sensitive
                // name, so "text1" must appear in that exact form on the type.
                var prop = type.GetProperty(p.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The type does not have a property '" + p.RelationshipName + " '");
            }

            // Clean up after test
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

            // Same table cleanup as at the start; this runs only when every assertion above
            // passed, since it is not in a finally block.
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
        }

        /// <summary>
        /// Checks that saving a changed member list regenerates the type: a structure with text1
        /// and number1 is added, its children are swapped for text2, number2 and date2, it is
        /// saved, and the new type must expose all three new properties.
        /// </summary>
        public void TestDefinedDataStructureIsReGenerated()
        {
            // Shares its name with the other temporary tests, which is why the same leftover
            // cleanup follows.
            string DTName = "TmpTest_DefinedData";

            // Remove all leftovers if any
            var existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            if (existingDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

            string dtTableName = TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);

            string dsTableName = ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
            {
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
            }

            // Add a new one
            var dataStructure = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = DTName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember
                    {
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
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

            // Verify its existence
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeName == DTName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Baseline before the change: 2 members, so the later count of 3 can only come from
            // the save.
            FrameworkUnitTestAssertion.Assert(ds.Children.Length == 2, "The data structure has a wrong number of properties");

            Type type = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(type != null, "The type is not available");
            foreach (var p in ds.Children)
            {
                var prop = type.GetProperty(p.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The type does not have a property '" + p.RelationshipName + " '");
            }

            // Modify data structure
            ds.Children = new[]
            {
                new DefinedDataTypeDataMember
                {
                    // The replacement list keeps no old member names, so every property checked
                    // after the save has to come from regeneration, not from the first type.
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
            // SaveDataStructure is called on the instance read from the service, not on the one
            // built for the add, so it carries whatever the service filled in on load.
            DataStructureService.Instance.SaveDataStructure(UserContextHolder.GetCurrent(), ds);

            // Verify the changes
            var changedDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            // Fetched again after the save so the checks see the stored result of the change.
            FrameworkUnitTestAssertion.AssertNotNull(changedDS, "The changed data structure is not found");
            FrameworkUnitTestAssertion.Assert(changedDS.DataTypeName == DTName, "The changed data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(changedDS.DataTypeNameSpace == TEST_NAMESPACE, "The changed data structure has a wrong namespace");
            // Three replacement members were assigned, so the count moves from 2 to 3.
            FrameworkUnitTestAssertion.Assert(changedDS.Children.Length == 3, "The changed data structure has a wrong number of properties");

            // The type is looked up again by full name; the check below needs this lookup to
            // return the regenerated type, because text2, number2 and date2 exist only there.
            var changedType = TypeUtilities.FindTypeByFullName(changedDS.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(changedType != null, "The changed type is not available");
            // Only the new names are checked; the test does not assert that text1 or number1 are
            // gone.
            foreach (var p in changedDS.Children)
            {
                var prop = changedType.GetProperty(p.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The changed type does not have a property '" + p.RelationshipName + " '");
            }

            // Clean up after test
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

            // Final cleanup, again outside any finally block.
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
        }

        /// <summary>
        /// Checks a structure that must already exist under TEST_NAMESPACE with this name; the test
        /// neither creates nor removes it, so it fails on a store that lacks the structure.
        /// </summary>
        public void TestDefinedDataStructureIsImported()
        {
            // Unlike the temporary tests, this name is not removed afterwards, so other tests
            // cannot have deleted it first.
            string DTName = "UnitTestsDefinedData";
            // Expected properties by name and exact CLR type; the member count below is also taken
            // from this dictionary, 4 entries.
            var expectedProps = new Dictionary<string, Type>()
            {
                { "text1",   typeof(string) },
                { "number1", typeof(int) },
                { "date1",   typeof(DateTime) },
                { "logical1", typeof(bool) }
            };

            // A missing structure or one that is not a DefinedDataStructure both arrive here as
            // null.
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeName == DTName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Compares the stored member count with the 4 expected entries, so an extra or missing
            // member fails even if the named properties are present.
            FrameworkUnitTestAssertion.Assert(ds.Children.Length == expectedProps.Count, "The data structure has a wrong number of properties");

            // The imported definition must resolve to a runtime type, just as the generated ones
            // do.
            Type type = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
            // Read once and searched per expected name, rather than calling GetProperty inside the
            // loop.
            var props = type.GetProperties();
            
            foreach (var expProp in expectedProps)
            {
                // FirstOrDefault yields null when no public property has that exact name.
                PropertyInfo prop = props.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have an expected property '{0}'", expProp.Key);
                // PropertyType must equal the expected type exactly, so a nullable Int32 would not
                // pass for number1, which is expected as plain int.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType == expProp.Value, "The data type has a property '{0}' with a wrong type", expProp.Key);
            }
        }

        /// <summary>
        /// Checks that a member marked AllowNull produces a nullable property: one Int32 member,
        /// number1, must come out as a nullable type whose inner type is Int32.
        /// </summary>
        public void TestDefineDataStructureWithNullableMembers()
        {
            // Same shared temporary name as the other generation tests.
            string DTName = "TmpTest_DefinedData";

            //Remove all leftovers if any
            var existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
            if (existingDS != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

            string dtTableName = TorveNor.Data.ORMapper.ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);

            string dsTableName = ORMEntityAttribute.GetTableNameFromTypeName(DTName);
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
            {
                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
            }

            // Add a new one with a part having a Nullable
            var dataStructure = new DefinedDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = DTName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember
                    {
                        // AllowNull is the only difference from the members in the other tests, so
                        // it alone decides the nullability checked below.
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName,
                        AllowNull = true
                    }
                }
            };

            // Here the checks run inside try, and the cleanup in finally runs even when an
            // assertion throws partway.
            try
            {
                // The add is inside the try, so a failed add still reaches the cleanup.
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStructure);

                // Verify its existence
                var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) as DefinedDataStructure;
                FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
                FrameworkUnitTestAssertion.Assert(ds.DataTypeName == DTName, "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                // Compared with the count of the locally built structure, which is 1.
                FrameworkUnitTestAssertion.Assert(ds.Children.Length == dataStructure.Children.Length, "The data structure has a wrong number of properties");

                Type type = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);
                FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
                // Looked up by its literal name, so a renamed member must change here too.
                PropertyInfo prop = type.GetProperty("number1");
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have a property 'number1'");
                // GetInnerType is expected to unwrap the nullable, so with int? the inner type is
                // Int32; a plain int member would also give Int32 here, which is why the next
                // check is needed.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
                // This is the check that separates int? from int, confirming that AllowNull
                // reached the generated type.
                FrameworkUnitTestAssertion.Assert(prop.PropertyType.IsNullable(), "The property type is not nullable");
            }
            finally
            {
                // Clean up after test
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, DTName);

                // Table cleanup inside finally, so a failed assertion does not leave the table for
                // the next run.
                if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName))
                    TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dtTableName);
                if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName))
                    TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), dsTableName);
            }
        }
    }
}
