/*
 * Exercises the generation of data types from sample XML documents and XSD schemas. Each test
 * builds an XmlDataStructure or XSDDataStructure entity with an id, folder, name and sample bytes,
 * and passes it to the matching generation helper. It then looks up the result through
 * DataStructureService by namespace and name, and in some tests through TypeUtilities by full type
 * name. Positive tests check the generated property names and CLR types by reflection, while
 * negative tests expect a BusinessRuleException whose message contains Invalid Xsd. Most tests
 * reuse one id string, so each first fetches and deletes any record with that id, and tests that
 * expect success delete their entity at the end.
 */
using JaltaTec.UnitTests.Tests;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        //
        // XML TESTS
        //

        #region XML

        public void TestXMLWithDuplicateMemberName()
        {
            // The sample repeats the name element with identical content, and this test expects
            // generation to succeed. It checks only that the door structure can be found
            // afterwards, not what property the repeated element becomes; compare the XSD
            // duplicate test below, which expects rejection.
            string xmlId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string sample = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags>
              </door>";
            // The sample's root element name, used as the type name inside the structure's
            // namespace.
            string rootType = "door";
            string structName = "TmpTest_XmlDup";

            // clean-up
            var oldXml =
            new ORM<XmlDataStructure>().Fetch(xmlId);
            // Removes a record left under this id by an earlier run or by another test in this
            // file sharing the same id, so the entity below is created from scratch under that id.
            if (oldXml != null)
                oldXml.Delete();

            XmlDataStructure xmlDataStruct = new XmlDataStructure();
            xmlDataStruct.XmlDataStructureId = xmlId;
            xmlDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xmlDataStruct.EntityName = structName;
            // Set to an empty array, so no class names are listed for factory generation.
            xmlDataStruct.ClassesToGenerateFactories = new string[0];
            // The helper receives the sample only as these UTF-8 bytes on the entity.
            xmlDataStruct.XmlData = System.Text.Encoding.UTF8.GetBytes(sample);
            // The helper's return value is copied into DataStructuresFolderId on the same entity;
            // this test does not store the entity again after that.
            string dataStrucId = XmlDataStructureHelper.GenerateXMLDataStructure(xmlDataStruct);
            xmlDataStruct.DataStructuresFolderId = dataStrucId;

            // Looks up the structure under the current user's context with namespace
            // Decisions.XmlStructures.TmpTest_XmlDup and name door. The as cast gives null when
            // the result is not a NativeDataType, which the next assertion then reports as not
            // found.
            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XmlStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            // Removes the test entity so its id is free for the next test that uses it.
            xmlDataStruct.Delete();
        }

        public void TestXMLTypeGeneration()
        {
            // Uses the same door sample without the duplicate, then inspects the generated CLR
            // type by reflection.
            string xmlId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string sample = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags>
              </door>";
            // Expected shape: every leaf value maps to string, including the numeric-looking id
            // and price. The repeated tag children inside tags become a single string[] property
            // named tags, and the exact count check below rules out a separate tag property.
            Dictionary<string, Type> expProps = new Dictionary<string, Type>() {
                {"id", typeof(string)},
                {"name", typeof(string)},
                {"price", typeof(string)},
                {"tags", typeof(string[])}
            };
            string rootType = "door";
            // Each XML test uses its own struct name, and so its own namespace, although they
            // share one entity id.
            string structName = "TmpTest_XmlGen";

            // clean-up
            var oldXml =
            new ORM<XmlDataStructure>().Fetch(xmlId);
            if (oldXml != null)
                oldXml.Delete();

            XmlDataStructure xmlDataStruct = new XmlDataStructure();
            xmlDataStruct.XmlDataStructureId = xmlId;
            xmlDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xmlDataStruct.EntityName = structName;
            xmlDataStruct.ClassesToGenerateFactories = new string[0];
            xmlDataStruct.XmlData = System.Text.Encoding.UTF8.GetBytes(sample);
            string dataStrucId = XmlDataStructureHelper.GenerateXMLDataStructure(xmlDataStruct);
            xmlDataStruct.DataStructuresFolderId = dataStrucId;

            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XmlStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            // The full name joins namespace and root element, here
            // Decisions.XmlStructures.TmpTest_XmlGen.door. The type must resolve as a loaded Type,
            // not only as a registered data structure.
            Type fullType = TypeUtilities.FindTypeByFullName("Decisions.XmlStructures." + structName + "." + rootType);
            FrameworkUnitTestAssertion.AssertNotNull(fullType, "The data type is not available");

            var props = fullType.GetProperties();
            // With four expected entries this requires exactly four public properties, so an extra
            // generated property fails here even when all expected names are present.
            FrameworkUnitTestAssertion.Assert(props.Length == expProps.Count(), "Generated type has a wrong number of properties");
            foreach (var expProp in expProps)
            {
                // Names are compared with case-sensitive ordinal equality, so element names must
                // carry over to property names unchanged.
                PropertyInfo realProp = props.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(realProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                // The comparison is by exact type identity, so a nullable or derived type would
                // not count as a match.
                FrameworkUnitTestAssertion.Assert(realProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }

            xmlDataStruct.Delete();
        }

        public void TestXMLTypeReGeneration()
        {
            // Generates a type from one sample and checks it. It then regenerates from a different
            // sample on the same entity and checks that the type found under the same full name
            // has the new shape.
            string xmlId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string sample = @"<door>
                  <id>1</id>
                  <name>A green door</name>
                  <price>12.50</price>
                  <tags>
                    <tag>home</tag>
                    <tag>green</tag>
                  </tags>
              </door>";
            Dictionary<string, Type> expProps = new Dictionary<string, Type>() {
                {"id", typeof(string)},
                {"name", typeof(string)},
                {"price", typeof(string)},
                {"tags", typeof(string[])}
            };
            string rootType = "door";
            string structName = "TmpTest_XmlReGen";

            // clean-up
            var oldXml =
            new ORM<XmlDataStructure>().Fetch(xmlId);
            if (oldXml != null)
                oldXml.Delete();

            XmlDataStructure xmlDataStruct = new XmlDataStructure();
            xmlDataStruct.XmlDataStructureId = xmlId;
            xmlDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xmlDataStruct.EntityName = structName;
            xmlDataStruct.ClassesToGenerateFactories = new string[0];
            xmlDataStruct.XmlData = System.Text.Encoding.UTF8.GetBytes(sample);
            // Same set-up as the generation test, but under the name TmpTest_XmlReGen so its
            // namespace is separate from the other XML tests.
            string dataStrucId = XmlDataStructureHelper.GenerateXMLDataStructure(xmlDataStruct);
            xmlDataStruct.DataStructuresFolderId = dataStrucId;

            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XmlStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            Type fullType = TypeUtilities.FindTypeByFullName("Decisions.XmlStructures." + structName + "." + rootType);
            FrameworkUnitTestAssertion.AssertNotNull(fullType, "The data type is not available");

            var props = fullType.GetProperties();
            FrameworkUnitTestAssertion.Assert(props.Length == expProps.Count(), "Generated type has a wrong number of properties");
            foreach (var expProp in expProps)
            {
                PropertyInfo realProp = props.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(realProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                FrameworkUnitTestAssertion.Assert(realProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }

            // The second sample drops tags and upper-cases the remaining element names, so each
            // expected name differs from the first round only by case.
            string sampleAlt = @"<door>
                  <ID>1</ID>
                  <NAME>A green door</NAME>
                  <PRICE>12.50</PRICE>
              </door>";
            // Three properties are expected against four before, so the count check below fails if
            // tags or the lower-case names from the first round remain on the type.
            Dictionary<string, Type> expPropsAlt = new Dictionary<string, Type>() {
                {"ID", typeof(string)},
                {"NAME", typeof(string)},
                {"PRICE", typeof(string)}
            };

            // The same entity object is reused, keeping its id, name and DataStructuresFolderId
            // from the first round, with only the sample bytes replaced.
            xmlDataStruct.XmlData = System.Text.Encoding.UTF8.GetBytes(sampleAlt);
            // The return value is not used here, so DataStructuresFolderId keeps the value from
            // the first generation.
            XmlDataStructureHelper.GenerateXMLDataStructure(xmlDataStruct);

            // Looked up again by the full name Decisions.XmlStructures.TmpTest_XmlReGen.door
            // rather than reusing the Type object obtained before regeneration.
            fullType = TypeUtilities.FindTypeByFullName("Decisions.XmlStructures." + structName + "." + rootType);
            FrameworkUnitTestAssertion.AssertNotNull(fullType, "Data type is not available after changing");
            props = fullType.GetProperties();
            FrameworkUnitTestAssertion.Assert(props.Length == expPropsAlt.Count(), "ReGenerated type has a wrong number of properties");
            foreach (var expProp in expPropsAlt)
            {
                PropertyInfo realProp = props.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(realProp, "The related data structure type does not have an expected property '{0}'", expProp.Key);
                FrameworkUnitTestAssertion.Assert(realProp.PropertyType == expProp.Value, "The related data structure type has a property '{0}' with a wrong type", expProp.Key);
            }


            // Deleted only after both rounds, so the second generation acts on an entity that
            // still exists.
            xmlDataStruct.Delete();
        }
        #endregion

        //
        // XSD TESTS
        //

        #region XSD

        public void TestXSDPass()
        {
            // Generates types from a schema with a door complexType holding int, string, double
            // and date elements, and checks only that the data structure can be found.
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            // door is a named complexType, not a top-level element, and rootType refers to that
            // type name.
            string sample = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""id"" type=""xs:int""/> 
                    <xs:element name=""name"" type=""xs:string"" />
                    <xs:element name=""price"" type=""xs:double"" />
                    <xs:element name=""created"" type=""xs:date"" />
                </xs:sequence> 
                </xs:complexType>
              </xs:schema>";
            string rootType = "door";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            // Note the property here is XsdDataStructureId, cased differently from
            // XmlDataStructureId on the XML entity.
            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            // XsdData is an array of FileData; here it holds one entry named xsdContent with the
            // schema as UTF-8 bytes.
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
            xsdDataStruct.DataStructuresFolderId = dataStrucId;
            // Unlike the other tests, this one stores the entity through the ORM after setting
            // DataStructuresFolderId, so the stored record carries the helper's returned id.
            new ORM<XSDDataStructure>().Store(xsdDataStruct);


            // Schemas use the Decisions.XSDStructures prefix, so the lookup here is namespace
            // Decisions.XSDStructures.TmpTest_XSD with name door.
            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XSDStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            // Deleting here leaves the id and name free, which the re-create test below depends on
            // when it runs this test a second time.
            xsdDataStruct.Delete();
        }

        public void XsdlDataStructureReCreateDeletedStructure()
        {
            // Runs the pass test twice in a row. The second run generates a structure with the
            // same id and name that the first run created and then deleted, so it checks that a
            // deleted structure can be generated again.
            TestXSDPass();
            TestXSDPass();
        }

        public void TestXSDWithoutData()
        {
            // Expects generation to reject an empty schema.
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            // An empty string gives a zero-length byte array in the FileData below.
            string sample = string.Empty;
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            // Pattern shared by the failure tests: if generation returns normally, AssertAlways
            // reports the missing exception. If it throws, the catch checks both the exception
            // type and the message text.
            try
            {
                string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                // Checked with is, so a subclass of BusinessRuleException also passes.
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // Only this substring is required, so the rest of the message may vary.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Xsd"), "Should have had message about invalid Xsd");
            }
        }

        public void TestXSDWithJsonData()
        {
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            // Well-formed JSON but not XML, so the same Invalid Xsd rejection as for an empty
            // schema is expected.
            string sample = @"{
                ""id"": 1,
                ""name"": ""A green door"",
                ""price"": 12.50,
                ""tags"": [""home"", ""green""]
            }";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            // The same entity set-up as the other failure tests; only the sample bytes differ
            // between them.
            try
            {
                string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Xsd"), "Should have had message about invalid Xsd");
            }
        }

        public void TestXSDBadlyFormed()
        {
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            // The second element ends with a slash but no closing angle bracket, so the schema is
            // not well-formed XML. The test expects this to surface as a BusinessRuleException
            // mentioning Invalid Xsd, not as a parser exception.
            string sample = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
<xs:complexType name=""AddressType"">
    <xs:sequence>
        <xs:element name=""id"" type=""xs:int""/> 
        <xs:element name=""name"" type=""xs:string"" /
    </xs:sequence> 
</xs:complexType>
</xs:schema>";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            try
            {
                string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Xsd"), "Should have had message about invalid Xsd");
            }
        }

        public void TestXSDForNumbersWhereNumberIsAZero()
        {
            // This test uses its own id string, unlike the others, while sharing the name
            // TmpTest_XSD.
            string xsdId = "46DE3EA4-F3EF-4A43-828E-D6D75F6B1367";
            // A single xs:int element gives the smallest case for checking how a number type is
            // mapped.
            string sample = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""id"" type=""xs:int""/> 
                </xs:sequence> 
                </xs:complexType>
              </xs:schema>";
            string rootType = "door";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
            xsdDataStruct.DataStructuresFolderId = dataStrucId;

            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XSDStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            // Full name here is Decisions.XSDStructures.TmpTest_XSD.door.
            Type fullType = TypeUtilities.FindTypeByFullName("Decisions.XSDStructures." + structName + "." + rootType);

            FrameworkUnitTestAssertion.AssertNotNull(fullType, "The data type is not available");

            var props = fullType.GetProperties();
            // With exactly one property, props[0] is that property whatever order reflection
            // returns, so the index check below is unambiguous.
            FrameworkUnitTestAssertion.Assert(props.Length == 1, "Generated type should have one property");
            // xs:int must map to the non-nullable System.Int32; a nullable int would fail this
            // equality.
            FrameworkUnitTestAssertion.Assert(props[0].PropertyType == typeof(int), "Generated type should have Number as a first property");


            xsdDataStruct.Delete();
        }

        public void TestXSDWithDataDefinitionAdjustment()
        {
            // Uses the same four-element schema as the pass test under the shared id and name.
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string sample = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""id"" type=""xs:int""/> 
                    <xs:element name=""name"" type=""xs:string"" />
                    <xs:element name=""price"" type=""xs:double"" />
                    <xs:element name=""created"" type=""xs:date"" />
                </xs:sequence> 
                </xs:complexType>
              </xs:schema>";
            // Records the expected mapping from XSD types to CLR types: xs:int to int, xs:string
            // to string, xs:double to double, xs:date to DateTime.
            Dictionary<string, Type> expProps = new Dictionary<string, Type>() {
                {"id", typeof(int)},
                {"name", typeof(string)},
                {"price", typeof(double)},
                {"created", typeof(DateTime)}
            };
            string rootType = "door";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();

            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
            xsdDataStruct.DataStructuresFolderId = dataStrucId;

            // The assertion requires the door structure to be registered as a NativeDataType after
            // generation.
            NativeDataType type = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "Decisions.XSDStructures." + structName, rootType) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(type, "The related data structure is not found");

            xsdDataStruct.Delete();
        }

        public void TestXSDWithDuplicateMemberName()
        {
            // The schema declares id twice with different types, int and string. Unlike the
            // repeated name element in the XML sample, this is expected to fail generation with
            // Invalid Xsd.
            string xsdId = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string sample = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""id"" type=""xs:int""/> 
                    <xs:element name=""id"" type=""xs:string"" />
                    <xs:element name=""price"" type=""xs:double"" />
                    <xs:element name=""created"" type=""xs:date"" />
                </xs:sequence> 
                </xs:complexType>
              </xs:schema>";
            string structName = "TmpTest_XSD";

            // clean-up
            var oldXsd =
            new ORM<XSDDataStructure>().Fetch(xsdId);
            if (oldXsd != null)
                oldXsd.Delete();
            
            XSDDataStructure xsdDataStruct = new XSDDataStructure();
            xsdDataStruct.XsdDataStructureId = xsdId;
            xsdDataStruct.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            xsdDataStruct.EntityName = structName;
            xsdDataStruct.ClassesToGenerateFactories = new string[0];
            xsdDataStruct.XsdData = new TorveNor.Data.DataTypes.FileData[] { new FileData("xsdContent", System.Text.Encoding.UTF8.GetBytes(sample)) };
            // Any exception from generation lands in the catch, so a failure of the wrong type is
            // reported by the assertion below rather than escaping the test.
            try
            {
                string dataStrucId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDataStruct);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Invalid Xsd"), "Should have had message about invalid Xsd");
            }
        }

        #endregion

    }
}
