/*
 * Integration tests, in one part of a partial test class, that create a flow execution extension
 * data structure through DataStructureService, read it back, and inspect the .NET type resolved
 * for it by reflection. Each test runs in the same order: remove any leftover structure and its
 * database table, build a structure with two members, add it, fetch it by namespace and name, and
 * assert on its name, namespace, member count and properties. It then removes the structure and
 * table again. All three tests use the same structure name in the same namespace, so each test's
 * opening cleanup also clears whatever another test left behind in the service and the database.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using DocumentFormat.OpenXml.Spreadsheet;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using NUnitTest = NUnit.Framework.TestAttribute;
using TestFixture = NUnit.Framework.TestFixtureAttribute;
using TestFixtureSetUp = NUnit.Framework.OneTimeSetUpAttribute;
using TestFixtureTearDown = NUnit.Framework.OneTimeTearDownAttribute;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Checks that members whose names are C# keywords ("class", "catch") still yield a usable
        /// type. The asserts below expect properties named "Class" and "Catch", with the first
        /// letter upper-cased, on the resolved type.
        /// </summary>
        public void TestFlowExecutionExtensionDataStructureMemberIsKeyword()
        {
            // start clean, delete if structure exists
            string structureName = "TmpTest_FlowExecExt";
            // The pattern match removes the leftover only when it is a
            // FlowExecutionExtensionDataStructure, so a structure of another kind under the same
            // name stays. The final cleanup, by contrast, removes anything non-null.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) is FlowExecutionExtensionDataStructure structureTmp)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            // Drops the table derived from the structure name so that the add below does not meet
            // a table from an earlier run.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            // Kept in a variable because the end-of-test cleanup reuses it. It is computed by the
            // same helper from the same name as the call above, so it names the same table.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // Two members are built, each with RelationshipName as the member name and
            // RelatedToDataType as a type full name, here "System.String" and "System.Int32" from
            // typeof(...).FullName.
            var structure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = structureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "class",
                        RelatedToDataType =  typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "catch",
                        RelatedToDataType =  typeof(int).FullName
                    }
                }
            };

            // The structure is added and then read back by namespace and name rather than trusted
            // from the local object, so the asserts check what the service stored. The "as" cast
            // gives null both when nothing is found and when a different kind of structure comes
            // back, and the AssertNotNull below covers both cases.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);
            FlowExecutionExtensionDataStructure result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) as FlowExecutionExtensionDataStructure;
            Assert.AssertNotNull(result, "The data structure is not found");
            Assert.Assert(result.DataTypeName == structureName, "The data structure has a wrong name");
            Assert.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Two children were added, so any other count means a member was dropped or duplicated
            // when the structure was saved.
            Assert.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");
            // Resolves the type by the stored structure's full name. A null result means no type
            // for the structure could be found, which the next assert reports.
            Type resultType = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);
            Assert.Assert(resultType != null, "The data type is not available");
            // Type.GetProperty(string) matches only public properties and compares names
            // case-sensitively, so the member "class" must surface as a public property spelled
            // exactly "Class".
            Assert.AssertNotNull(resultType.GetProperty("Class"), "The data type does not have a property 'Class'");
            Assert.AssertNotNull(resultType.GetProperty("Catch"), "The data type does not have a property 'Catch'");

            // Cleanup mirrors the opening steps, keyed by the same name: the structure is removed
            // first, then its table.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Same flow as the keyword test, but the member names "bool" and "int" are C# keywords
        /// that alias framework types. The asserts expect properties named "Bool" and "Int".
        /// </summary>
        public void TestFlowExecutionExtensionDataStructureMemberIsClassName()
        {
            // start clean, delete if structure exists
            string structureName = "TmpTest_FlowExecExt";
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) is FlowExecutionExtensionDataStructure structureTmp)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            var structure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = structureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // The member named "bool" is declared as a string and "int" as an int, so
                        // a member's name does not have to match its type.
                        RelationshipName = "bool",
                        RelatedToDataType =  typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "int",
                        RelatedToDataType =  typeof(int).FullName
                    }
                }
            };

            // Added and then read back by namespace and name, exactly as in the keyword test, so
            // the asserts inspect the stored structure.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);
            FlowExecutionExtensionDataStructure result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) as FlowExecutionExtensionDataStructure;
            Assert.AssertNotNull(result, "The data structure is not found");
            Assert.Assert(result.DataTypeName == structureName, "The data structure has a wrong name");
            Assert.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            Assert.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");
            Type resultType = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);
            Assert.Assert(resultType != null, "The data type is not available");
            // The same PropertyInfo variable is reused for both lookups, and each assert checks
            // the value assigned just before it.
            PropertyInfo prop = resultType.GetProperty("Bool");
            Assert.AssertNotNull(prop, "The data type does not have a property 'Bool'");
            prop = resultType.GetProperty("Int");
            Assert.AssertNotNull(prop, "The data type does not have a property 'Int'");


            // Removes the structure whatever its kind, then its table. The table check appears
            // twice because the helper call and tableName both name the same table.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
        /// <summary>
        /// Checks generation with ordinary member names. Instead of fixed property names, it walks
        /// the stored children and looks each one up on the resolved type.
        /// </summary>
        public void TestFlowExecutionExtensionDataStructureIsGenerated()
        {
            // start clean, delete if structure exists
            string structureName = "TmpTest_FlowExecExt";
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) is FlowExecutionExtensionDataStructure structureTmp)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            var structure = new FlowExecutionExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = structureName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // Plain lower-case names ending in a digit, neither of which is a C#
                        // keyword.
                        RelationshipName = "text1",
                        RelatedToDataType =  typeof(string).FullName
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType =  typeof(int).FullName
                    }
                }
            };

            // Same add-then-reread step as in the other tests. A missing structure or one of
            // another kind both end as a null result.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), structure);
            FlowExecutionExtensionDataStructure result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) as FlowExecutionExtensionDataStructure;
            Assert.AssertNotNull(result, "The data structure is not found");
            Assert.Assert(result.DataTypeName == structureName, "The data structure has a wrong name");
            Assert.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            Assert.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");
            Type resultType = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);
            Assert.Assert(resultType != null, "The data type is not available");
            // Iterates the children as read back from the service, not the local array, so a
            // member renamed on save would be looked up under its stored name.
            foreach (DefinedDataTypeDataMember memberType in result.Children)
            {
                // The lookup uses RelationshipName exactly as stored, and GetProperty(string) is
                // case-sensitive. This means "text1" must appear as a public property with exactly
                // that spelling.
                PropertyInfo memberProperty = resultType.GetProperty(memberType.RelationshipName);
                Assert.AssertNotNull(memberProperty, "The data type does not have a property '" + memberType.RelationshipName + " '");
            }

            // Final cleanup, in the same order as at the start: the structure is removed first,
            // then the table named from the structure name.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
