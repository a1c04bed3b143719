/*
 * Exercises validation and type generation for simple flow structures, through
 * DataStructureService and the entities' own Store method. Each test first removes any leftover
 * structure under its fixed name in TEST_NAMESPACE. It then builds a SimpleFlowStructure with two
 * DefinedDataTypeDataMember children and stores it. Finally it either checks the rejection or
 * validation state, or reloads the structure and inspects the runtime type found by its full name.
 * Tests that share the name TmpTest_SimpleFlowData rely on the leading removal and the closing
 * removal to leave that name free between them.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Checks that storing a simple flow structure is refused with a BusinessRuleException when
        /// an enum data type already holds the same namespace and name.
        /// </summary>
        public void TestSimpleFlowStructureDuplicateNameAndNamespace()
        {
            string typeName = "TmpTest_DupSimpleFlowData";
            // The as cast means this removal happens only when the leftover is a
            // SimpleFlowStructure; a leftover of any other kind gives null here and is left to the
            // enum check below.
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
            // now add an enum
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as EnumDataType;
            // Clears an enum left under this name, so the enum stored below starts from a free
            // name and the only clash is the one the test creates on purpose.
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            EnumDataType anEnum = new EnumDataType();
            anEnum.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            anEnum.DataTypeName = typeName;
            anEnum.DataTypeNameSpace = TEST_NAMESPACE;
            // The three values only make the enum complete; the assertions look at the type name
            // alone.
            anEnum.Values = new EnumValue[] { new EnumValue() { ValueName = "value1" }, new EnumValue() { ValueName = "value2" }, new EnumValue() { ValueName = "value3" } };
            // The enum is stored before the simple flow structure so the name is already taken
            // when the structure's Store runs.
            anEnum.Store();

            // add the duplicate named simple flow structure
            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            // The member names text2 and number2 are distinct, so the type name is the only thing
            // that clashes.
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "text2", RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "number2", RelatedToDataType = typeof(int).FullName
                }
            };

            try
            {
                // Expected to throw; the next line is reached only when Store returns without an
                // exception.
                simpleFlowStructure.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                // Both the exception type and its text are checked, so a different exception
                // raised for another reason does not pass as the expected rejection.
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // Matched as a substring built from DataTypeFullName; any change to the wording of
                // the service's error text breaks this assertion.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("The data type with the name " + simpleFlowStructure.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
            }

            // The enum is removed through the entity itself, and before the final lookup, so that
            // lookup sees only what the failed Store may have left.
            anEnum.Delete();

            // No cast here: whatever still holds the name is removed, including a simple flow
            // structure if Store had succeeded after all.
            var ds3 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds3 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }

        /// <summary>
        /// Checks that two members sharing a field name do not make Store throw, but leave the
        /// structure INVALID with the issue reported on a member.
        /// </summary>
        public void TestSimpleFlowStructureDuplicateMembers()
        {
            string typeName = "TmpTest_SimpleFlowData";
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            // Only a leftover SimpleFlowStructure is removed here; the cast yields null for any
            // other kind of data type.
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    // Each member gets its own Id from Guid.NewGuid() in "N" format, 32 hex digits
                    // without hyphens. The two entries therefore differ in Id and in type (String
                    // vs Int32) and share only the name text1.
                    RelationshipName = "text1", RelatedToDataType = typeof(String).FullName, Id = Guid.NewGuid().ToString("N")
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "text1", RelatedToDataType = typeof(int).FullName, Id = Guid.NewGuid().ToString("N")
                }
            };
            // Unlike the type-name clash above, a member-name clash does not throw. Store
            // completes, and the problem shows up in State and in the members' validation issues.
            simpleFlowStructure.Store();
            FrameworkUnitTestAssertion.Assert(simpleFlowStructure.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
            // Children.Last() is the second text1 entry, so the issue is expected on the later of
            // the two duplicates, matched by the substring "duplicated field name".
            FrameworkUnitTestAssertion.Assert(simpleFlowStructure.Children.Last().GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");

            // Store completed, so a structure may now exist under this name in an invalid state;
            // it is removed without a type filter.
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }


        /// <summary>
        /// Checks that a simple flow structure with a very long type name is added through
        /// AddDataStructure and read back with its name, namespace and member count unchanged.
        /// </summary>
        public void TestSimpleFlowStructureWithTooLongTypeName()
        {
            // The name is a fixed literal, the same on every run, so the lookup below can find a
            // structure left by an earlier run.
            string typeName = "TmpTest_TooLongSimpleFlowStructureNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "text1", RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "number1", RelatedToDataType = typeof(int).FullName
                }
            };
            // Added through the service with the current user context, rather than through the
            // entity's own Store as in the tests above.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), simpleFlowStructure);

            // Reloading by namespace and name, instead of reusing the local object, checks what
            // the service actually kept.
            var result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;

            FrameworkUnitTestAssertion.AssertNotNull(result, "The Simple Data structure is not found");
            // Exact equality means the long name must come back whole; a truncated or altered name
            // fails here.
            FrameworkUnitTestAssertion.Assert(result.DataTypeName == typeName, "The Simple Data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The Simple Data structure has a wrong namespace");
            // Two members were added, so Length 2 confirms that neither was dropped along the way.
            FrameworkUnitTestAssertion.Assert(result.Children.Length == 2, "The Simple Data structure has a wrong number of properties");
            // Cleanup runs only when every assertion above has passed; otherwise the leading
            // removal of the next run clears the leftover.
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }

        /// <summary>
        /// Checks that C# keywords used as member names still give a runtime type, with properties
        /// named after them with a capital first letter.
        /// </summary>
        public void TestSimpleFlowStructureMemberIsKeyword()
        {
            string typeName = "TmpTest_SimpleFlowData";
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    // class and catch are reserved words in C#, so they cannot appear unchanged as
                    // identifiers in C# source.
                    RelationshipName = "class", RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "catch", RelatedToDataType = typeof(int).FullName
                }
            };
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), simpleFlowStructure);

            var result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;

            FrameworkUnitTestAssertion.AssertNotNull(result, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(result.DataTypeName == typeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");

            // Looks up the runtime type by the reloaded structure's DataTypeFullName, so the
            // checks below depend on a type of that name being available at this point.
            var type = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);

            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");
            // Type.GetProperty(string) matches names case-sensitively, so member class must
            // surface as exactly Class and catch as exactly Catch.
            FrameworkUnitTestAssertion.AssertNotNull(type.GetProperty("Class"), "The data type does not have a property 'Class'");
            FrameworkUnitTestAssertion.AssertNotNull(type.GetProperty("Catch"), "The data type does not have a property 'Catch'");
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }

        /// <summary>
        /// Same pattern as the keyword test, with bool and int, the C# keyword aliases for
        /// System.Boolean and System.Int32, as member names.
        /// </summary>
        public void TestSimpleFlowStructureMemberIsClassName()
        {
            string typeName = "TmpTest_SimpleFlowData";
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    // The member named bool is typed String and the one named int is typed Int32,
                    // so only the names, not the declared types, are under test.
                    RelationshipName = "bool", RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "int", RelatedToDataType = typeof(int).FullName
                }
            };
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), simpleFlowStructure);

            var result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;

            FrameworkUnitTestAssertion.AssertNotNull(result, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(result.DataTypeName == typeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            FrameworkUnitTestAssertion.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");

            // As in the keyword test, the type is found through the reloaded structure's full name
            // rather than the local object.
            var type = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);

            FrameworkUnitTestAssertion.Assert(type != null, "The is not available");
            // Expects Bool and Int, the member names with their first letter capitalised, matched
            // case-sensitively.
            FrameworkUnitTestAssertion.AssertNotNull(type.GetProperty("Bool"), "The data type does not have a property 'Bool'");
            FrameworkUnitTestAssertion.AssertNotNull(type.GetProperty("Int"), "The data type does not have a property 'Int'");
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }

        /// <summary>
        /// Checks that the runtime type found for a stored structure exposes a property for each
        /// member read back from storage.
        /// </summary>
        public void TestSimpleFlowStructureIsGenerated()
        {
            string typeName = "TmpTest_SimpleFlowData";
            var ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;
            if (ds != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);

            SimpleFlowStructure simpleFlowStructure = new SimpleFlowStructure();
            simpleFlowStructure.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
            simpleFlowStructure.IsAddMode = true;
            simpleFlowStructure.DataTypeName = typeName;
            simpleFlowStructure.DataTypeNameSpace = TEST_NAMESPACE;
            simpleFlowStructure.Children = new[]
            {
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "text1", RelatedToDataType = typeof(String).FullName
                },
                new DefinedDataTypeDataMember()
                {
                    RelationshipName = "number1", RelatedToDataType = typeof(int).FullName
                }
            };
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), simpleFlowStructure);

            var result = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName) as SimpleFlowStructure;

            FrameworkUnitTestAssertion.AssertNotNull(result, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(result.DataTypeName == typeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(result.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // The count is checked before the loop, so the loop below covers exactly the two
            // members text1 and number1.
            FrameworkUnitTestAssertion.Assert(result.Children.Length == 2, "The data structure has a wrong number of properties");

            var type = TypeUtilities.FindTypeByFullName(result.DataTypeFullName, true);

            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");

            // Iterates the reloaded children, so each property name comes from a stored
            // RelationshipName. For example, text1 is looked up as text1 with the case-sensitive
            // Type.GetProperty.
            foreach (var child in result.Children)
            {
                var prop = type.GetProperty(child.RelationshipName);
                FrameworkUnitTestAssertion.AssertNotNull(prop, "The data type does not have a property '" + child.RelationshipName + " '");
            }
            // The structure was added successfully, so it is removed under its name without a type
            // filter.
            var ds2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                typeName);
            if (ds2 != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE,
                    typeName);
        }
    }
}
