/*
 * Tests generation of data structures and runtime types from sample JSON, and the edit-object
 * validation of structure names and namespaces. Most tests follow one path. They delete any stored
 * JsonDataStructure with a fixed id, build a new one holding the JSON as UTF-8 bytes and call
 * JsonDataStructureHelper.GenerateJsonDataStructure. They then read the result back through
 * DataStructureService and TypeUtilities and check its members by reflection. Several tests share
 * one id and one entity name, so each clears that id before it starts and deletes its structure at
 * the end, and the tests must not run at the same time.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {

        /// <summary>
        /// Checks that malformed JSON is rejected during generation with a BusinessRuleException
        /// whose message mentions invalid Json, instead of producing a structure.
        /// </summary>
        public void TestJSONBadlyFormed()
        {
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            // The semicolon after the name value, where a comma belongs, is the only syntax error
            // in this payload; the other members match the well-formed sample used by the other
            // tests here.
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"";
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
            string jsonName = "TmpTest_JSon";
            // A structure stored under this id by an earlier run that stopped before its cleanup
            // would otherwise still exist, so it is removed before a new one is built.
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };

            try
            {
                // Generation has to throw for this input; control reaching the AssertAlways line
                // means the bad JSON was accepted.
                string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                // Both the exception type and a fragment of its message are checked, so a change
                // to the generator's error wording has to be mirrored in the Contains text below.
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Json"), "Should have had message about invalid Json");
            }
        }
		
        /// <summary>
        /// Checks that a member whose value is 0 still yields exactly one generated property, and
        /// that the property is typed as int.
        /// </summary>
        public void TestJSONForNumbersWhereNumberIsAZero()
        {
            string jsonId = "85555746-6DB8-4CBB-B1EA-1DA470B38258"; // fixed GUID to avoid orphan structures
            string jsonCode = @"{
                ""number"": 0
            }";
            string jsonName = "TmpTest_JSonNumber";
            // This test has its own id and name, so it does not clash with the structures built by
            // the other tests in this file.
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };
            string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);

            // The 'as' cast gives null both when no structure is found and when the result is not
            // a SimpleFlowStructure, so the AssertNotNull below covers both cases.
            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;
            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            // One JSON member must give exactly one child; a count of zero would mean the
            // zero-valued member was skipped.
            FrameworkUnitTestAssertion.Assert(generatedJsonDs.Children.Length == 1, "The related data structure should have one property only");
            var genJsonTypeFullName = generatedJsonDs.DataTypeFullName;
            // The runtime type is resolved from the full name stored on the structure, so this
            // step checks both the stored definition and the generated CLR type.
            var genJsonType = TypeUtilities.FindTypeByFullName(genJsonTypeFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(genJsonType, "The data type is not available");
            var genJsonTypeProps = genJsonType.GetProperties();
            FrameworkUnitTestAssertion.Assert(genJsonTypeProps.Length != 0, "Generated type should have properties");
            // Names are compared exactly, so the generated property has to keep the JSON key's
            // lower-case spelling "number".
            FrameworkUnitTestAssertion.Assert(genJsonTypeProps.FirstOrDefault(p => p.Name == "number").PropertyType == typeof(int), "Generated type should have Number as a first property");

            jsonDs.Delete();
        }

        /// <summary>
        /// Checks that a generated structure's child definitions can be edited: the id child's
        /// RelatedToDataType is pointed at decimal, and the structure must still report its four
        /// children.
        /// </summary>
        public void TestJSONWithDataDefinitionAdjustment()
        {
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
            Dictionary<string, Type> expectedProperties = new Dictionary<string, Type>()
            {
                { "id", typeof(int) },
                { "name", typeof(string) },
                { "price", typeof(double) },
                { "tags", typeof(string[]) }
            };
            string jsonName = "TmpTest_JSon";
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };
            string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);

            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;
            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            // Children are matched by RelationshipName, which carries the JSON key; the one picked
            // here comes from the "id" member.
            var generatedIdProp = generatedJsonDs.Children.FirstOrDefault(prop => prop.RelationshipName == "id");
            // The change is made in memory only; nothing in this test saves the structure before
            // it is deleted.
            generatedIdProp.RelatedToDataType = typeof(decimal).FullName;

            // Four children, one for each top-level key: id, name, price and tags.
            FrameworkUnitTestAssertion.Assert(generatedJsonDs.Children.Length == 4, "The related data structure should have 4 properties");
            jsonDs.Delete();
       }

        /// <summary>
        /// Checks that a JSON object repeating the "name" key still generates, with the repeat
        /// folded into one child, so five members give four children.
        /// </summary>
        public void TestJSONWithDuplicateMemberName()
        {
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""name"": ""A green door"", 
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
            string jsonName = "TmpTest_JSon";
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs!= null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories= new string[] {},
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };
            // There is no try block here, so any exception caused by the duplicate key fails the
            // test.
            string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);

            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;
            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            FrameworkUnitTestAssertion.Assert(generatedJsonDs.Children.Length == 4, "The related data structure should have 4 properties");

            jsonDs.Delete();
        }


        /// <summary>
        /// Checks the type inferred for each kind of JSON value: an integer literal gives int,
        /// quoted text gives string, 12.50 gives double and an array of strings gives string[].
        /// </summary>
        public void TestJSONTypeGeneration()
        {
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";

            // Each key and type pair is checked by reflection below, so a member added to the JSON
            // sample needs a matching entry here for it to be verified.
            Dictionary<string, Type> expectedProperties = new Dictionary<string, Type>()
            {
                { "id", typeof(int) },
                { "name", typeof(string) },
                { "price", typeof(double) },
                { "tags", typeof(string[]) }
            };
            string jsonName = "TmpTest_JSon";
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };
            string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);

            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;
            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            FrameworkUnitTestAssertion.Assert(generatedJsonDs.Children.Length == 4, "The related data structure should have 4 properties");
            var genJsonTypeFullName = generatedJsonDs.DataTypeFullName;
            var genJsonType = TypeUtilities.FindTypeByFullName(genJsonTypeFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(genJsonType, "The data type is not available");
            var genJsonTypeProps = genJsonType.GetProperties();
            foreach (var expProp in expectedProperties)
            {
                // Names are compared exactly; a missing property gives null, which the next
                // assertion reports before its type is read.
                var genProp = genJsonTypeProps.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(genProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                FrameworkUnitTestAssertion.Assert(genProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }
            jsonDs.Delete();
        }

        /// <summary>
        /// Checks regeneration on the same JsonDataStructure object: after a first sample is
        /// generated, the JSON bytes are replaced and generation runs again, and the type under the
        /// same full name must then show the new members.
        /// </summary>
        public void TestJSONTypeReGeneration()
        {
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            string jsonCode1 = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";

            Dictionary<string, Type> expectedProperties1 = new Dictionary<string, Type>()
            {
                { "id", typeof(int) },
                { "name", typeof(string) },
                { "price", typeof(double) },
                { "tags", typeof(string[]) }
            };
            string jsonName = "TmpTest_JSon";
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }
            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode1)
            };
            string typeFullName = JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);

            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;
            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            FrameworkUnitTestAssertion.Assert(generatedJsonDs.Children.Length == 4, "The related data structure should have 4 properties");
            var genJsonTypeFullName = generatedJsonDs.DataTypeFullName;
            var genJsonType = TypeUtilities.FindTypeByFullName(genJsonTypeFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(genJsonType, "The data type is not available");
            var genJsonTypeProps = genJsonType.GetProperties();
            foreach (var expProp in expectedProperties1)
            {
                var genProp = genJsonTypeProps.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(genProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                FrameworkUnitTestAssertion.Assert(genProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }

            // The second sample uses upper-case keys and ends with a trailing comma after PRICE;
            // generation runs on it with no try block, so the test expects that comma to be
            // accepted.
            string jsonCode2 = @"{
                ""ID"": 2,
                ""NAME"": ""A red door"",
                ""PRICE"": 5.50,
            }";
            Dictionary<string, Type> expectedProperties2 = new Dictionary<string, Type>()
            {
                { "ID", typeof(int) },
                { "NAME", typeof(string) },
                { "PRICE", typeof(double) }
            };
            // Only JsonData changes while the id, namespace and name stay the same, so the second
            // generation targets the same structure and the same type full name.
            jsonDs.JsonData = Encoding.UTF8.GetBytes(jsonCode2);
            JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);
            // The type is looked up directly as namespace plus entity name,
            // "Decisions.JsonStructures.TmpTest_JSon", instead of through the data structure
            // service, which assumes the generated type's full name is made from those two parts.
            genJsonType = TypeUtilities.FindTypeByFullName("Decisions.JsonStructures." + jsonName, true);
            FrameworkUnitTestAssertion.AssertNotNull(genJsonType, "Data type is not available after changing");
            genJsonTypeProps = genJsonType.GetProperties();
            // Only the new upper-case members are checked; the loop does not test whether the
            // lower-case members from the first sample remain on the type.
            foreach (var expProp in expectedProperties2)
            {
                var genProp = genJsonTypeProps.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(genProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                FrameworkUnitTestAssertion.Assert(genProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }
            jsonDs.Delete();
        }

        /// <summary>
        /// Checks a validation rule on the edit object with nothing saved: a structure name that
        /// equals a segment of the namespace must be reported, and a different name must clear the
        /// report.
        /// </summary>
        public void TestJSONTypeWithSameNameAndNamespace()
        {
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";

            var jsonObj = new JsonDataStructureEditObject();
            jsonObj.DataTypeNameSpace = "Decisions.JsonStructures";
            // "JsonStructures" equals the last segment of "Decisions.JsonStructures", which is
            // what triggers the rule.
            jsonObj.StructureName = "JsonStructures";
            jsonObj.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            jsonObj.JsonCode = jsonCode;

            // Issues are matched by a fragment of their Reason text, so this check depends on that
            // exact wording.
            var issues = jsonObj.GetValidationIssues().Any(vi => vi.Reason.Contains("The Json Structure Name is not valid. It cannot match any part of the Namespace"));

            FrameworkUnitTestAssertion.Assert(issues, "Should have an error about name and namespace connot be Match");

            jsonObj.StructureName = "TestJson";

            // The test expects GetValidationIssues to reflect the object's current property values
            // on each call, not a result kept from the first call.
            issues = jsonObj.GetValidationIssues().Any(vi => vi.Reason.Contains("The Json Structure Name is not valid. It cannot match any part of the Namespace"));

            FrameworkUnitTestAssertion.Assert(!issues, "Validation should have gone after providing different name");
        }

        /// <summary>
        /// Checks the namespace format rule: a namespace starting with a digit must be reported,
        /// and restoring a valid namespace must clear the report.
        /// </summary>
        public void TestJSONTypeWithInvalidNamespace()
        {
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";

            var jsonObj = new JsonDataStructureEditObject();
            // Adding the int 12 to a string concatenates them, giving
            // "12Decisions.JsonStructures", which starts with a digit.
            jsonObj.DataTypeNameSpace = 12 +"Decisions.JsonStructures";
            jsonObj.StructureName = "TestJson";
            jsonObj.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            jsonObj.JsonCode = jsonCode;

            // Only the namespace message is searched for, so other issues the object may report do
            // not affect this assertion.
            var issues = jsonObj.GetValidationIssues().Any(vi => vi.Reason.Contains("Namespace is not valid. It cannot contain spaces or special characters or start with a number"));

            FrameworkUnitTestAssertion.Assert(issues, "Should have an error about name and namespace connot be Match");

            jsonObj.DataTypeNameSpace = "Decisions.JsonStructures";
            issues = jsonObj.GetValidationIssues().Any(vi => vi.Reason.Contains("Namespace is not valid. It cannot contain spaces or special characters or start with a number"));

            FrameworkUnitTestAssertion.Assert(!issues, "Validation should have gone after providing different name");
        }
	    /// <summary>
	    /// Checks that a structure first generated by the test helper with native data types can be
	    /// generated again by JsonDataStructureHelper, and that the resulting type can still be
	    /// resolved.
	    /// </summary>
	    public void TestJsonDataStructureUpgradeFromNativeTypeToSimpleDefinedType() 
	    {     
            string jsonId = "78070E7F-3432-47AD-BED2-90E176C7B7DD"; // fixed GUID to avoid orphan structures
            string jsonCode = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
            // The entity name is unique to this test, but the id is shared with other tests, so
            // the fetch and delete below also remove a structure they left under that id.
            string jsonName = "TmpTest_JsonU1";
            JsonDataStructure jsonDs = new ORM<JsonDataStructure>().Fetch(jsonId);
            if (jsonDs != null)
            {
                jsonDs.Delete();
            }

            jsonDs = new JsonDataStructure()
            {
                DataTypeNamespace = "Decisions.JsonStructures",
                JsonDataStructureId = jsonId,
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                EntityName = jsonName,
                ClassesToGenerateFactories = new string[] { },
                JsonData = Encoding.UTF8.GetBytes(jsonCode)
            };
            // generate with native type
            JSONUnitTestsHelper.GenerateJsonDataSructureWithNativeDataType(jsonDs);

            // generate with simple defined type
            JsonDataStructureHelper.GenerateJsonDataStructure(jsonDs);
            
            var generatedJsonDs = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.JsonStructures", jsonName) as SimpleFlowStructure;

            FrameworkUnitTestAssertion.AssertNotNull(generatedJsonDs, "The related data structure is not found");
            // Only the existence of the structure and its type is checked here, not the names or
            // types of their properties.
            var genJsonType = TypeUtilities.FindTypeByFullName(generatedJsonDs.DataTypeFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(genJsonType, "Data type is not available after changing");
            jsonDs.Delete();
	    }
    }
}
