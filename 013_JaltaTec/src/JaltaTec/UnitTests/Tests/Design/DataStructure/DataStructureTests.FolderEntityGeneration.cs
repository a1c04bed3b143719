/*
 * Tests that the data structure service turns a folder-entity definition into a runtime .NET type
 * whose public properties match the defined members. The generation, regeneration and nullable
 * tests share one flow: remove any leftover structure and table under a fixed name, add a new
 * definition, read it back, resolve the generated type by its full name, and check its properties
 * by reflection. All three use the same name, so they rely on running one after another and on
 * each run removing what an earlier run left behind. The import test creates nothing and removes
 * nothing. It only checks a structure that must already exist under TEST_NAMESPACE.
 */
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Checks that adding a folder entity with a string member and an int member produces a
        /// stored structure and a loadable type with one property per member.
        /// </summary>
        public void TestFolderEntityIsGenerated()
        {
            // The nullable and regeneration tests use this same name too, so running them at the
            // same time would make them remove each other's structure and table.
            string dataTypeName = "TmpTest_FolderEntity";

            // clean up if needed

            FolderEntityDataStructure tempEnum = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;
            // The result is cast with "as", so a structure stored under this name that is not a
            // FolderEntityDataStructure gives null here and is not removed by this step.
            if (tempEnum != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // The table name comes from the type name, so a table left by an earlier failed run is
            // dropped before generation starts.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            // The name is kept in a variable so the cleanup at the end of the method can use it.
            string dataTypeTableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
            }

            // generate new data structure

            FolderEntityDataStructure dataStruct = new FolderEntityDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember{ RelationshipName="text1", RelatedToDataType = typeof(string).FullName},
                    new DefinedDataTypeDataMember{ RelationshipName="number1", RelatedToDataType = typeof(int).FullName}
                }
            };

            // The definition has two members, text1 (System.String) and number1 (System.Int32).
            // The checks below expect exactly those two to come back as children and as
            // properties.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStruct);

            // check things are o'k

            FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;

            // The structure is read back from the service rather than using dataStruct, so these
            // checks test what was stored, not the object built above.
            FrameworkUnitTestAssertion.AssertNotNull(dataType, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeName == dataTypeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // The two children defined above give a count of 2, so any member added or dropped
            // during storage fails this check.
            FrameworkUnitTestAssertion.Assert(dataType.Children.Length == 2, "The data structure has a wrong number of properties");

            // The type is looked up by the full name of the stored structure. If this returns
            // null, the type was not generated or cannot be found under that name.
            Type realDataType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(realDataType != null, "The data type is not available");

            foreach (var prop in dataType.Children)
            {
                // Type.GetProperty(string) matches public properties by exact, case-sensitive
                // name, so each RelationshipName must appear unchanged as a property name.
                PropertyInfo propInfo = realDataType.GetProperty(prop.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have a property '" + prop.RelationshipName + " '");
            }

            // cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // The end of the test runs only if nothing above threw, because there is no
            // try/finally here. Leftovers from a failed run are removed by the opening cleanup of
            // the next run.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
        }


        /// <summary>
        /// Checks that saving an existing folder entity with a new member list rebuilds its type.
        /// The same setup and checks as the generation test run first, then the changed structure
        /// is saved and checked again.
        /// </summary>
        public void TestFolderEntityIsReGenerated()
        {
            string dataTypeName = "TmpTest_FolderEntity";

            // clean up if needed

            FolderEntityDataStructure tempEnum = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;
            // This is the same leftover removal as in the generation test, for the same shared
            // name.
            if (tempEnum != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            string dataTypeTableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
            }

            // generate new data structure

            FolderEntityDataStructure dataStruct = new FolderEntityDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember{ RelationshipName="text1", RelatedToDataType = typeof(string).FullName},
                    new DefinedDataTypeDataMember{ RelationshipName="number1", RelatedToDataType = typeof(int).FullName}
                }
            };

            // The first version has the members text1 and number1.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStruct);

            // check things are o'k

            FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(dataType, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeName == dataTypeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two children are expected here, before the change. After the save, three are
            // expected.
            FrameworkUnitTestAssertion.Assert(dataType.Children.Length == 2, "The data structure has a wrong number of properties");

            Type realDataType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(realDataType != null, "The data type is not available");

            foreach (var prop in dataType.Children)
            {
                PropertyInfo propInfo = realDataType.GetProperty(prop.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have a property '" + prop.RelationshipName + " '");
            }

            // change data type

            dataType.Children = new[]
                {
                    new DefinedDataTypeDataMember{ RelationshipName="text2", RelatedToDataType = typeof(string).FullName},
                    new DefinedDataTypeDataMember{ RelationshipName="number2", RelatedToDataType = typeof(int).FullName},
                    new DefinedDataTypeDataMember{ RelationshipName="date2", RelatedToDataType = typeof(DateTime).FullName}
                };

            // The instance read back from the service is saved with its children replaced by
            // text2, number2 and date2. It is saved through SaveDataStructure, not added again, so
            // the structure keeps the same name and namespace.
            DataStructureService.Instance.SaveDataStructure(UserContextHolder.GetCurrent(), dataType);

            // check things are o'k

            FolderEntityDataStructure dataTypeChanged = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;

            // The structure is fetched again instead of reusing dataType, so the counts and names
            // come from storage after the save.
            FrameworkUnitTestAssertion.AssertNotNull(dataTypeChanged, "The changed data type data structure is not found");
            FrameworkUnitTestAssertion.Assert(dataTypeChanged.DataTypeName == dataTypeName, "The changed data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataTypeChanged.DataTypeNameSpace == TEST_NAMESPACE, "The changed data structure has a wrong namespace");
            // Three children are expected, one for each member assigned before the save: 3, not 2
            // + 3, so the old members must not be kept next to the new ones in the stored list.
            FrameworkUnitTestAssertion.Assert(dataTypeChanged.Children.Length == 3, "The changed data structure has a wrong number of properties");

            // The type must resolve to the rebuilt version. The loop below looks for text2,
            // number2 and date2, and none of these existed on the first version, so an unchanged
            // type fails there.
            Type realDataTypeChanged = TypeUtilities.FindTypeByFullName(dataTypeChanged.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(realDataTypeChanged != null, "The changed data type is not available");

            foreach (var prop in dataTypeChanged.Children)
            {
                // Only the new member names are looked up. The test does not check whether text1
                // or number1 are still present on the rebuilt type.
                PropertyInfo propInfo = realDataTypeChanged.GetProperty(prop.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The changed data type does not have a property '" + prop.RelationshipName + " '");
            }


            // cleanup
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            // The same end-of-test cleanup as in the generation test. It also runs only if no
            // earlier step threw.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
        }


        /// <summary>
        /// Checks a folder entity that must already be stored under TEST_NAMESPACE as
        /// UnitTestsFolderEntity. The test neither creates nor removes it.
        /// </summary>
        public void TestFolderEntityIsImported()
        {
            string dataTypeName = "UnitTestsFolderEntity";

            // This maps each expected property name to its exact CLR type. The loop below checks
            // that both the name and the type match.
            Dictionary<string, Type> expProps = new Dictionary<string, Type>();
            expProps.Add("text1", typeof(string));
            expProps.Add("number1", typeof(int));

            // check things are o'k

            FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(dataType, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeName == dataTypeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Exactly two members are expected, matching the two entries in expProps.
            FrameworkUnitTestAssertion.Assert(dataType.Children.Length == 2, "The data structure has a wrong number of properties");

            Type realDataType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
            FrameworkUnitTestAssertion.Assert(realDataType != null, "The data type is not available");

            // GetProperties() returns the public properties once, so each expected name is
            // searched in that array rather than through repeated reflection calls.
            PropertyInfo[] typeProps = realDataType.GetProperties();
            foreach (var expProp in expProps)
            {
                // FirstOrDefault with an exact Name comparison returns null when the property is
                // missing, and the next assertion reports that.
                PropertyInfo propInfo = typeProps.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have an expected property '{0}'", expProp.Key);
                // This compares types exactly. A property of type Nullable<int> for "number1"
                // would fail, because it is not equal to typeof(int).
                FrameworkUnitTestAssertion.Assert(propInfo.PropertyType == expProp.Value, "The data type has a property '{0}' with a wrong type", expProp.Key);
            }
        }

        /// <summary>
        /// Checks that a member marked AllowNull produces a property whose type is nullable but
        /// still has Int32 as its inner type.
        /// </summary>
        public void TestFolderEntityWithNullableMembers()
        {
            string dataTypeName = "TmpTest_FolderEntity";

            // clean up if needed

            FolderEntityDataStructure tempEnum = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;
            // This is the same leftover removal as in the other tests that use
            // TmpTest_FolderEntity.
            if (tempEnum != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

            string dataTypeTableName = ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
            }

            // generate new data structure

            FolderEntityDataStructure dataStruct = new FolderEntityDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = dataTypeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember{ RelationshipName="number1", AllowNull=true, RelatedToDataType = typeof(int).FullName}
                }
            };

            
            // Adding and checking are wrapped in try/finally, so the structure and its table are
            // removed even if AddDataStructure or an assertion throws.
            try
            {

                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataStruct);

                // check things are o'k

                FolderEntityDataStructure dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) as FolderEntityDataStructure;

                FrameworkUnitTestAssertion.AssertNotNull(dataType, "The data structure is not found");
                FrameworkUnitTestAssertion.Assert(dataType.DataTypeName == dataTypeName, "The data structure has a wrong name");
                FrameworkUnitTestAssertion.Assert(dataType.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                // The expected count comes from dataStruct rather than a literal: one child here,
                // because only number1 is defined.
                FrameworkUnitTestAssertion.Assert(dataType.Children.Length == dataStruct.Children.Length, "The data structure has a wrong number of properties");

                Type realDataType = TypeUtilities.FindTypeByFullName(dataType.DataTypeFullName, true);
                FrameworkUnitTestAssertion.Assert(realDataType != null, "The data type is not available");

                PropertyInfo propInfo = realDataType.GetProperty("number1");
                FrameworkUnitTestAssertion.AssertNotNull(propInfo, "The data type does not have a property 'number1'");
                // GetInnerType must give Int32 here. In the import test, by contrast, the property
                // type itself must equal typeof(int).
                FrameworkUnitTestAssertion.Assert(propInfo.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
                // Together with the inner-type check, this expects AllowNull=true on an int member
                // to change the generated property type. The member's name and its inner type stay
                // the same.
                FrameworkUnitTestAssertion.Assert(propInfo.PropertyType.IsNullable(), "The property type is not nullable");

            }
            finally
            {
                // cleanup
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataTypeName);

                // These table checks are inside the finally block, so each drop runs after the
                // structure has been removed, whether or not the test body completed.
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName)))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataTypeName));

                // The stored table name from before the try block is used here, so the cleanup
                // does not depend on any variable declared inside the try block.
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), dataTypeTableName);
            }
        }
    }
}
