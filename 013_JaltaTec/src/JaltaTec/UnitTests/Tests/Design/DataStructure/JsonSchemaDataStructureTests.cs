/*
 * Tests building flow data structures from JSON Schema text, and tests the validation rules of the
 * schema edit dialog. The save tests fill a JsonSchemaDataStructure with an id, a name, the shared
 * unit-test folder, the schema as UTF-8 bytes and a namespace. They pass it to
 * GenerateAndSaveJsonSchemaDataStructure, fetch it back by id, count its DefinedDataStructureIDs,
 * and inspect the generated SimpleFlowStructure, enum or runtime type. The validation tests set
 * fields on a JsonSchemaDataStructureEditObject and look for one reason text in
 * GetValidationIssues. They then change a single field and expect that reason to be gone. Saved
 * schema structures are deleted by id in finally.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using System.Security;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public class JsonSchemaDataStructureTests : IUnitTest
    {
        /// <summary>
        /// Folder id given to every structure and edit object in these tests, so they all sit in
        /// one folder.
        /// </summary>
        public const string UNITTESTS_DATASTRUCTURES_FOLDER_ID = "865d90f6-59e3-11e4-8d5b-002713cdf0f6";

        /// <summary>
        /// Three properties (two strings and an integer with minimum 0), of which firstName and
        /// lastName are required; the tests that use it expect one structure with three children.
        /// </summary>
        public const string SIMPLE_SCHEMA = @"{
	            ""title"": ""Example Schema"",
	            ""type"": ""object"",
	            ""properties"": {
		            ""firstName"": {
			            ""type"": ""string""
		            },
		            ""lastName"": {
			            ""type"": ""string""
		            },
		            ""age"": {
			            ""description"": ""Age in years"",
			            ""type"": ""integer"",
			            ""minimum"": 0
		            }
	            },
	            ""required"": [""firstName"", ""lastName""]
            }";

        /// <summary>
        /// Saves the simple schema and expects one generated SimpleFlowStructure with three
        /// children, whose runtime type can be found by its full name.
        /// </summary>
        [TestMethod("Create Flow Structure with XSD")]
        public void SimpleJsonSchema()
        {
            // The id is fixed, so a record left by an earlier run is deleted first; otherwise
            // saving would meet an existing entry with the same id.
            string id = "f4b0992a-a4de-4bbe-8cb4-a24b308df59e";
            
            ORM<JsonSchemaDataStructure> orm = new ORM<JsonSchemaDataStructure>();

            try
            {
                if (orm.Exists(id))
                {
                    orm.Delete(id);
                }

                JsonSchemaDataStructure jsonSchemaDataStructure = new JsonSchemaDataStructure();

                jsonSchemaDataStructure.JsonSchemaDataStructureId = id;
                jsonSchemaDataStructure.EntityName = "Tst_SimpleJsonSchemaStructure";
                jsonSchemaDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
                // The schema is stored as UTF-8 bytes rather than a string; the helper works from
                // these bytes.
                jsonSchemaDataStructure.JsonSchemaData = Encoding.UTF8.GetBytes(SIMPLE_SCHEMA);
                jsonSchemaDataStructure.DataTypeNamespace = "Decisions.JsonStructures";
                JsonSchemaDataStructureHelper.GenerateAndSaveJsonSchemaDataStructure(jsonSchemaDataStructure);

                // Reads back what the helper saved under the same id, which shows whether the save
                // happened and which structure ids it recorded.
                JsonSchemaDataStructure checker = orm.Fetch(id);

                FrameworkUnitTestAssertion.AssertNotNull(checker, "Json Data Structure Schema is not saved");
                FrameworkUnitTestAssertion.AssertNotNull(checker.DefinedDataStructureIDs, "Simple Flow Structures not created");
                // Only primitive properties are present, so exactly one structure id is expected.
                FrameworkUnitTestAssertion.Assert(checker.DefinedDataStructureIDs.Length.Equals(1),
                    "Incorrect No of Simple Flow Data Structures Created: {0} Expected: 1", checker.DefinedDataStructureIDs.Length);

                // Index 0 is used because the assertion above requires exactly one id.
                SimpleFlowStructure newSimpleFlowStructure = new ORM<SimpleFlowStructure>().Fetch(checker.DefinedDataStructureIDs[0]);

                FrameworkUnitTestAssertion.AssertNotNull(newSimpleFlowStructure, "Simple Flow Structure not created");
                // Three children match firstName, lastName and age in SIMPLE_SCHEMA.
                FrameworkUnitTestAssertion.Assert(newSimpleFlowStructure.Children.Length.Equals(3),
                    "Incorrect No of Properties created: {0} Expected: 3", newSimpleFlowStructure.Properties.Length);

                // The generated structure must also produce a runtime type that can be found by
                // its DataTypeFullName.
                Type dataType = TypeUtilities.FindTypeByFullName(newSimpleFlowStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(dataType, "No Type created for Simple Flow Structure");
            }
            finally
            {
                // Deletes the saved schema structure whether or not the asserts passed; the
                // generated SimpleFlowStructure is not deleted here.
                orm.Delete(id);
            }
        }

        /// <summary>
        /// A name that equals a segment of the namespace must be rejected, and a different name
        /// must clear that error.
        /// </summary>
        [TestMethod("Check same datatype in the type name for json schema dialog")]
        public void TestJsonSchemaTypeWithSameNameAndNamespace()
        {
            JsonSchemaDataStructureEditObject editObject = new JsonSchemaDataStructureEditObject();
            editObject.DataTypeNameSpace = "Decisions.JsonStructures";
            // JsonStructures is the last segment of Decisions.JsonStructures, which triggers the
            // name-versus-namespace reason.
            editObject.StructureName = "JsonStructures";
            editObject.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            editObject.JsonCode = SIMPLE_SCHEMA;

            // Matching is by substring of each issue's Reason, so the check depends on this exact
            // wording of the message.
            bool containsError = editObject.GetValidationIssues().Any(vi => vi.Reason.Contains("The Json Schema Name is not valid. It cannot match any part of the Namespace"));
            FrameworkUnitTestAssertion.Assert(containsError, "Should have an error about name and namespace connot be Match");

            // Only the name changes; the namespace, folder and schema stay the same, so this one
            // field decides whether the reason appears.
            editObject.StructureName = "TestJsonSchema";
            containsError = editObject.GetValidationIssues().Any(vi => vi.Reason.Contains("The Json Schema Name is not valid. It cannot match any part of the Namespace"));

            FrameworkUnitTestAssertion.Assert(!containsError, "Validation should have gone after providing different name");
        }

        /// <summary>
        /// A namespace that starts with a digit must be rejected, and the plain namespace must
        /// clear the error.
        /// </summary>
        [TestMethod("Check if the json schema dialog validates namespace")]
        public void TestJsonSchemaTypeWithInvalidNamespace()
        {
            JsonSchemaDataStructureEditObject editObject = new JsonSchemaDataStructureEditObject();
            // This gives "12Decisions.JsonStructures", which starts with a number and so breaks
            // the namespace rule.
            editObject.DataTypeNameSpace = 12.ToString() + "Decisions.JsonStructures";
            editObject.StructureName = "TestJsonSchema";
            editObject.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            editObject.JsonCode = SIMPLE_SCHEMA;

            bool containsError = editObject.GetValidationIssues().Any(vi => vi.Reason.Contains("Namespace is not valid. It cannot contain spaces or special characters or start with a number"));
            FrameworkUnitTestAssertion.Assert(containsError, "Should have an error about name and namespace connot be Match");

            // The same edit object is checked again, so any remaining issue comes from the
            // namespace alone.
            editObject.DataTypeNameSpace = "Decisions.JsonStructures"; //updating the namespace to the vanilla one
            containsError = editObject.GetValidationIssues().Any(vi => vi.Reason.Contains("Namespace is not valid. It cannot contain spaces or special characters or start with a number"));

            FrameworkUnitTestAssertion.Assert(!containsError, "Validation should have gone after providing different name");
        }

        /// <summary>
        /// Saves a schema with a referenced object definition and a referenced enum definition, and
        /// expects three structure ids plus an enum type in the data store.
        /// </summary>
        [TestMethod("Check Json Schema with Enum and References")]
        public void TestSchemaWithEnumTypesAndReferences()
        {
            string id = "3218f9d4-93f6-4958-afe7-5f640905390d";

            string complexEnumeTypeSchema = @"{
                 ""$schema"": ""http://json-schema.org/draft-04/schema#"",
                   ""title"": ""Tenant Model Dictionary"",
                    ""definitions"": {
                        ""person"": {
                            ""type"": ""object"",
                            ""required"": [""first_name"", ""last_name"", ""age""],
                            ""properties"": {
                                ""first_name"": {""type"": ""string""},
                                ""last_name"": {""type"": ""string""},
                                ""age"": {""type"": ""integer""}
                            }
                        },
		                ""orgStatusList"": {
                         ""enum"": [
                            ""Active"",
                            ""Inactive"",
                            ""Terminated""
                         ]
                      },
                    }, 
                   ""type"": ""object"",
                    ""properties"": {
                        ""person"": { ""$ref"": ""#/definitions/person"" },
		                ""orgList"" : { ""$ref"" : ""#/definitions/orgStatusList"" }
                    },
                }";
            ORM<JsonSchemaDataStructure> orm = new ORM<JsonSchemaDataStructure>();

            try
            {
                // SkipDeleteCheck is set before deleting a leftover record; it is set again in
                // finally before the delete there.
                if (orm.Exists(id))
                {
                    DefinedDataStructure.SkipDeleteCheck = true;
                    orm.Delete(id);
                }

                JsonSchemaDataStructure jsonSchemaDataStructure = new JsonSchemaDataStructure();
                jsonSchemaDataStructure.JsonSchemaDataStructureId = id;
                jsonSchemaDataStructure.EntityName = "Tst_ComplexEnumJsonSchemaStructure";
                jsonSchemaDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
                jsonSchemaDataStructure.JsonSchemaData = Encoding.UTF8.GetBytes(complexEnumeTypeSchema);
                jsonSchemaDataStructure.DataTypeNamespace = "Decisions.JsonStructures";
                JsonSchemaDataStructureHelper.GenerateAndSaveJsonSchemaDataStructure(jsonSchemaDataStructure);

                JsonSchemaDataStructure checker = orm.Fetch(id);

                FrameworkUnitTestAssertion.AssertNotNull(checker, "Json Data Structure Schema is not saved");
                FrameworkUnitTestAssertion.AssertNotNull(checker.DefinedDataStructureIDs, "Complex Flow Structures not created");
                // Three ids are expected for this schema, which has two definitions referenced
                // from two root properties.
                FrameworkUnitTestAssertion.Assert(checker.DefinedDataStructureIDs.Length.Equals(3),
                    "Incorrect No of Complex Flow Data Structures Created: {0} Expected: 3", checker.DefinedDataStructureIDs.Length);


                // The enum is fetched by the namespace joined with the property name orgList, not
                // the definition name, giving "Decisions.JsonStructures.orgList".
                EnumDataType newEnumDataStrut = new ORM<EnumDataType>().Fetch($"{jsonSchemaDataStructure.DataTypeNamespace}.orgList");
                FrameworkUnitTestAssertion.AssertNotNull(newEnumDataStrut, "Enum Structure not created");
            }
            finally
            {
                // The flag is set again here because finally runs even when the leftover check
                // above found nothing to delete.
                DefinedDataStructure.SkipDeleteCheck = true;
                orm.Delete(id);
            }
        }

        /// <summary>
        /// Expects a string property with format date-time to become a single child typed as
        /// System.DateTime.
        /// </summary>
        [TestMethod("Check Json Schema with Date Time property")]
        public void TestJsonSchemaTypeWithDateTimeProperty()
        {
            // A fresh GUID is used for each run, so this test has no leftover record to delete
            // before saving.
            string id = Guid.NewGuid().ToString();
            SimpleFlowStructure newSimpleFlowStructure = null;
            string dateTimeSchema = @"{
	            ""title"": ""Example Schema"",
	            ""type"": ""object"",
	            ""properties"": {
		            ""Date"": {
			            ""type"": ""string"",
                       ""format"": ""date-time""
                    },	           
	            },
	            ""required"": [""Date""]
            }";
            JsonSchemaDataStructure jsonSchemaDataStructure = new JsonSchemaDataStructure();
            jsonSchemaDataStructure.EntityName = "Tst_SimpleJsonSchemaStructureWithDateTimeField";
            jsonSchemaDataStructure.JsonSchemaDataStructureId = id;
            jsonSchemaDataStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            jsonSchemaDataStructure.JsonSchemaData = Encoding.UTF8.GetBytes(dateTimeSchema);
            jsonSchemaDataStructure.DataTypeNamespace = "Decisions.JsonStructures";

            ORM<JsonSchemaDataStructure> orm = new ORM<JsonSchemaDataStructure>();

            try
            {
                JsonSchemaDataStructureHelper.GenerateAndSaveJsonSchemaDataStructure(jsonSchemaDataStructure);

                JsonSchemaDataStructure checker = orm.Fetch(id);

                FrameworkUnitTestAssertion.AssertNotNull(checker, "Json Data Structure Schema is not saved");
                FrameworkUnitTestAssertion.AssertNotNull(checker.DefinedDataStructureIDs, "Simple Flow Structures not created");
                FrameworkUnitTestAssertion.Assert(checker.DefinedDataStructureIDs.Length.Equals(1),
                    "Incorrect No of Simple Flow Data Structures Created: {0} Expected: 1", checker.DefinedDataStructureIDs.Length);

                newSimpleFlowStructure = new ORM<SimpleFlowStructure>().Fetch(checker.DefinedDataStructureIDs[0]);

                FrameworkUnitTestAssertion.AssertNotNull(newSimpleFlowStructure, "Simple Flow Structure not created");
                FrameworkUnitTestAssertion.Assert(newSimpleFlowStructure.Children.Length.Equals(1),
                    "Incorrect No of Properties created: {0} Expected: 1", newSimpleFlowStructure.Properties.Length);
                // Index 0 is safe only after the check above that there is exactly one child.
                string propertyname = newSimpleFlowStructure.Children[0].RelationshipName;
                string propertyTypeName = newSimpleFlowStructure.Children[0].RelatedToDataType;
                // Check the name and the type of the son structure 
                FrameworkUnitTestAssertion.AssertEqual(propertyname, "Date", "Property name does not matched, expected: 'Date' and getting " + propertyname);
                // The type is compared as text against typeof(DateTime).FullName, that is
                // "System.DateTime".
                FrameworkUnitTestAssertion.AssertEqual(propertyTypeName, typeof(System.DateTime).FullName,
                    "Type name of the property " + propertyname + " is not matched expected: " + typeof(System.DateTime).FullName + " and getting: " + propertyTypeName);

                Type dataType = TypeUtilities.FindTypeByFullName(newSimpleFlowStructure.DataTypeFullName, true);
                FrameworkUnitTestAssertion.AssertNotNull(dataType, "No Type created for Simple Flow Structure");
            }
            finally
            {
                // Deletes the schema record, then also deletes the generated SimpleFlowStructure
                // when it was fetched, so none of this run's structures stay behind.
                orm.Delete(id);
                if (newSimpleFlowStructure != null)
                    newSimpleFlowStructure.Delete();
            }
        }
    }
}
