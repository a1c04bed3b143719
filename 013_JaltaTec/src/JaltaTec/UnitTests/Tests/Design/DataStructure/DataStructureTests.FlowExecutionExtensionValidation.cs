/*
 * Checks how flow execution extension data structures are validated on save, each test using a
 * fixed name in TEST_NAMESPACE and the UNITTESTS_DATASTRUCTURES_FOLDER_ID folder. Every test first
 * removes any leftover structure record and its database table under that name, builds the
 * structure with two or three members, saves it, checks the result and then removes what it
 * created. The four outcomes differ. A name already taken by an enum makes the save throw
 * BusinessRuleException. Duplicate member names or an overlong type name leave the structure saved
 * with State INVALID and a matching validation issue. A list-of-string member is accepted and read
 * back intact.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
	public partial class DataStructureTests : AuthenticatedTest, IUnitTest
	{
		
		
		/// <summary>
		/// Checks a name clash across types: an enum is saved first under the same namespace and
		/// name, so saving the extension structure must fail outright with an exception instead of
		/// only being marked invalid.
		/// </summary>
		public void TestFlowExecutionExtensionDataStructureDuplicateNameAndNamespace()
		{
			// This name differs from the other tests' names, so structures left by those tests
			// cannot take part in the clash.
			string dataStructureName = "TmpTest_DupFlowExecExt";
			
			// Delete test data structure
			FlowExecutionExtensionDataStructure existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
			// The "as" cast gives null when the stored structure has a different type, such as an
			// enum left by an aborted run. That case is caught by the enum lookup further down.
			if (existingDS != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			// The backing table is checked separately from the structure record, because the table
			// can remain after the record is gone.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
			
			// The same table name is kept in a variable for the closing cleanup.
			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}

			// create a Data structure with same namespace and name, but different type 
			EnumDataType enumDataType = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as EnumDataType;
			// This second lookup, cast to EnumDataType, finds a leftover enum that the first cast
			// turned into null, so the new enum can be saved.
			if (enumDataType != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			enumDataType = new EnumDataType();
			enumDataType.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			enumDataType.DataTypeName = dataStructureName;
			enumDataType.DataTypeNameSpace = TEST_NAMESPACE;
			// Three values give the enum real content, so the clash that follows comes from the
			// shared name.
			enumDataType.Values = new EnumValue[] {
				new EnumValue(){ ValueName =  "value1"},
				new EnumValue(){ ValueName =  "value2"},
				new EnumValue(){ ValueName =  "value3"}
			};
			// If this save throws, the test stops here, before the extension structure is built.
			enumDataType.Store();
			
			// FlowExecutionExtensionDataStructure
			FlowExecutionExtensionDataStructure ds = new FlowExecutionExtensionDataStructure();
			ds.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			// Add mode is set as for a brand-new structure, which is the case where an existing
			// name should be rejected.
			ds.IsAddMode = true;
			ds.DataTypeName = dataStructureName;
			ds.DataTypeNameSpace = TEST_NAMESPACE;
			ds.Children = new DefinedDataTypeDataMember[] {
				new DefinedDataTypeDataMember() { RelationshipName = "text2", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember() { RelationshipName = "number2", RelatedToDataType = typeof(int).FullName}};
			
			// The save is expected to throw. Reaching AssertAlways means no exception was raised.
			try
			{
				ds.Store();
				FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
			}
			catch (Exception e)
			{
				FrameworkUnitTestAssertion.Assert(e is BusinessRuleException, "Should have been BusinessRuleException");
				// The message is built from DataTypeFullName, which includes the namespace, so
				// namespace and name must both match the enum's.
				FrameworkUnitTestAssertion.Assert(e.Message.Contains("The data type with the name " + ds.DataTypeFullName + " exists already"), "Should have an error about existing another data structure with the same name");
			}

			// clean up
			enumDataType.Delete();
			
			// This runs after the failed save in case it still left a record under the name.
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
				
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
		}
	
		/// <summary>
		/// Both members are named "text1" but have different types (string and int), so the test
		/// shows names clash no matter the type. Saving does not throw here; the structure is
		/// expected to be kept but marked INVALID.
		/// </summary>
		public void TestFlowExecutionExtensionDataStructureDuplicateMembers()
		{
			// Shared with the list-member test further down. The opening cleanup removes an
			// INVALID structure that either test may leave.
			string dataStructureName = "TmpTest_FlowExecExt";
			
			// Delete test data structure
			FlowExecutionExtensionDataStructure existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
			if (existingDS != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
			
			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}

			// FlowExecutionExtensionDataStructure
			FlowExecutionExtensionDataStructure ds = new FlowExecutionExtensionDataStructure();
			ds.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			ds.IsAddMode = true;
			ds.DataTypeName = dataStructureName;
			ds.DataTypeNameSpace = TEST_NAMESPACE;
			ds.Children = new DefinedDataTypeDataMember[] {
				new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(int).FullName}};
			
			// There is no try/catch, so an exception here ends the test before the cleanup runs.
			ds.Store();
			
			// A state check comes first. An INVALID state alone does not prove which rule failed,
			// so the next line checks the reason.
			FrameworkUnitTestAssertion.Assert(ds.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
			// The match is a substring, so the reason may carry the field name or other text
			// around "duplicated field name".
			FrameworkUnitTestAssertion.Assert(ds.GetValidationIssues().Any(vi => vi.Reason.Contains("duplicated field name")), "Should have an error about duplicated field name");
			
			// clean up
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
		}
		
		/// <summary>
		/// Checks the type-name length rule. The save is expected to succeed but leave the
		/// structure INVALID.
		/// </summary>
		public void TestFlowExecutionExtensionDataStructureWithTooLongTypeName()
		{
			// Only the length matters here; the trailing letters just pad the name past the limit.
			string dataStructureName = "TmpTest_TooLongDataStructureNameIsSpecifiedJhgWRTXFhrRxyjAHGaWXbSfSIuexYRpUVBKvhowdhbzAbzVnwTYMRCMQnIXlRqlFXYfOLBgnRifXvfvIYjZdqgnNGLvPgHQLKIuGcbeTSKVpvfxYfBrMDqBasewokTCLktZQrDzApYMNrfTedSoodFjhdgdtiiDrxtefXsDkzNIZolvDxnCBuWavcJTIzfXstwsPPaeK";
			
			// Delete test data structure
			FlowExecutionExtensionDataStructure existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
			if (existingDS != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			// The table name is computed from the overlong type name too, so any table left from
			// an earlier run is cleared under that computed name.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
			
			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}

			// FlowExecutionExtensionDataStructure
			FlowExecutionExtensionDataStructure ds = new FlowExecutionExtensionDataStructure();
			ds.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			ds.IsAddMode = true;
			ds.DataTypeName = dataStructureName;
			ds.DataTypeNameSpace = TEST_NAMESPACE;
			ds.Children = new DefinedDataTypeDataMember[] {
				new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember() { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName}};
			
			// Both members are valid and differently named, so the length rule is the only one
			// expected to fail.
			ds.Store();
			
			FrameworkUnitTestAssertion.Assert(ds.State == AbstractDataType.INVALID, "Data Structure should have Invalid State");
			// Unlike the substring check in the duplicate-member test, this compares the whole
			// reason to typeNameTooLongValidationMessage. Changing the message wording means
			// updating that constant.
			FrameworkUnitTestAssertion.Assert(ds.GetValidationIssues().Any(vi => vi.Reason.Equals(typeNameTooLongValidationMessage)), "Should have had message that " + typeNameTooLongValidationMessage);
			
			// clean up
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
		}

		/// <summary>
		/// Unlike the other tests, this one saves through the service's AddDataStructure and
		/// expects success: a member holding a list of simple values is allowed.
		/// </summary>
		public void TestFlowExecutionExtensionDataStructureWithMemberIsListOfSimpleData()
		{
			// Reuses the duplicate-member test's name, so the opening cleanup also clears an
			// INVALID structure left by that test.
			string dataStructureName = "TmpTest_FlowExecExt";
			
			// Delete test data structure
			FlowExecutionExtensionDataStructure existingDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
			if (existingDS != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));
			
			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}

			// FlowExecutionExtensionDataStructure
			FlowExecutionExtensionDataStructure ds = new FlowExecutionExtensionDataStructure();
			ds.EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID;
			ds.IsAddMode = true;
			ds.DataTypeName = dataStructureName;
			ds.DataTypeNameSpace = TEST_NAMESPACE;
			// IsList on a string member makes list1 a list of simple values, next to two
			// single-value members.
			ds.Children = new DefinedDataTypeDataMember[] {
				new DefinedDataTypeDataMember() { RelationshipName = "text1", RelatedToDataType = typeof(string).FullName},
				new DefinedDataTypeDataMember() { RelationshipName = "number1", RelatedToDataType = typeof(int).FullName},
				new DefinedDataTypeDataMember() { RelationshipName = "list1", RelatedToDataType = typeof(string).FullName, IsList = true}};
			// The structure is added under the same user context used by every lookup and removal
			// in these tests.
			DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ds);
			// re-read data structure
			FlowExecutionExtensionDataStructure existingDS2 = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) as FlowExecutionExtensionDataStructure;
			FrameworkUnitTestAssertion.AssertNotNull(existingDS2, "The data structure is not found");
			FrameworkUnitTestAssertion.Assert(existingDS2.DataTypeName == dataStructureName, "The data structure has a wrong name");
			FrameworkUnitTestAssertion.Assert(existingDS2.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
			// A count of three confirms the list member was kept alongside the two single-value
			// members.
			FrameworkUnitTestAssertion.Assert(existingDS2.Children.Length == 3, "The data structure has a wrong number of properties");
			// clean up
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, dataStructureName);
			
			// The closing cleanup mirrors the opening one, so a later run of either test using
			// this name starts clean.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(dataStructureName));

			// Deletes by the stored tableName, the name computed at the start of the test.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
		}
	}
}
