/*
 * Checks that generating a data structure from an XSD schema produces a runtime type whose public
 * properties match the schema's elements by name and CLR type. It also checks that regenerating
 * from a changed schema replaces that property set. Each test deletes any stored XSDDataStructure
 * with the fixed id, builds a new one holding the schema bytes and runs the generator. It then
 * finds the result twice: through the data-structure service by namespace and name, and by full
 * type name for reflection. Both tests share the id, namespace and type name, so each one clears
 * leftovers before generating and deletes its structure at the end.
 */
using JaltaTec.UnitTests.Tests;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.DataTypes;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        [DatabaseSetup("BeforeClearOnlyAll")]
        [Test]
        public void TestXSDTypeGeneration()
        {
            // The same fixed id is used by TestXSDTypeReGeneration, so the fetch-and-delete below
            // removes a record left by either test.
            string guid = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            // One complex type "door" with four elements; the map below expects xs:int, xs:string,
            // xs:double and xs:date to become int, string, double and DateTime.
            string xsdContent = @"<?xml version=""1.0"" encoding=""UTF-8""?>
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

            // Expected property name to CLR type; the count check below also rejects any extra
            // public property on the generated type.
            Dictionary<string, Type> expProps = new Dictionary<string, Type>();
            expProps.Add("id", typeof(int));
            expProps.Add("name", typeof(string));
            expProps.Add("price", typeof(double));
            expProps.Add("created", typeof(DateTime));
            string localName = "door";
            string namespaceName = "TmpTest_XSD";
            // Gives "Decisions.XSDStructures.TmpTest_XSD.door", whose namespace part must equal
            // the one passed to GetDataStructureByNamespaceAndName below.
            string attributesFullName = "Decisions.XSDStructures." + namespaceName + "." + localName;

            // A structure from an earlier run with this id is deleted first, so generation starts
            // from no stored record.
            XSDDataStructure xsdDS = new ORM<XSDDataStructure>().Fetch(guid);
            if (xsdDS != null) xsdDS.Delete();

            xsdDS = new XSDDataStructure();
            xsdDS.XsdDataStructureId = guid;
            xsdDS.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;

            // The test expects the generated namespace to be "Decisions.XSDStructures." followed
            // by this name.
            xsdDS.EntityName = namespaceName;
            xsdDS.ClassesToGenerateFactories = new string[] { };

            // The schema is handed over as UTF-8 file content, not as a string.
            xsdDS.XsdData = new[] { new FileData("xsdContent", Encoding.UTF8.GetBytes(xsdContent)) };
            // The returned folder id is kept on the structure before any lookup is made.
            string DSFolderId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDS);
            xsdDS.DataStructuresFolderId = DSFolderId;
            
            // The "as" cast gives null both when nothing is found and when the result is not a
            // NativeDataType, and either case fails the next assertion.
            NativeDataType xsdDS_nativeDataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), "Decisions.XSDStructures." + namespaceName, localName) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(xsdDS_nativeDataType, "The related data structure is not found");
            Type nativeDataType = TypeUtilities.FindTypeByFullName(attributesFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(nativeDataType, "The data type is not available");

            // GetProperties returns all public properties, inherited ones included, so the length
            // check demands exactly four.
            PropertyInfo[] pInfos = nativeDataType.GetProperties();
            FrameworkUnitTestAssertion.Assert(pInfos.Length == expProps.Count(),
                                              "Generated type has a wrong number of properties");
            foreach (KeyValuePair<string, Type> expProp in expProps)
            {
                // Names are compared with ==, which is case-sensitive, so "ID" would not match
                // "id".
                PropertyInfo pInfo = pInfos.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(pInfo, "The related data structure type does not have an expected property '{0}'",
                                                         expProp.Key);
                // Exact Type equality, so a nullable int for "id" would fail this check.
                FrameworkUnitTestAssertion.Assert(pInfo.PropertyType == expProp.Value,
                                                  "The related data structure type has a property '{0}' with a wrong type",
                                                  expProp.Key);
            }

            // Cleanup runs only if every assertion above passed.
            xsdDS.Delete();
        }

        [Test]
        public void TestXSDTypeReGeneration()
        {
            // The first half repeats TestXSDTypeGeneration to set up a known type, then the same
            // structure is regenerated from a different schema.
            string guid = "69F2AC3D-FBC4-4629-A55F-9A1AB67D2FFF";
            string xsdContent = @"<?xml version=""1.0"" encoding=""UTF-8""?>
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

            Dictionary<string, Type> expProps = new Dictionary<string, Type>();
            expProps.Add("id", typeof(int));
            expProps.Add("name", typeof(string));
            expProps.Add("price", typeof(double));
            expProps.Add("created", typeof(DateTime));
            string localName = "door";
            string namespaceName = "TmpTest_XSD";
            string attributesFullName = "Decisions.XSDStructures." + namespaceName + "." + localName;

            XSDDataStructure xsdDS = new ORM<XSDDataStructure>().Fetch(guid);
            if (xsdDS != null) xsdDS.Delete();

            xsdDS = new XSDDataStructure();
            xsdDS.XsdDataStructureId = guid;
            xsdDS.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;

            xsdDS.EntityName = namespaceName;
            xsdDS.ClassesToGenerateFactories = new string[] { };

            xsdDS.XsdData = new[] { new FileData("xsdContent", Encoding.UTF8.GetBytes(xsdContent)) };
            string DSFolderId = XSDDataStructureHelper.GenerateXSDDataStructure(xsdDS);
            xsdDS.DataStructuresFolderId = DSFolderId;
            
            NativeDataType xsdDS_nativeDataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(
                UserContextHolder.GetCurrent(), "Decisions.XSDStructures." + namespaceName, localName) as NativeDataType;
            FrameworkUnitTestAssertion.AssertNotNull(xsdDS_nativeDataType, "The related data structure is not found");
            Type nativeDataType = TypeUtilities.FindTypeByFullName(attributesFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(nativeDataType, "The data type is not available");

            PropertyInfo[] pInfos = nativeDataType.GetProperties();
            FrameworkUnitTestAssertion.Assert(pInfos.Length == expProps.Count(),
                                              "Generated type has a wrong number of properties");
            foreach (KeyValuePair<string, Type> expProp in expProps)
            {
                PropertyInfo pInfo = pInfos.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(pInfo, "The related data structure type does not have an expected property '{0}'",
                                                         expProp.Key);
                FrameworkUnitTestAssertion.Assert(pInfo.PropertyType == expProp.Value,
                                                  "The related data structure type has a property '{0}' with a wrong type",
                                                  expProp.Key);
            }

            // change XSD
            string xsdContent2 = @"<?xml version=""1.0"" encoding=""UTF-8""?>
                <xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema"">
                <xs:complexType name=""door"">
                <xs:sequence>
                    <xs:element name=""ID"" type=""xs:int""/> 
                    <xs:element name=""NAME"" type=""xs:string"" />
                    <xs:element name=""PRICE"" type=""xs:double"" />
                </xs:sequence> 
                </xs:complexType>
              </xs:schema>";

            // The names change case and "created" is dropped. Case-sensitive matching proves the
            // lowercase properties were replaced, and a count of three proves "created" is gone.
            Dictionary<string, Type> expProps2 = new Dictionary<string, Type>();
            expProps2.Add("ID", typeof(int));
            expProps2.Add("NAME", typeof(string));
            expProps2.Add("PRICE", typeof(double));

            // The same structure object and id are reused, so this regenerates the existing
            // structure instead of creating a second one.
            xsdDS.XsdData = new[] { new FileData("xsdContent", Encoding.UTF8.GetBytes(xsdContent2)) };
            // The returned folder id is ignored; DataStructuresFolderId keeps the value from the
            // first generation.
            XSDDataStructureHelper.GenerateXSDDataStructure(xsdDS);

            // The type is looked up again by the same full name, because the earlier Type object
            // would still describe the first schema's properties.
            nativeDataType = TypeUtilities.FindTypeByFullName(attributesFullName, true);
            FrameworkUnitTestAssertion.AssertNotNull(nativeDataType, "Data type is not available after changing");

            pInfos = nativeDataType.GetProperties();
            FrameworkUnitTestAssertion.Assert(pInfos.Length == expProps2.Count(),
                                              "ReGenerated type has a wrong number of properties");
            foreach (KeyValuePair<string, Type> expProp in expProps2)
            {
                PropertyInfo pInfo = pInfos.FirstOrDefault(p => p.Name == expProp.Key);
                FrameworkUnitTestAssertion.AssertNotNull(pInfo, "The related data structure type does not have an expected property '{0}'",
                                                         expProp.Key);
                FrameworkUnitTestAssertion.Assert(pInfo.PropertyType == expProp.Value,
                                                  "The related data structure type has a property '{0}' with a wrong type",
                                                  expProp.Key);
            }

            // The structure is deleted once both generations have passed their checks.
            xsdDS.Delete();
        }

        /// <summary>
        /// The message text is built once for each test instance, with the database driver's
        /// maximum identifier length filled in.
        /// </summary>
        private string typeNameTooLongValidationMessage = string.Format(
            "The combined Data Type name and Namespace name should not exceed {0} characters.",
            TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.MaxLengthIndetifier);

        public DataStructureTests() : base(true)
        {
        }
    }
}
