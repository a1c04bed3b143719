/*
 * Tests that data structures are created, regenerated, imported and read back through reflection
 * on the type generated for them. The folder-extension tests create a structure through
 * DataStructureService, fetch it again by namespace and name, resolve its DataTypeFullName to a
 * CLR type and match the members to properties on that type. The JSON tests build a
 * JsonDataStructure from UTF-8 bytes and hand it to JsonDataStructureHelper, either to check the
 * generated structure or to expect a BusinessRuleException for bad input. The regeneration and
 * nullable tests share the name "TmpTest_FolderExtension", and all three JSON tests share one id
 * and entity name, so each clears leftovers before it builds its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{

	public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        public void TestFolderExtensionDataStructureIsReGenerated()
        {
			// Clear the data before completing 
			string dataStructureName = "TmpTest_FolderExtension";
			// The `as` cast yields null both when nothing is stored under this name and when a
			// structure of another kind is, and only a folder extension structure is removed here.
			var dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FolderExtensionDataStructure;
			if (dataStructure != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);

			// Delete tables, if exist
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

			// The derived table name is kept in a variable so the clean-up at the end of the test
			// can test and delete the same table.
			var definedStructureTableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				definedStructureTableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					definedStructureTableName);
			}

			// The name and namespace set here are the keys every later lookup and table-name
			// derivation in this test uses.
			FolderExtensionDataStructure ds = new FolderExtensionDataStructure {
                                                            EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                                                                 IsAddMode = true,
                                                            DataTypeName = dataStructureName,
                                                            DataTypeNameSpace = TEST_NAMESPACE
                                                         };

			// Two members, a string and an int, so the first read-back expects exactly two
			// children and two matching properties.
			ds.Children = new[] {
				new DefinedDataTypeDataMember {RelationshipName = "text1", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember {RelationshipName = "number1", RelatedToDataType = typeof(int).FullName}
            };

			// The result is fetched again from the service rather than read from ds, so the
			// assertions below check what was stored, not the object that was passed in.
			DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ds);

			// Validate the result
			var testDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
				UserContextHolder.GetCurrent(),
				TEST_NAMESPACE,
				dataStructureName) as FolderExtensionDataStructure;
			FrameworkUnitTestAssertion.AssertNotNull(testDS, "The data structure is not found");
			FrameworkUnitTestAssertion.Assert(testDS.DataTypeName == dataStructureName,
				"The data structure has a wrong name");
			FrameworkUnitTestAssertion.Assert(testDS.DataTypeNameSpace == TEST_NAMESPACE,
				"The data structure has a wrong namespace");
			FrameworkUnitTestAssertion.Assert(testDS.Children.Length == 2,
				"The data structure has a wrong number of properties");

			// The generated type is found by its full name; each member's RelationshipName must
			// then appear on it as a property.
			var dataType = TypeUtilities.FindTypeByFullName(testDS.DataTypeFullName, true);
			FrameworkUnitTestAssertion.Assert(dataType != null, "The data type is not available");
			foreach (var property in testDS.Children) {
				// Type.GetProperty matches the name with case sensitivity and returns null when no
				// public property has it, which is what AssertNotNull catches.
				var dataProperty = dataType.GetProperty(property.RelationshipName);
				FrameworkUnitTestAssertion.AssertNotNull(dataProperty,
					"The data type does not have a property '" + property.RelationshipName + " '");
			}

			// Change the data structure
			testDS.Children = new[] {
				new DefinedDataTypeDataMember {RelationshipName = "text2", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember {RelationshipName = "number2", RelatedToDataType = typeof(int).FullName},
				new DefinedDataTypeDataMember {RelationshipName = "date2", RelatedToDataType = typeof(System.DateTime).FullName}
			};

			// The update is applied to the fetched object testDS, and the next block reads the
			// structure back again by name and namespace.
			DataStructureService.Instance.UpdateDataStructure(UserContextHolder.GetCurrent(), testDS);

			// Validate the result
			var changedDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
				UserContextHolder.GetCurrent(),
				TEST_NAMESPACE,
				dataStructureName) as FolderExtensionDataStructure;
			FrameworkUnitTestAssertion.AssertNotNull(changedDS, "The changed data structure is not found");
			FrameworkUnitTestAssertion.Assert(changedDS.DataTypeName == dataStructureName,
				"The changed data structure has a wrong name");
			FrameworkUnitTestAssertion.Assert(changedDS.DataTypeNameSpace == TEST_NAMESPACE,
				"The changed data structure has a wrong namespace");
			FrameworkUnitTestAssertion.Assert(changedDS.Children.Length == 3,
				"The changed data structure has a wrong number of properties");

			// The type is resolved again after the update; finding "text2", "number2" and "date2"
			// on it shows the type was rebuilt rather than the old one reused.
			var changedDataType = TypeUtilities.FindTypeByFullName(changedDS.DataTypeFullName, true);
			FrameworkUnitTestAssertion.Assert(changedDataType != null, "The changed data type is not available");
			foreach (var property in changedDS.Children) {
				var dataProperty = changedDataType.GetProperty(property.RelationshipName);
				FrameworkUnitTestAssertion.AssertNotNull(dataProperty,
					"The changed data type does not have a property '" + property.RelationshipName + " '");
			}

			// Clear the data after completion
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
					TEST_NAMESPACE, dataStructureName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
					TEST_NAMESPACE, dataStructureName);

			// The same table-name expression as definedStructureTableName is checked here and in
			// the next block, matching the pair of checks at the start.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
			}
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				definedStructureTableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					definedStructureTableName);
			}
        }

        public void TestFolderExtensionDataStructureIsImported()
        {
			// This test creates nothing itself: a structure with this name must already be stored
			// in the test namespace.
			string dataStructureName = "UnitTestsFolderExtension";
			// Maps each expected property name to its exact type; the four entries match the
			// Children.Length check below.
			Dictionary<string, System.Type> expectedProperties = new Dictionary<string, System.Type>();
			expectedProperties.Add("text1", typeof(string));
			expectedProperties.Add("number1", typeof(int));
			expectedProperties.Add("date1", typeof(System.DateTime));
			expectedProperties.Add("logical1", typeof(bool));
			var ds =
				DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
					TEST_NAMESPACE,
					dataStructureName) as FolderExtensionDataStructure;
			FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
			FrameworkUnitTestAssertion.Assert(ds.DataTypeName == dataStructureName,
				"The data structure has a wrong name");
			FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE,
				"The data structure has a wrong namespace");
			// The member count comes from the stored structure, while the names and types are
			// checked on the generated type, so both views must agree.
			FrameworkUnitTestAssertion.Assert(ds.Children.Length == 4,
				"The data structure has a wrong number of properties");

			var dataType = TypeUtilities.FindTypeByFullName(ds.DataTypeFullName, true);
			FrameworkUnitTestAssertion.Assert(dataType != null, "The data type is not available");
			// All public properties are read once, and each expected name is then looked up in
			// that array.
			var properties = dataType.GetProperties();
			foreach (var expProp in expectedProperties) {
				// FirstOrDefault returns null when no property has the exact name, which the next
				// assertion reports with the missing name.
				var dataProperty = properties.FirstOrDefault(p => p.Name == expProp.Key);
				FrameworkUnitTestAssertion.AssertNotNull(dataProperty,
					"The data type does not have an expected property '{0}'", expProp.Key);
				// The types are compared for exact equality, so a property generated as int? would
				// not match the expected int here.
				FrameworkUnitTestAssertion.Assert(dataProperty.PropertyType == expProp.Value,
					"The data type has a property '{0}' with a wrong type", expProp.Key);
			}
        }

		public void TestFolderExtensionDataStructureWithNullableMembers()
        {
			// Clear the data before completing
			string dataStructureName = "TmpTest_FolderExtension";
			var dataStructure = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FolderExtensionDataStructure;
			if (dataStructure != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);

			// Delete tables, if exist
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

			var definedStructureTableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
				definedStructureTableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
					definedStructureTableName);
			}

			FolderExtensionDataStructure ds = new FolderExtensionDataStructure {
                                                            EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                                                                 IsAddMode = true,
                                                            DataTypeName = dataStructureName,
                                                            DataTypeNameSpace = TEST_NAMESPACE
                                                         };

			// A single int member with AllowNull set, which the checks below expect to surface on
			// the generated property type.
			ds.Children = new[] {
				new DefinedDataTypeDataMember {RelationshipName = "number1", AllowNull = true, RelatedToDataType = typeof(int).FullName}
			};
			
			// The body runs in try so the finally block removes the structure and its tables
			// whether or not the assertions in between pass.
			try
			{
				DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ds);

				// Validate the result
				var testDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
					UserContextHolder.GetCurrent(),
					TEST_NAMESPACE,
					dataStructureName) as FolderExtensionDataStructure;
				FrameworkUnitTestAssertion.AssertNotNull(testDS, "The data structure is not found");
				FrameworkUnitTestAssertion.Assert(testDS.DataTypeName == dataStructureName,
					"The data structure has a wrong name");
				FrameworkUnitTestAssertion.Assert(testDS.DataTypeNameSpace == TEST_NAMESPACE,
					"The data structure has a wrong namespace");
				// Compared with the one-member array that was sent in, rather than a fixed count.
				FrameworkUnitTestAssertion.Assert(testDS.Children.Length == ds.Children.Length,
					"The data structure has a wrong number of properties");

				var dataType = TypeUtilities.FindTypeByFullName(testDS.DataTypeFullName, true);
				FrameworkUnitTestAssertion.Assert(dataType != null, "The data type is not available");
				var dataProperty = dataType.GetProperty("number1");
				FrameworkUnitTestAssertion.AssertNotNull(dataProperty, "The data type does not have a property 'number1'");
				// The property is checked two ways: its inner type must be Int32 and its type must
				// be nullable, so the member keeps its int type while the AllowNull flag shows in
				// the property type.
				FrameworkUnitTestAssertion.Assert(dataProperty.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
				FrameworkUnitTestAssertion.Assert(dataProperty.PropertyType.IsNullable(), "The property type is not nullable");
			}
			finally
			{
				// Clear the data after completion
				if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
						TEST_NAMESPACE, dataStructureName) != null)
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(),
						TEST_NAMESPACE, dataStructureName);

				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
					ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				{
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
						ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
				}
				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(),
					definedStructureTableName))
				{
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(),
						definedStructureTableName);
				}
			}
        }

		public void TestJSONPass()
		{
			// The same fixed id is used by all three JSON tests, so fetching and deleting any
			// stored record first keeps reruns from finding the previous one.
			string dataStructureId = "78070E7F-3432-47AD-BED2-90E176C7B7DD";
			// The sample object has four top-level keys (id, name, price, tags), which is the
			// child count expected on the generated structure below.
			string jsonString = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
			string dataStructureName = "TmpTest_JSon";

			var dataStructure = new ORM<JsonDataStructure>().Fetch(dataStructureId);
			if (dataStructure != null)
				dataStructure.Delete();

			dataStructure = new JsonDataStructure();
			dataStructure.DataTypeNamespace = "Decisions.JsonStructures";
			dataStructure.JsonDataStructureId = dataStructureId;
			dataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			dataStructure.EntityName = dataStructureName;
			// An empty array of class names is passed, and the tests go on to check the generated
			// structure and folders, not any factory.
			dataStructure.ClassesToGenerateFactories = new string[] { };
			dataStructure.JsonData = Encoding.UTF8.GetBytes(jsonString);

			var factoryName = JsonDataStructureHelper.GenerateJsonDataStructure(dataStructure);

			// The generated structure is looked up under the namespace set on the
			// JsonDataStructure and its entity name, and must cast to SimpleFlowStructure.
			var refDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", dataStructureName) as SimpleFlowStructure;
			FrameworkUnitTestAssertion.AssertNotNull(refDS, "The related data structure is not found");
			FrameworkUnitTestAssertion.Assert(refDS.Children.Length == 4, "The related data structure should have 4 properties");

			// The path is the JSON data structures folder plus the entity name; the assertion
			// expects that no folder exists there after generation.
			var folder = FolderService.Instance.GetFolderByPath(UserContextHolder.GetCurrent(), @"System/Designers/Data Structures/Json Data Structures/" + dataStructureName);
			FrameworkUnitTestAssertion.AssertIsNull(folder, "JSON Data Structure Native Types folder found");

			dataStructure.Delete();
		}
		
		public void TestJSONWithoutData()
		{
			string dataStructureId = "78070E7F-3432-47AD-BED2-90E176C7B7DD";
			// Encoding.UTF8.GetBytes on an empty string gives a zero-length array, so the helper
			// receives no JSON data at all.
			string jsonString = string.Empty;
			string dataStructureName = "TmpTest_JSon";

			var dataStructure = new ORM<JsonDataStructure>().Fetch(dataStructureId);
			if (dataStructure != null)
				dataStructure.Delete();

			dataStructure = new JsonDataStructure();
			dataStructure.DataTypeNamespace = "Decisions.JsonStructures";
			dataStructure.JsonDataStructureId = dataStructureId;
			dataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			dataStructure.EntityName = dataStructureName;
			dataStructure.ClassesToGenerateFactories = new string[] { };
			dataStructure.JsonData = Encoding.UTF8.GetBytes(jsonString);

			// Reaching the assertion after the call means no exception was thrown, which the test
			// treats as a failure.
			try
			{
				var factoryName = JsonDataStructureHelper.GenerateJsonDataStructure(dataStructure);
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			}
			catch (System.Exception ex) 
			{
				// Both the exception type and the message are checked, so a different exception or
				// a BusinessRuleException with other wording fails the test.
				FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
				// String.Contains compares ordinally and is case-sensitive, so the message must
				// hold "data is not specified" exactly as written.
				FrameworkUnitTestAssertion.Assert(ex.Message.Contains("data is not specified"), "Should have had message about Json data is not specified");
			}
		}

		public void TestJSONWithXMLData()
		{
			string dataStructureId = "78070E7F-3432-47AD-BED2-90E176C7B7DD";
			// Well-formed XML with the same fields as the JSON sample, so the rejection below
			// comes from the content not being JSON.
			string jsonString = @"<UnitTest_JSon>
				<id>1</id>
				<name>A green door</name>
				<price>12.50</price>
				<tags>
				<tag>home</tag>
				<tag>green</tag>
				</tags>
			</UnitTest_JSon>";
			string dataStructureName = "TmpTest_JSon";

			var dataStructure = new ORM<JsonDataStructure>().Fetch(dataStructureId);
			if (dataStructure != null)
				dataStructure.Delete();

			dataStructure = new JsonDataStructure();
			dataStructure.DataTypeNamespace = "Decisions.JsonStructures";
			dataStructure.JsonDataStructureId = dataStructureId;
			dataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			dataStructure.EntityName = dataStructureName;
			dataStructure.ClassesToGenerateFactories = new string[] { };
			dataStructure.JsonData = Encoding.UTF8.GetBytes(jsonString);

			try
			{
				var factoryName = JsonDataStructureHelper.GenerateJsonDataStructure(dataStructure);
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			}
			catch(System.Exception ex)
			{
				FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
				// The message must contain "Invalid Json" with this exact casing, since Contains
				// is case-sensitive.
				FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Json"), "Should have had message about Json data is invalid");
			}
		}
    }
}
