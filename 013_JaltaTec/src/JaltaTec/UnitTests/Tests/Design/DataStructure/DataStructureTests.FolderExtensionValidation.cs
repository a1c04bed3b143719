/*
 * Tests that folder extension data structures are saved, or rejected, through the data structure
 * service and through their own Store method. Each test follows the same order: it removes any
 * data structure left under the test namespace and name, drops the table the ORM derives from that
 * name, builds a structure with two members, stores it, asserts the outcome, and then repeats the
 * removal and table drop. The cleanup at both ends matters because the tests share the database,
 * TEST_NAMESPACE and, in two cases, the same type name, so a leftover from one run or test would
 * change the next.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Settings = TorveNor.ServiceLayer.Settings;
using static TorveNor.Data.ORMapper.DynamicORM;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public partial class DataStructureTests : AuthenticatedTest, IUnitTest
    {
        /// <summary>
        /// Checks the successful path: a structure added through DataStructureService can be read
        /// back by namespace and name with its name, namespace and member count intact.
        /// </summary>
        public void TestFolderExtensionDataStructurePass()
        {
            String typeName = "TmpTest_FolderExtension";

            // The as cast yields null both when nothing is stored and when a different kind of
            // data structure is stored under this name, so only a leftover folder extension is
            // removed here.
            var myDefinedType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderExtensionDataStructure;
            if (myDefinedType != null)
            {
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            }
            // The backing table is dropped apart from the data structure record, so a table left
            // over from an earlier run does not clash with the one created on save.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

            // tableName comes from the same type name as the check above and is kept for the final
            // cleanup; this check repeats that one with the same derived name.
            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }

            // Two members, a string and an int, each named by RelationshipName and typed by its
            // full CLR type name (System.String and System.Int32); the assertion after saving
            // expects exactly this count of two.
            var dataType = new FolderExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[] { 
                        new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName },
                        new DefinedDataTypeDataMember() { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName }                        
                },
            };

            // Unlike the other tests, the structure is saved through the service rather than via
            // Store. There is no try block, so an exception from the save leaves the test before
            // the cleanup lines run.
            DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), dataType);

            // Looks the structure up again by namespace and name, so the assertions run on what
            // the service returns for that key.
            var typeAfterSave = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderExtensionDataStructure;
            FrameworkUnitTestAssertion.AssertNotNull(typeAfterSave, "The data structure is not found");
            FrameworkUnitTestAssertion.Assert(typeAfterSave.DataTypeName == typeName, "The data structure has a wrong name");
            FrameworkUnitTestAssertion.Assert(typeAfterSave.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
            // Children.Length equals 2 only if both members defined above come back from the save;
            // a lost or extra member changes the count.
            FrameworkUnitTestAssertion.Assert(typeAfterSave.Children.Length == 2, "The data structure has a wrong number of properties");

            // Removal is guarded by a lookup, so cleanup only removes a structure that is actually
            // stored.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            

            
            // Uses typeAfterSave.DataTypeName, which the assertion above checks equals typeName,
            // so it yields the same table name as the setup.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeAfterSave.DataTypeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeAfterSave.DataTypeName));
        }

        /// <summary>
        /// Checks that a folder extension cannot take a namespace and name already used by another
        /// kind of data structure. An enum is stored under that name first, and storing the folder
        /// extension must then fail with a BusinessRuleException.
        /// </summary>
        public void TestFolderExtensionDataStructureDuplicateNameAndNamespace()
        {
            String typeName = "TmpTest_DupFolderExtension";
            var myDefinedType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderExtensionDataStructure;
            if (myDefinedType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
            // A second lookup cast to EnumDataType is needed. The folder extension lookup above
            // gets null when the leftover under this name is an enum from an earlier run of this
            // test, so that leftover would otherwise stay.
            var myEnum = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as EnumDataType;
            if (myEnum != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            
            
            // The enum exists only to occupy the name; none of its three values are checked.
            myEnum = new EnumDataType
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                DataTypeName  = typeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Values = new [] {new EnumValue{ValueName = "value1"},
                                  new EnumValue{ValueName = "value2"},
                                  new EnumValue{ValueName = "value3"}
                                }
            };
            // Stored directly, not through the service, so the name is already taken before the
            // folder extension is built and stored.
            myEnum.Store();
            
            var dataType = new FolderExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new[]
                               {
                                   new DefinedDataTypeDataMember
                                       {RelationshipName = "text2", RelatedToDataType = typeof (string).FullName},
                                   new DefinedDataTypeDataMember
                                       {RelationshipName = "number2", RelatedToDataType = typeof (int).FullName}
                               },
            };

            try
            {
                // Store is expected to throw; reaching AssertAlways means the duplicate name was
                // accepted.
                dataType.Store();
                FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
            }
            catch(Exception e)
            {
                // Both the exception type and its message are checked. The message is matched by a
                // substring built from DataTypeFullName, so changing that message text in the name
                // check breaks this test.
                FrameworkUnitTestAssertion.Assert(e is BusinessRuleException, "Should have been BusinessRuleException");
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("The data type with the name " + dataType.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
            }

            // The enum is deleted first. The lookup after it removes a folder extension only in
            // case the store was accepted despite the expectation.
            myEnum.Delete();
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            
            // Drops any table derived from the shared name, whichever structure created it.
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Checks that two members with the same RelationshipName do not raise an exception on
        /// Store. Instead they leave the structure in the INVALID state with a validation issue
        /// about the duplicated field name.
        /// </summary>
        public void TestFolderExtensionDataStructureDuplicateMembers()
        {
            // Shares its type name with TestFolderExtensionDataStructurePass, so the removal and
            // table drop before and after keep the two tests from seeing each other's data.
            String typeName = "TmpTest_FolderExtension";

            var myDefinedType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderExtensionDataStructure;
            if (myDefinedType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
            // Both members are named text1 but have different types, so the duplication is by name
            // alone.
            var dataType = new FolderExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[] { 
                    new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName },
                    new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(int).FullName }                        
                },
            };

            // Unlike the name clash in the previous test, this case is reported through State and
            // GetValidationIssues rather than by an exception.
            dataType.Store();
            FrameworkUnitTestAssertion.Assert(dataType.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
            // Contains matches the phrase anywhere in the Reason, so the wording around it may
            // change without failing the test.
            FrameworkUnitTestAssertion.Assert(dataType.GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");

            // Store may have persisted the invalid structure, so its removal is guarded by a
            // lookup rather than assumed.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            

            
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

            
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }

        /// <summary>
        /// Checks that a type name longer than allowed is reported as a validation issue with an
        /// INVALID state rather than as an exception.
        /// </summary>
        public void TestFolderExtensionDataStructureWithTooLongTypeName()
        {
            // Both members below are valid, so the length of this name is the only reason left for
            // the INVALID state the test expects.
            String typeName = "TmpTest_TooLongDataStructureNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";

            var myDefinedType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) as FolderExtensionDataStructure;
            if (myDefinedType != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));

            // The table name comes from the same derivation even for this long name, so cleanup
            // drops whatever table that name maps to.
            var tableName = ORMEntityAttribute.GetTableNameFromTypeName(typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
            {
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
            }
            var dataType = new FolderExtensionDataStructure
            {
                EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
                IsAddMode = true,
                DataTypeName = typeName,
                DataTypeNameSpace = TEST_NAMESPACE,
                Children = new DefinedDataTypeDataMember[] { 
                    new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName },
                    new DefinedDataTypeDataMember() { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName }                        
                },
            };

            dataType.Store();
            FrameworkUnitTestAssertion.Assert(dataType.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
            // Equals requires the Reason to match typeNameTooLongValidationMessage exactly, which
            // is stricter than the substring check used for duplicate fields.
            FrameworkUnitTestAssertion.Assert(dataType.GetValidationIssues().Any(vi => vi.Reason.Equals(typeNameTooLongValidationMessage)), "Should have had message that " + typeNameTooLongValidationMessage);

            // Cleanup mirrors the setup, in case the invalid structure or its table was persisted
            // by Store.
            if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName) != null)
                DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, typeName);
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName)))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(typeName));
            if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
                DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
        }
    }
}
