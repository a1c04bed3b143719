/*
 * Integration tests for two kinds of data structure that run against the live service, generated
 * types and database. The SimpleFlowStructure tests add, save or look up structures through
 * DataStructureService, then resolve the generated CLR type by its full name and check its
 * properties by reflection. The XML tests build an XmlDataStructure from a sample document and
 * pass it to XmlDataStructureHelper. Successful inputs must yield a native data type found by
 * namespace and root element name, and bad inputs must raise a BusinessRuleException with a
 * specific message. Tests that share a structure name or the fixed XmlDataStructureId first delete
 * whatever a previous run left behind, so they can be rerun in any order.
 */
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Newtonsoft.Json;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;
using AssertionException = TorveNor.Utilities.FrameworkUnitTests.FrameworkAssertion;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
	public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        #region Contants


        #endregion

        #region Actual Test Methods

        /// <summary>
        /// Adds a structure with two members and checks the generated type has those properties. It
        /// then replaces the members with three new ones, saves, and checks that the type resolved
        /// under the same full name now has the three new properties.
        /// </summary>
        public void TestSimpleFlowStructureIsReGenerated()
        {
            //preparing data structures
            String structureName = "TmpTest_SimpleFlowData";
            
            // The lookup result is cast to SimpleFlowStructure, so a leftover is removed only if
            // it has that type; otherwise the add below starts from whatever is stored under the
            // name.
            DefinedDataStructure structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String) as SimpleFlowStructure;

            // Removing a leftover from an earlier or aborted run keeps the add below from
            // colliding with an existing structure of the same namespace and name.
            if ( structure != null )
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String);

            SimpleFlowStructure newStructure = new SimpleFlowStructure();
            newStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            // The new object is flagged for the add path. The later change goes through
            // SaveDataStructure on the fetched instance instead.
            newStructure.IsAddMode = true;
            newStructure.DataTypeName = structureName;
            newStructure.DataTypeNameSpace = TEST_NAMESPACE;

            // RelatedToDataType takes full CLR type names, so these two members are declared as
            // "System.String" and "System.Int32".
            newStructure.Children =
                new[]
                {
                    new DefinedDataTypeDataMember {RelationshipName = "text1", RelatedToDataType = typeof(String).FullName },
                    new DefinedDataTypeDataMember {RelationshipName = "number1", RelatedToDataType = typeof(int).FullName }
                };

            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newStructure);

            // Fetching again makes the assertions check what the service stored rather than the
            // in-memory object that was passed in.
            structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) as SimpleFlowStructure;

            Assert.AssertNotNull(structure, "The data structure is not found");
            Assert.Assert(structure.DataTypeName == structureName, "The data structure has a wrong name");
            Assert.Assert(structure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            Assert.Assert(structure.Children.Length == 2, "The data structure has a wrong number of properties");

            // The generated type is found by the structure's full type name. Each member's
            // RelationshipName must appear as a property name on it, which ties the stored
            // definition to the compiled type.
            Type generatedType = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName);
            Assert.Assert(generatedType != null, "The data type is not available");
            foreach (var child in structure.Children)
            {
                PropertyInfo prop = generatedType.GetProperty(child.RelationshipName);
                Assert.AssertNotNull(prop, $"The data type does not have a property \'{child.RelationshipName} \'");
            }

            //Meanwhile, changing the structure -- adding properties
            structure.Children =
                new[]
                {
                    new DefinedDataTypeDataMember {RelationshipName = "text2", RelatedToDataType = typeof(String).FullName},
                    new DefinedDataTypeDataMember {RelationshipName = "number2", RelatedToDataType = typeof(int).FullName},
                    new DefinedDataTypeDataMember {RelationshipName = "date2", RelatedToDataType = typeof(DateTime).FullName}
                };

            // Children is replaced, not appended to. text1 and number1 are dropped and three
            // members are assigned, so after the save the expected count is 3, not 5.
            DataStructureService.Instance.SaveDataStructure(UserContextHolder.GetCurrent(), structure);

            // Catching up with the structure changes
            SimpleFlowStructure changedStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String) as SimpleFlowStructure;
            
            Assert.AssertNotNull(changedStructure, "The changed data structure is not found");
            Assert.Assert(changedStructure.DataTypeName == structureName, "The changed data structure has a wrong name");
            Assert.Assert(changedStructure.DataTypeNameSpace == TEST_NAMESPACE, "The changed data structure has a wrong namespace");
            Assert.Assert(changedStructure.Children.Length == 3, "The changed data structure has a wrong number of properties");

            // The type is resolved again under the same full name. The property checks below
            // therefore pass only if saving regenerated the type with text2, number2 and date2.
            Type changedType = TypeUtilities.FindTypeByFullName(changedStructure.DataTypeFullName);
            Assert.Assert(changedType != null, "The changed type is not available");
            foreach (var child in changedStructure.Children)
            {
                PropertyInfo prop = changedType.GetProperty(child.RelationshipName);
                Assert.AssertNotNull(prop, $"The changed type does not have a property \'{child.RelationshipName} \'");
            }

            // Cleanup runs only when every assertion above has passed. A structure left by a
            // failed run is removed by the check at the start of the next run.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName);
        }

        /// <summary>
        /// Does not create anything. It expects a structure named UnitTestsSimpleFlowData to
        /// already exist in TEST_NAMESPACE with exactly four members, and checks the generated
        /// property names and types against the table below.
        /// </summary>
        public void TestSimpleFlowDataStructureIsImported()
        {
            string structureName = "UnitTestsSimpleFlowData";

            // Each expected property name is mapped to the exact CLR type the generated property
            // must have, one entry per member of the structure.
            Dictionary<String, Type> shouldHaveProperties = new Dictionary<string, Type>()
            {
                {"text1", typeof (String)},
                {"number1", typeof (int)},
                {"date1", typeof (DateTime)},
                {"logical1", typeof (bool)}
            };

            SimpleFlowStructure structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String) as SimpleFlowStructure;

            Assert.AssertNotNull(structure, "The data structure is not found");
            Assert.Assert(structure.DataTypeName == structureName, "The data structure has a wrong name");
            Assert.Assert(structure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // The count is checked against the stored definition, while the property loop below
            // checks the generated type. Both must agree for the test to pass.
            Assert.Assert(structure.Children.Length == 4, "The data structure has a wrong number of properties");

            //Checking that the structure has been genereted
            Type generatedType = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName);
            Assert.Assert(generatedType != null, "The data type is not available");
            // The public properties are read once and then matched by exact, case-sensitive name
            // for each expected entry.
            PropertyInfo[] genProps = generatedType.GetProperties();
            foreach (KeyValuePair<String, Type> expProp in shouldHaveProperties)
            {
                PropertyInfo prop = genProps.FirstOrDefault(p => p.Name == expProp.Key);
                Assert.AssertNotNull(prop, "The data type does not have an expected property \'{0}\'", expProp.Key);
                
                // The type comparison is exact, so a property generated as int? would fail against
                // typeof(int) here.
                Assert.Assert(prop.PropertyType == expProp.Value, "The data type has a property \'{0}\' with a wrong type", expProp.Key);
            }
        }

        /// <summary>
        /// Creates a SimpleFlowStructure with a member that allows null values and checks the generated property type.
        /// </summary>
        public void TestSimpleFlowDataStructureWithNullableMembers()
        {
            //preparing data structures
            String structureName = "TmpTest_SimpleFlowData";

            // Uses the same name as the regeneration test, so whichever of the two runs last finds
            // the other's structure and removes it here.
            DefinedDataStructure structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String) as SimpleFlowStructure;

            if (structure != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String);

            // The table name comes from the structure name through the ORM naming rule. Dropping a
            // leftover table makes the add below create its storage from scratch with the nullable
            // column.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
            // The computed table name is kept in a variable because the finally block needs it
            // again for cleanup.
            String tableName = ORMEntityAttribute.GetTableNameFromTypeName(structureName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            SimpleFlowStructure newStructure = new SimpleFlowStructure();
            newStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            newStructure.IsAddMode = true;
            newStructure.DataTypeName = structureName;
            newStructure.DataTypeNameSpace = TEST_NAMESPACE;

            // The single int member is marked AllowNull, which is the case under test.
            newStructure.Children =
                new[]
                {
                        new DefinedDataTypeDataMember {RelationshipName = "number1", AllowNull = true, RelatedToDataType = typeof(int).FullName },
                };

            // The try/finally makes sure the structure and its table are removed whether the
            // assertions pass or throw.
            try
            {
                DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), newStructure);

                structure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName as String) as SimpleFlowStructure;

                Assert.AssertNotNull(structure, "The data structure is not found");
                Assert.Assert(structure.DataTypeName == structureName, "The data structure has a wrong name");
                Assert.Assert(structure.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
                // Compared with the count that was submitted, which is 1 here, rather than a
                // literal.
                Assert.Assert(structure.Children.Length == newStructure.Children.Length, "The data structure has a wrong number of properties");

                Type generatedType = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName);
                Assert.Assert(generatedType != null, "The data type is not available");

                // The generated property is expected to be named exactly after the member's
                // RelationshipName.
                PropertyInfo prop = generatedType.GetProperty("number1");
                Assert.AssertNotNull(prop, "The data type does not have a property 'number1'");
                // The two checks together expect a nullable wrapper around int. A plain int
                // property would pass the inner-type check but fail the nullable check.
                Assert.Assert(prop.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
                Assert.Assert(prop.PropertyType.IsNullable(), "The property type is not nullable");
            }
            finally
            {
                // The same cleanup as at the start: the structure is removed first, then any table
                // named after it.
                if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName) != null)
                    DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, structureName);

                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName)))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(structureName));
                if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                    DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
        }


        

        #region XmlDataStructures

        /// <summary>
        /// Generates structures from a well-formed sample whose root element is door, stores the
        /// record, and expects a native data type named door under the namespace built from the
        /// structure's name.
        /// </summary>
        public void TestXMLPass()
        {
            // The same fixed id is used by every XML test in this region. Each of them fetches and
            // deletes any record with this id before building its own.
            string xmlDataStructureId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";

            string source = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags>
              </door>";

            string typeName = "door";
            string structureName = "TmpTest_XmlPass";

            // Fetch returns null when no record has this id, which is why the delete is guarded.
            XmlDataStructure structure = new ORM<XmlDataStructure>().Fetch(xmlDataStructureId);
            if ( structure != null )
                structure.Delete();

            structure = new XmlDataStructure();
            structure.XmlDataStructureId = xmlDataStructureId;
            structure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            structure.EntityName = structureName;
            // An empty array is given rather than null, so generation runs with no classes listed
            // for factories.
            structure.ClassesToGenerateFactories = new string[0];
            // The sample text is passed as UTF-8 bytes, not as a string.
            structure.XmlData = System.Text.Encoding.UTF8.GetBytes(source);

            // Generation returns a folder id. It is set on the record before Store so the
            // persisted record points at the folder holding the generated structures.
            string dataStructureFolderId = XmlDataStructureHelper.GenerateXMLDataStructure(structure);
            structure.DataStructuresFolderId = dataStructureFolderId;
            new ORM<XmlDataStructure>().Store(structure);

            // The namespace is "Decisions.XmlStructures." followed by the entity name, for example
            // "Decisions.XmlStructures.TmpTest_XmlPass", and the type is looked up by the root
            // element name.
            NativeDataType nativeDataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(),
                "Decisions.XmlStructures." + structureName,
                typeName) as NativeDataType;
            Assert.AssertNotNull(nativeDataType, "The related data structure is not found");

            // Deleting at the end lets the next test using the same id start from an empty state.
            // A record left by a failed run is cleared by the fetch and delete at the start.
            structure.Delete();
        }

        /// <summary>
        /// Two back-to-back runs check that a structure deleted at the end of the first run can be
        /// generated again under the same id and names.
        /// </summary>
        public void XmlDataStructureReCreateDeletedStructure()
        {
            TestXMLPass();
            TestXMLPass();
        }

        public void TestXMLWithoutData()
        {
            string xmlDataStructureId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";

            // An empty source encodes to a zero-length byte array, and generation is expected to
            // reject it with a message saying the data is not specified.
            string source = string.Empty;

            string structureName = "TmpTest_XmlNoData";

            XmlDataStructure structure = new ORM<XmlDataStructure>().Fetch(xmlDataStructureId);
            if (structure != null)
                structure.Delete();

            structure = new XmlDataStructure();
            structure.XmlDataStructureId = xmlDataStructureId;
            structure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            structure.EntityName = structureName;
            structure.ClassesToGenerateFactories = new string[0];
            structure.XmlData = System.Text.Encoding.UTF8.GetBytes(source);

            // The catch below takes every exception, including one raised by the assertion inside
            // the try. The type and message checks are what distinguish the expected failure from
            // reaching that line.
            try
            {
                string dataStructureFolderId = XmlDataStructureHelper.GenerateXMLDataStructure(structure);
                // This line is reached only if generation returned normally, which this test
                // treats as a failure.
                Assert.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                Assert.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                Assert.Assert(ex.Message.Contains("data is not specified"), "Should have had message about Xml data is not specified");
            }
        }

        public void TestXMLWithJsonData()
        {
            string xmlDataStructureId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";

            // The input is valid JSON but not XML, so generation is expected to fail with the same
            // "Invalid Xml" message as a broken document.
            string source = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";

            string structureName = "TmpTest_XmlJson";

            XmlDataStructure structure = new ORM<XmlDataStructure>().Fetch(xmlDataStructureId);
            if (structure != null)
                structure.Delete();

            structure = new XmlDataStructure();
            structure.XmlDataStructureId = xmlDataStructureId;
            structure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            structure.EntityName = structureName;
            structure.ClassesToGenerateFactories = new string[0];
            structure.XmlData = System.Text.Encoding.UTF8.GetBytes(source);

            try
            {
                string dataStructureFolderId = XmlDataStructureHelper.GenerateXMLDataStructure(structure);
                Assert.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                Assert.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                Assert.Assert(ex.Message.Contains("Invalid Xml"), "Should have had message about Xml data is invalid");
            }
        }

        public void TestXMLBadlyFormed()
        {
            string xmlDataStructureId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";

            // The closing tag "</tags" has no ">", which makes the document malformed while
            // keeping the same shape as the valid sample.
            string source = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags
              </door>";

            string structureName = "TmpTest_BadXml";

            XmlDataStructure structure = new ORM<XmlDataStructure>().Fetch(xmlDataStructureId);
            if (structure != null)
                structure.Delete();

            structure = new XmlDataStructure();
            structure.XmlDataStructureId = xmlDataStructureId;
            structure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            structure.EntityName = structureName;
            structure.ClassesToGenerateFactories = new string[0];
            structure.XmlData = System.Text.Encoding.UTF8.GetBytes(source);

            try
            {
                string dataStructureFolderId = XmlDataStructureHelper.GenerateXMLDataStructure(structure);
                Assert.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                Assert.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // Malformed XML and non-XML input are expected to produce the same "Invalid Xml"
                // message.
                Assert.Assert(ex.Message.Contains("Invalid Xml"), "Should have had message about invalid Xml");
            }
        }
        /// <summary>
        /// Generates from the same well-formed door sample as TestXMLPass under a different entity
        /// name, and checks that the native data type can be found.
        /// </summary>
        public void TestXMLWithDataDefinitionAdjustment()
        {
            string xmlDataStructureId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";

            string source = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags>
              </door>";

            // Lists the expected element-to-type mapping for the sample: whole-number text to int,
            // 12.50 to double, and the repeated tag children to a string array.
            Dictionary<String, Type> shouldHaveProperties = new Dictionary<string, Type>()
            {
                {"id", typeof (int)},
                {"name", typeof (string)},
                {"price", typeof (double)},
                {"tags", typeof (string[])}
            };

            string typeName = "door";
            string structureName = "TmpTest_XmlDef";

            XmlDataStructure structure = new ORM<XmlDataStructure>().Fetch(xmlDataStructureId);
            if (structure != null)
                structure.Delete();

            structure = new XmlDataStructure();
            structure.XmlDataStructureId = xmlDataStructureId;
            structure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            structure.EntityName = structureName;
            structure.ClassesToGenerateFactories = new string[0];
            structure.XmlData = System.Text.Encoding.UTF8.GetBytes(source);

            // Unlike TestXMLPass, the record is not stored through the ORM before the lookup, so
            // the lookup depends only on what generation itself registered.
            string dataStructureFolderId = XmlDataStructureHelper.GenerateXMLDataStructure(structure);
            structure.DataStructuresFolderId = dataStructureFolderId;

            NativeDataType nativeDataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(),
                "Decisions.XmlStructures." + structureName,
                typeName) as NativeDataType;
            Assert.AssertNotNull(nativeDataType, "The related data structure is not found");

            structure.Delete();
        }

        #endregion //XmlDataStructures

        #endregion //Actual Test Methods
    }
}
