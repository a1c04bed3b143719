/*
 * Tests in this partial class check how DataStructureService stores data structure definitions: an
 * entity extension attached to Comment, and enum value lists saved with valid, empty, duplicate
 * and keyword-like values. Each test follows the same order: look up the structure by
 * TEST_NAMESPACE and a fixed name and remove it if found, build a new definition in the
 * UNITTESTS_DATASTRUCTURES_FOLDER_ID folder, save it, assert on the result, then remove it again.
 * Several tests share the name "TmpTest_Enum", so the first removal stops a leftover from an
 * earlier run from changing the outcome. Rejection cases expect a BusinessRuleException whose
 * message contains a given phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.DataStructure;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor;

using TorveNor.Utilities;

using TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Creates an entity extension with two members and checks that it can be read back,
        /// resolves to a runtime type and keeps its name, namespace and member count. Any database
        /// table left under the derived table name is dropped before and after the test.
        /// </summary>
        public void TestEntityExtensionDataStructurePass()
        {
            string testDSName = "TmpTest_EntityExt";
            // The "as" cast gives null when no structure has this name or when the stored one is
            // not an EntityExtensionDataStructure; in both cases the removal below is skipped.
            EntityExtensionDataStructure entityExt = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EntityExtensionDataStructure;
            if (entityExt != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);


            // The table name is not the structure name itself but is derived from it by
            // ORMEntityAttribute.GetTableNameFromTypeName, so the same call must be used wherever
            // the table is checked or dropped.
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDSName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(testDSName));

            string tableName = ORMEntityAttribute.GetTableNameFromTypeName(testDSName);
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),tableName))
            {
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),tableName);
            }

            // IsAddMode is set so the definition is treated as new. ExtensionForType takes the
            // full CLR name of Comment, which is the type being extended.
            entityExt = new EntityExtensionDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                ExtensionForType = typeof(Comment).FullName,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        // RelatedToDataType holds a full CLR type name, for example
                        // "System.String" here and "System.Int32" for the int member below.
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(String).FullName,
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName,
                    },
                },
            };
            // The return value is not used; the test reads the structure back from the service
            // below.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(),entityExt);

            // Reading back replaces the local object, so the assertions that follow check what the
            // service stored and not the object built above.
            entityExt = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EntityExtensionDataStructure;

            FrameworkUnitTestAssertion.AssertNotNull(entityExt, "The data structure is not found");

            // Checks that a runtime type can be found from the stored DataTypeFullName, which the
            // next assertion requires to be non-null.
            Type type = TypeUtilities.FindTypeByFullName(entityExt.DataTypeFullName, true);

            FrameworkUnitTestAssertion.Assert(type != null, "The data type is not available");

            FrameworkUnitTestAssertion.Assert(entityExt.DataTypeName == testDSName, "The data structure has a wrong name");

            FrameworkUnitTestAssertion.Assert(entityExt.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");

            // Two is the number of members defined above, text1 and number1.
            FrameworkUnitTestAssertion.Assert(entityExt.Children.Length == 2, "The data structure has a wrong number of properties");

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            // Uses DataTypeName from the structure read back, which the earlier assertion showed
            // is equal to testDSName.
            if (DatabaseDriver.DoesTableExist(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),ORMEntityAttribute.GetTableNameFromTypeName(entityExt.DataTypeName)))
                DatabaseDriver.DeleteTable(TorveNor.ServiceLayer.Settings.GetSettings().GetDatabaseConnectionString(),ORMEntityAttribute.GetTableNameFromTypeName(entityExt.DataTypeName));

        }

        /// <summary>
        /// Saves an enum with three values and checks that the stored value list matches them in
        /// number and order.
        /// </summary>
        public void TestEnumPass()
        {
            string testDSName = "TmpTest_Enum";
            EnumDataType enumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (enumType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue() { ValueName = "value1" },
                    new EnumValue() { ValueName = "value2" },
                    new EnumValue() { ValueName = "value3" },
                }
            };

            // SaveAndGetEnumStructure returns a value that is ignored here; the result is checked
            // through separate lookups instead.
            DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(),enumType);


            EnumDataType savedEnumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            FrameworkUnitTestAssertion.AssertNotNull(savedEnumType, "The Enum type data structure is not found");

            // GetEnumValuesByNamespaceAndName returns the value names as plain strings, which the
            // assertions compare with the ValueName of each EnumValue.
            string[] enumValues = DataStructureService.Instance.GetEnumValuesByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            FrameworkUnitTestAssertion.AssertNotNull(enumValues, "The Enum type values can not be null");

            FrameworkUnitTestAssertion.Assert(enumValues.Length == enumType.Values.Length, "The Enum type has a wrong number of values");

            // SequenceEqual compares position by position, so the stored list must come back as
            // "value1", "value2", "value3" in that order; the same names in another order fail
            // this check.
            FrameworkUnitTestAssertion.Assert(enumValues.ToList().SequenceEqual(enumType.Values.Select(ev => ev.ValueName)), "The Enum type has a wrong set of values");

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }

        /// <summary>
        /// Checks that an enum with Values left unset is rejected with a BusinessRuleException.
        /// </summary>
        public void TestEnumNoMembers()
        {
            string testDSName = "TmpTest_Enum";
            EnumDataType enumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (enumType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            // Values is not set in the initializer, so the definition carries no list values.
            enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
            };

            try
            {
                DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), enumType);
                // Reached only when the save does not throw, which this test treats as a failure.
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // Only the message is lower-cased, so "one list value" matches whatever
                // capitalization the service uses.
                FrameworkUnitTestAssertion.Assert(ex.Message.ToLower().Contains("one list value"), "Should have had message about no values");
            }


            // Removes the structure if one exists under the name, for example when the save did
            // not throw and stored the enum.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }

        /// <summary>
        /// Checks that an enum cannot be stored under a namespace and name already taken by another
        /// kind of data structure, here a folder entity.
        /// </summary>
        public void TestEnumDuplicateNameAndNamespace()
        {
            string testDSName = "TmpTest_DataType";
            // The cast means this removal runs only when the stored structure with this name is an
            // enum; a folder entity with the same name is not removed here.
            EnumDataType dataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (dataType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            // The folder entity takes the name and namespace the enum below will reuse, so storing
            // the enum has an existing structure to clash with.
            FolderEntityDataStructure entityExt = new FolderEntityDataStructure()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[]
                {
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "text1",
                        RelatedToDataType = typeof(String).FullName,
                    },
                    new DefinedDataTypeDataMember()
                    {
                        RelationshipName = "number1",
                        RelatedToDataType = typeof(int).FullName,
                    },
                },
            };

            // Stored by calling Store on the object itself and not through DataStructureService,
            // as is the enum below.
            entityExt.Store();

            EnumDataType enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue() { ValueName = "value4" },
                    new EnumValue() { ValueName = "value5" },
                    new EnumValue() { ValueName = "value6" },
                }
            };


            try
            {
                enumType.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // The expected message is built from DataTypeFullName, so it changes with the name
                // and namespace and must contain them exactly as the enum reports them.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("The data type with the name " + enumType.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
            }


            // This lookup is not cast, so it finds the folder entity stored above and removes it.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }

        /// <summary>
        /// Checks that an enum whose list repeats a value name, "value1" twice, is rejected with a
        /// BusinessRuleException.
        /// </summary>
        public void TestEnumDuplicateMembers()
        {
            string testDSName = "TmpTest_Enum";
            EnumDataType enumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (enumType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue() { ValueName = "value1" },
                    new EnumValue() { ValueName = "value1" },
                    new EnumValue() { ValueName = "value3" },
                }
            };

            try
            {
                DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), enumType);
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex is BusinessRuleException, "Should have been BusinessRuleException");
                // Contains is case-sensitive here, unlike the empty-list test, so the message must
                // hold "Value List can not have duplicates" with exactly this capitalization.
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("Value List can not have duplicates"), "Should have a message about duplicates");
            }

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }

        /// <summary>
        /// Saves an enum whose first value is the C# keyword "class" and passes if the save does
        /// not throw.
        /// </summary>
        public void TestEnumMemberIsKeyword()
        {
            string testDSName = "TmpTest_Enum";
            EnumDataType enumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (enumType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
            // Only the first value is a keyword; the other two are ordinary names, so any
            // rejection would come from "class".
            enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue() { ValueName = "class" },
                    new EnumValue() { ValueName = "value2" },
                    new EnumValue() { ValueName = "value3" },
                }
            };

            // There is no try/catch around the save, so an exception from the service escapes the
            // test method.
            DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), enumType);

            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }

        /// <summary>
        /// Saves an enum whose first value is "int", a C# keyword naming a built-in type, and
        /// passes if the save does not throw.
        /// </summary>
        public void TestEnumMemberIsClassName()
        {
            string testDSName = "TmpTest_Enum";
            EnumDataType enumType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) as EnumDataType;
            if (enumType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);

            enumType = new EnumDataType()
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName=testDSName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new EnumValue[]
                {
                    new EnumValue() { ValueName = "int" },
                    new EnumValue() { ValueName = "value2" },
                    new EnumValue() { ValueName = "value3" },
                }
            };

            // As in the keyword test, an exception from this save is not caught and escapes the
            // test method.
            DataStructureService.Instance.SaveAndGetEnumStructure(UserContextHolder.GetCurrent(), enumType);

            // Removes the enum so the shared name "TmpTest_Enum" is free for the other tests.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testDSName);
        }
    }
}
