/*
 * Tests for creating data structures, using the platform's structure service, ORM and database
 * driver. Two tests store nested JSON in a JsonDataStructure record and run
 * JsonDataStructureHelper.GenerateJsonDataStructure on it. They then look up each generated
 * SimpleFlowStructure by namespace and name, check its property count, and delete it. Three tests
 * build SimpleDataStructure definitions directly: one adds a structure successfully, one expects a
 * name clash with an enum to be rejected, and one expects duplicate member names to leave the
 * structure invalid. Each simple-structure test removes any structure and table with its type name
 * both before and after running, so reruns start from the same state.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Every generated structure is found under the fixed "Decisions.JsonStructures" namespace.
        /// The test expects the root to be named after testName and the nested objects to be named
        /// DemographicData2, Agent2 and Marketing2.
        /// </summary>
        public void TestJSONWithNestedType()
        {
            // A fresh id for the JSON source record, so this run's record is kept apart from any
            // record left by another run.
            string guid = Guid.NewGuid().ToString();
            // The JSON has three object levels: the root holds DemographicData, which holds Agent
            // and Marketing, and each of those holds one string. These counts are what the
            // assertions below check: 1, 2, 1 and 1.
            string jsonTestData = @"{
           ""DemographicData"":{
            ""Agent"":{
                ""agentID"": ""no.agent""
              },
            ""Marketing"":{
                ""source"": ""Mass Market""
              }
            }
         }";

            string testName = "TmpTest_TestJSONWithNestedType";
            // The record is deleted only if the fetch finds something; a null result skips
            // straight to building a new one.
            JsonDataStructure dsdb = new ORM<JsonDataStructure>().Fetch(guid);

            if (dsdb != null)
            {
                dsdb.Delete();
            }

            dsdb = new JsonDataStructure();
            dsdb.DataTypeNamespace = "Decisions.JsonStructures";
            dsdb.JsonDataStructureId = guid;
            dsdb.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            dsdb.EntityName = testName;
            // An empty array rather than null is passed for the factory list.
            dsdb.ClassesToGenerateFactories = new string[] { };
            // The generator reads the JSON as UTF-8 bytes, not as a string.
            dsdb.JsonData = Encoding.UTF8.GetBytes(jsonTestData);

            try
            {
                // Generation has to run before the lookups, because the structures they query are
                // created by this call.
                string returnString = JsonDataStructureHelper.GenerateJsonDataStructure(dsdb);

                // The lookup returns the base data structure type, and the as cast gives null when
                // the result is not a SimpleFlowStructure. AssertNotNull then reports that case as
                // not found.
                SimpleFlowStructure parentStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", testName) as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(parentStructure, "Parent structure is not found");
                // The root holds only DemographicData, so it must have exactly one child.
                FrameworkUnitTestAssertion.Assert(parentStructure.Children.Length == 1, "Parent data structure should have 1 property");

                SimpleFlowStructure DemographicData = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", "DemographicData2") as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(DemographicData, "DemographicData structure is not found");
                // DemographicData holds two objects, Agent and Marketing, which gives two
                // children.
                FrameworkUnitTestAssertion.Assert(DemographicData.Children.Length == 2, "DemographicData data structure should have 2 property");

                SimpleFlowStructure agent = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", "Agent2") as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(agent, "Agent structure is not found");
                FrameworkUnitTestAssertion.Assert(agent.Children.Length == 1, "Agent data structure should have 1 property");

                SimpleFlowStructure marketing = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", "Marketing2") as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(marketing, "Marketing structure is not found");
                FrameworkUnitTestAssertion.Assert(marketing.Children.Length == 1, "Marketing data structure should have 1 property");

                // Each generated structure is deleted one by one; removing the root is not relied
                // on to remove the nested ones.
                parentStructure.Delete();
                DemographicData.Delete();
                agent.Delete();
                marketing.Delete();
            }
            finally
            {
                // The finally block deletes the JSON source record even when generation, a lookup
                // or an assertion throws.
                dsdb.Delete();
            }
        }

        /// <summary>
        /// An array of objects sits under a wrapper object whose name differs from the array key
        /// only by a trailing "s". The test checks how the generated types for Products and Product
        /// are named, and that the array members are merged into one type.
        /// </summary>
        public void TestJSONWithNestedStructureWithSimilarName()
        {
            string guid = Guid.NewGuid().ToString();
            // The eight array elements use different sets of keys. Their union is type,
            // salesDealerCode and extension, which is why a 3-property item type is expected.
            string jsonTestData = @"{
           ""Products"":{
      ""Product"":[
              {
                ""type"":""ACCESS""
              },
              {
                ""type"":""DSL""
              },
              {
                ""type"":""VOIP"",
            ""salesDealerCode"":""URBUYTL""
              },
              {
                ""type"":""INTERNET"",
            ""extension"":""GIGAPOWER"",
            ""salesDealerCode"":""URBUYTL""
              },
              {
                ""type"":""FTV"",
            ""salesDealerCode"":""URBUYTL""
              },
              {
                ""type"":""DTV"",
            ""salesDealerCode"":""1777493""
              },
              {
                ""type"":""ATT_TV""
               },
               {
                ""type"":""Video_Fiber""
                }
               ]
              }
            }";

            string testName = "TmpTest_TestJSONWithNestedStructureWithSimilarName";
            JsonDataStructure dsdb = new ORM<JsonDataStructure>().Fetch(guid);

            if (dsdb != null)
            {
                dsdb.Delete();
            }

            dsdb = new JsonDataStructure();
            dsdb.DataTypeNamespace = "Decisions.JsonStructures";
            dsdb.JsonDataStructureId = guid;
            dsdb.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            dsdb.EntityName = testName;
            dsdb.ClassesToGenerateFactories = new string[] { };
            dsdb.JsonData = Encoding.UTF8.GetBytes(jsonTestData);

            try
            {
                string returnString = JsonDataStructureHelper.GenerateJsonDataStructure(dsdb);

                SimpleFlowStructure parentStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", testName) as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(parentStructure, "Parent structure is not found");
                FrameworkUnitTestAssertion.Assert(parentStructure.Children.Length == 1, "Parent data structure should have 1 property");

                // The assertions expect the structure found under the name "Product" to hold one
                // list-typed child, which is the array. The variable name and the messages do not
                // match that name.
                SimpleFlowStructure marketing = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", "Product") as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(marketing, "products structure is not found");
                FrameworkUnitTestAssertion.Assert(marketing.Children.Length == 1, "Products data structure should have 1 property");
                // FirstOrDefault is safe here because the assertion just above requires exactly
                // one child.
                FrameworkUnitTestAssertion.Assert(marketing.Children.FirstOrDefault().IsList, "Property 'Product' should be IsList");

                SimpleFlowStructure prod = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", "Product2") as SimpleFlowStructure;
                FrameworkUnitTestAssertion.AssertNotNull(prod, "product structure is not found");
                // Product2 is expected to be the array item type, with one property for each
                // distinct key across all elements: 3.
                FrameworkUnitTestAssertion.Assert(prod.Children.Length == 3, "Product data structure should have 3 property");

                parentStructure.Delete();
                marketing.Delete();
                prod.Delete();
            }
            finally
            {
                // The source record is always removed. The three generated structures are removed
                // only if every assertion above passes.
                dsdb.Delete();
            }
        }

        /// <summary>
        /// Adds a two-member SimpleDataStructure through the service, then reads it back by
        /// namespace and name and checks the name, namespace and member count.
        /// </summary>
        public void TestSimpleDataStructurePass()
        {
            string name = "TmpTest_SimpleData";

            //delete any data structure with the same name if already exists
            SimpleDataStructure temp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as SimpleDataStructure;
            if (temp != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            // Drops any table left behind for this type name, so the add below does not run into
            // an existing table.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));

            // The table name comes from ORMEntityAttribute.GetTableNameFromTypeName. It is kept in
            // a local variable so the cleanup at the end checks the same name.
            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(name);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            SimpleDataStructure data = new SimpleDataStructure();
            data.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            // The definition is flagged as being in add mode before it is handed to
            // AddDataStructure.
            data.IsAddMode = true;
            data.DataTypeName = name;
            data.DataTypeNameSpace = TEST_NAMESPACE;
            // One string member and one int member, each named by its type's FullName. The count
            // check further down expects exactly these 2.
            data.Children = new DefinedDataTypeDataMember[] {
                new DefinedDataTypeDataMember(){
                    RelationshipName = "text1",
                    RelatedToDataType = typeof(string).FullName,
                },
                new DefinedDataTypeDataMember(){
                    RelationshipName = "number1",
                    RelatedToDataType = typeof(int).FullName,
                }
            };

            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), data);

            // The structure is read back through the service instead of using the local object, so
            // the checks run against what the service returns for this namespace and name.
            SimpleDataStructure simpleData = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as SimpleDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(simpleData, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(simpleData.DataTypeName == name, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(simpleData.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(simpleData.Children.Length == 2, "The data structure has a wrong number of properties");


            // Cleanup runs only if every assertion has passed. A failed assertion leaves the
            // structure and table for the next run's pre-cleanup to remove.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Stores an enum under a namespace and name, then expects storing a SimpleDataStructure
        /// with the same namespace and name to fail with a BusinessRuleException.
        /// </summary>
        public void TestSimpleDataStructureDuplicateNameAndNamespace()
        {
            string name = "TmpTest_DupSimpleData";

            //delete any data structure with the same name if already exists
            SimpleDataStructure temp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as SimpleDataStructure;
            if (temp != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));

            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(name);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }


            // An older enum with this name would be missed by the SimpleDataStructure cast above,
            // so it is looked up and removed separately.
            EnumDataType enumData = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as EnumDataType;
            if (enumData != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            //add new enum data structure
            enumData = new EnumDataType();
            enumData.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            enumData.DataTypeName = name;
            enumData.DataTypeNameSpace = TEST_NAMESPACE;
            // Three values are given. The test does not depend on the values themselves; it only
            // needs the enum to take the name.
            enumData.Values = new EnumValue[] {
                new EnumValue()
                {
                    ValueName = "value1",
                },
                new EnumValue()
                {
                    ValueName = "value2",
                },
                new EnumValue()
                {
                    ValueName = "value3",
                }
            };
            // The enum has to be stored before the structure is built, so that its name is already
            // taken when data.Store runs.
            enumData.Store();

            SimpleDataStructure data = new SimpleDataStructure();
            data.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            data.IsAddMode = true;
            data.DataTypeName = name;
            data.DataTypeNameSpace = TEST_NAMESPACE;
            data.Children = new DefinedDataTypeDataMember[] {
                new DefinedDataTypeDataMember(){
                    RelationshipName = "text2",
                    RelatedToDataType = typeof(string).FullName,
                },
                new DefinedDataTypeDataMember(){
                    RelationshipName = "number2",
                    RelatedToDataType = typeof(int).FullName,
                }
            };

            //this should fail because an enum data structure exists already with the same name
            try
            {
                // Unlike the add test, this one stores directly through Store on the entity rather
                // than through AddDataStructure.
                data.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // The expected message is built from DataTypeFullName, so a change to how the full
                // name combines namespace and name changes the text this check looks for.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains(String.Format("The data type with the name {0} exists already", data.DataTypeFullName)), "Should have an error about existing another data structure with the same name");
            }

            // The enum is removed first. The lookup after it then removes anything still
            // registered under the name.
            enumData.Delete();

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Two members share the name text1. Storing does not throw; instead the structure must end
        /// up INVALID, with a validation issue on a member.
        /// </summary>
        public void TestSimpleDataStructureDuplicateMembers()
        {
            // Uses the same type name as TestSimpleDataStructurePass, so the cleanup before and
            // after decides whether the two tests interfere with each other.
            string name = "TmpTest_SimpleData";

            //delete any data structure with the same name if already exists
            SimpleDataStructure temp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) as SimpleDataStructure;
            if (temp != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));

            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(name);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            SimpleDataStructure data = new SimpleDataStructure();
            data.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            data.IsAddMode = true;
            data.DataTypeName = name;
            data.DataTypeNameSpace = TEST_NAMESPACE;
            // Each member gets its own id, made with Guid format "N" (32 hex digits, no hyphens).
            // This keeps the members distinct even though their names match.
            data.Children = new DefinedDataTypeDataMember[] {
                new DefinedDataTypeDataMember(){
                    RelationshipName = "text1",
                    RelatedToDataType = typeof(string).FullName,
                    Id = Guid.NewGuid().ToString("N")
                },
                new DefinedDataTypeDataMember(){
                    RelationshipName = "text1",
                    RelatedToDataType = typeof(int).FullName,
                    Id = Guid.NewGuid().ToString("N")
                }
            };

            //this should pass with a validation issue because two properties have the same name
            data.Store();
            // The assertion expects Store to save the structure and mark it
            // DefinedDataStructure.INVALID rather than reject it.
            FrameworkUnitTestAssertion.Assert(data.State == DefinedDataStructure.INVALID, "Data Structure should have Invalid State");
            // The issue is checked on the last child, the second text1. The check is a substring
            // match on "duplicated field name", so a change to the reason wording breaks this
            // test.
            FrameworkUnitTestAssertion.Assert(data.Children.Last().GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");

            // Removes the invalid structure and any table made for its name, so the next test that
            // uses TmpTest_SimpleData starts clean.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, name);

            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(name));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
