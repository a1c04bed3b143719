/*
 * Tests edge cases of simple data structure definitions handled by DataStructureService: a member
 * carrying an unknown custom attribute, a nullable list member, copying a stored structure, a
 * stored structure with an odd property name used by a flow, and a simple flow structure. Most
 * tests first delete any definition and table left under the test name. They then build a
 * definition in add mode under the unit-test folder, add it, and read it back. The generated
 * runtime type is checked by reflection. The cleanup repeats in finally blocks, so a failed
 * assertion still leaves no stored definition or table behind.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;


using TorveNor.Data.ORMapper;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
	public partial class DataStructureTests : AuthenticatedTest, TorveNor.Utilities.FrameworkUnitTests.IUnitTest
	{
		/// <summary>
		/// Checks that adding a structure whose member has an unrecognized custom attribute fails
		/// with a BusinessRuleException. The definition must still be stored with state INVALID. A
		/// passing structure is then added to show that the failed add left nothing half-committed.
		/// </summary>
		[UnitTestMethod]
		public void InvalidCodeBucketStructureTest()
		{
			string TestName = "TmpTest_InvalidBadSimpleData";

			// Removes a definition left from an earlier run of this test so the add below starts
			// from a clean slate.
			SimpleDataStructure badtmp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) as SimpleDataStructure;
			if (badtmp != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);

			// The table name is derived from the type name, so a leftover table for this name is
			// dropped before the structure is created again.
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName));

			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(TestName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}

			// One nullable int member carries a custom attribute named "badattribute" with no
			// arguments; the service is expected to reject it.
			SimpleDataStructure badTestData = new SimpleDataStructure()
			{
				EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
				IsAddMode = true,
				DataTypeName = TestName,
				DataTypeNameSpace = TEST_NAMESPACE,
				Children = new DefinedDataTypeDataMember[]
				{
					new DefinedDataTypeDataMember()
					{
						RelationshipName = "number1",
						AllowNull = true,
						RelatedToDataType = typeof(int).FullName,
						CustomAttributes = new CustomAttributeDefinition[]
						{
							new CustomAttributeDefinition("badattribute", new string[0]),
						}
					},
				}
			};

			try
			{
				try
				{
					DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), badTestData);
					// Reached only if AddDataStructure returned normally, which this test treats
					// as a failure.
					FrameworkUnitTestAssertion.AssertAlways("Should have thrown exception");
				}
				catch (Exception e)
				{
					// The service may wrap the rule violation in a LoggedException. Unwrapping one
					// level lets both the bare and the wrapped form pass. Any other wrapper, or
					// deeper nesting, fails the assertion below.
					if (e is TorveNor.LoggedException && e.InnerException is TorveNor.BusinessRuleException)
					{
						e = e.InnerException;
					}

					FrameworkUnitTestAssertion.Assert(e is TorveNor.BusinessRuleException, "Should have been BusinessRuleException");
				}

				// Even though the add threw, the definition is expected to persist, marked INVALID
				// rather than discarded.
				AbstractDataType DT = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);
				FrameworkUnitTestAssertion.AssertNotNull(DT, "DataType should be stored. But is not");
				FrameworkUnitTestAssertion.Assert(DT.State == AbstractDataType.INVALID, "State should be INVALID. Its stored as {0}", DT.State);


				//just pass a valid simple data structure to verify the commit is removed from above and we don't have a partial commit around
				TestSimpleDataStructurePass();
			}
			finally
			{
				// Cleanup runs whether the assertions passed or not, removing the INVALID
				// definition and any table created for it.
				if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) != null)
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);

				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName)))
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName));

				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}


		}

		/// <summary>
		/// Adds a structure with one nullable list-of-int member. It checks that the stored
		/// definition matches the input and that the generated type exposes a list property whose
		/// element type is int.
		/// </summary>
		[UnitTestMethod]
		public void TestSimpleDataStructureWithNullableListMembers()
		{
			string TestName = "TmpTest_NullableListSimpleData";

			SimpleDataStructure tmp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) as SimpleDataStructure;
			if (tmp != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);

			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName)))
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName));

			string tableName = ORMEntityAttribute.GetTableNameFromTypeName(TestName);
			if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
			{
				DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}


			SimpleDataStructure ListTestData = new SimpleDataStructure()
			{
				EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
				IsAddMode = true,
				DataTypeName = TestName,
				DataTypeNameSpace = TEST_NAMESPACE,
				Children = new DefinedDataTypeDataMember[]
				{
					new DefinedDataTypeDataMember()
					{
						// IsList combined with AllowNull is the case under test; the element type
						// is plain int.
						RelationshipName = "number1",
						AllowNull = true,
						RelatedToDataType = typeof(int).FullName,
						IsList = true,
					},
				}
			};

			try
			{
				DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), ListTestData);


				SimpleDataStructure DS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) as SimpleDataStructure;
				FrameworkUnitTestAssertion.AssertNotNull(DS, "The data structure is not found");
				FrameworkUnitTestAssertion.Assert(DS.DataTypeName == TestName, "The data structure has a wrong name");
				FrameworkUnitTestAssertion.Assert(DS.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
				// Compared against the input's member count, which is 1 here, so no members may be
				// added or dropped on save.
				FrameworkUnitTestAssertion.Assert(DS.Children.Length == ListTestData.Children.Length, "The data structure has a wrong number of properties");

				// Resolves the runtime type generated for the stored definition from its full
				// name.
				Type DTtype = TypeUtilities.FindTypeByFullName(DS.DataTypeFullName, true);
				FrameworkUnitTestAssertion.Assert(DTtype != null, "The data type is not available");
				PropertyInfo DTtypeProperty = DTtype.GetProperty("number1");
				FrameworkUnitTestAssertion.AssertNotNull(DTtypeProperty, "The data type does not have a property 'number1'");
				// The property is a list, so its element type is compared with int rather than
				// PropertyType itself.
				FrameworkUnitTestAssertion.Assert(DTtypeProperty.PropertyType.GetInnerType() == typeof(int), "The property inner type is not Int32");
			}
			finally
			{
				// Cleanup mirrors the pre-clean so a failed assertion does not leave the
				// definition or its table for the next run.
				if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) != null)
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);

				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName)))
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), ORMEntityAttribute.GetTableNameFromTypeName(TestName));

				if (DatabaseDriver.DoesTableExist(Settings.GetSettings().GetDatabaseConnectionString(), tableName))
					DatabaseDriver.DeleteTable(Settings.GetSettings().GetDatabaseConnectionString(), tableName);
			}
		}


		/// <summary>
		/// Copies the stored SimpleDataStructureForDataFlow under a new full name and checks its
		/// name, namespace and two members. It then stores and fetches one instance of the copy's
		/// generated type through DynamicORM, proving the copy is usable as an ORM entity.
		/// </summary>
		[UnitTestMethod]
		public void CopySimpleDataStructure()
		{
			// Uses a freshly logged-in session context instead of UserContextHolder.GetCurrent.
			SessionUserContext sessionUserContext = Helpers.LoginAndGetSessionUserContext();
			DefinedDataStructure copiedDataStructure = null;

			string copiedDataStructureName = "CopyDataStructure";
			string copiedDataStructureNameSpace = "UnitTests.UserDefinedTypesTesting";
			try
			{
				//get SimpleDataStructure
				SimpleDataStructure simpleDataStructure = DataStructureService.Instance.GetDataStructureByName(sessionUserContext, "UnitTests.UserDefinedTypesTesting.SimpleDataStructureForDataFlow") as SimpleDataStructure;
				//copy data structure
				copiedDataStructure = simpleDataStructure.CreateCopy("UnitTests.UserDefinedTypesTesting.CopyDataStructure", null, null, null);
				//assert for copied data structure
				FrameworkUnitTestAssertion.AssertNotNull((object)copiedDataStructure, "Simple data strucuture does not get copied");
				// The full name given to CreateCopy,
				// "UnitTests.UserDefinedTypesTesting.CopyDataStructure", is expected to split at
				// its last dot. That gives "CopyDataStructure" as name and
				// "UnitTests.UserDefinedTypesTesting" as namespace.
				FrameworkUnitTestAssertion.Assert(copiedDataStructure.DataTypeName == copiedDataStructureName, "The data structure has a wrong name");
				FrameworkUnitTestAssertion.Assert(copiedDataStructure.DataTypeNameSpace == copiedDataStructureNameSpace, "The data structure has a wrong namespace");
				// Exactly 2 members are expected on the copy, the member count of the source
				// structure.
				FrameworkUnitTestAssertion.Assert(copiedDataStructure.Children.Count() == 2, $"Data member count does not matched after coping simple data structure. Expected: 2 but getting: {copiedDataStructure.Children.Count()}");
				//save the new copied data struct in DB
				Type type = TypeUtilities.FindTypeByFullName(copiedDataStructure.DataTypeFullName, true);
				FrameworkUnitTestAssertion.AssertNotNull(type, "The type with name '" + copiedDataStructure.DataTypeFullName + "' is not available");
				// Activator.CreateInstance needs a public parameterless constructor on the
				// generated type.
				object datastuctValue = Activator.CreateInstance(type);

				// A new GUID per run keeps this row distinct from earlier runs and is reused as
				// the key for the fetch below.
				string exceptedId = System.Guid.NewGuid().ToString();

				// Values are set by property name, so ID, Name and Address must all exist on the
				// copied type or setting them fails.
				DataUtilities.SetValue(datastuctValue, "ID", exceptedId);
				String exceptedName = "John";
				DataUtilities.SetValue(datastuctValue, "Name", exceptedName);
				String exceptedAddress = "Mumbai";
				DataUtilities.SetValue(datastuctValue, "Address", exceptedAddress);

				DynamicORM orm = new DynamicORM();
				// The instance is passed to Store through an as-cast; the generated type must
				// implement IORMEntity for a non-null entity to reach Store.
				orm.Store(datastuctValue as IORMEntity);
				//fetch DataStruct for store DB
				object datastuct = orm.Fetch(type, exceptedId, false, false);
				// The fetched object is read back by property name and compared with the values
				// stored above.
				string currName = (string)DataUtilities.GetValue(datastuct, "Name", false, true);
				FrameworkUnitTestAssertion.Assert(currName == exceptedName, "The fetched Name value does not match, Expected: " + exceptedName + " and getting " + currName);
				string currAddress = (string)DataUtilities.GetValue(datastuct, "Address", false, true);
				FrameworkUnitTestAssertion.Assert(currAddress == exceptedAddress, "The fetched Address value does not match, Expected: " + exceptedAddress + " and getting " + currAddress);

			}
			finally
			{
				// Deletes the copied definition record so the name CopyDataStructure is free for
				// the next run.
				ORM<SimpleDataStructure> orm = new ORM<SimpleDataStructure>();
				orm.Delete(copiedDataStructure);
			}
		}

		/// <summary>
		/// Reads an already stored structure with a single string property "Apiplatform" and checks
		/// its definition and generated type. It then starts a flow by a fixed ID with an input
		/// keyed "api-platform" and expects the value to come back as the first result.
		/// </summary>
		[UnitTestMethod]
		public void TestSimpleDataStructureWithInvalidPropertyName()
		{
			string testName = "SimpleDataStructureWithInvalidPropertyName";
			// Maps each expected property name to its exact type; the loop below checks every
			// entry against the generated type.
			Dictionary<string, Type> expectedProperties = new Dictionary<string, Type>();
			expectedProperties.Add("Apiplatform", typeof(String));

			SimpleDataStructure simDS = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, testName) as SimpleDataStructure;
			FrameworkUnitTestAssertion.AssertNotNull(simDS, "The data structure with the name " + testName + " is not found");
			FrameworkUnitTestAssertion.Assert(simDS.DataTypeName == testName, "The data structure has a wrong name, expected: " + testName + " and getting: " + simDS.DataTypeName);
			FrameworkUnitTestAssertion.Assert(simDS.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace, expected: " + TEST_NAMESPACE + " and getting: " + simDS.DataTypeNameSpace);
			// Exactly one member is expected, matching the single entry in expectedProperties.
			FrameworkUnitTestAssertion.Assert(simDS.Children.Length == 1, string.Format("The data structure has a wrong number of properties, expected: 1 and getting: {0}", simDS.Children.Length));

			Type DTtype = TypeUtilities.FindTypeByFullName(simDS.DataTypeFullName, true);
			FrameworkUnitTestAssertion.Assert(DTtype != null, "The data type is not available");
			PropertyInfo[] DTtypeProperties = DTtype.GetProperties();
			foreach (KeyValuePair<string, Type> expProp in expectedProperties)
			{
				// Looks the property up by exact, case-sensitive name among all public properties
				// of the generated type.
				PropertyInfo p = DTtypeProperties.FirstOrDefault(p => p.Name == expProp.Key);
				FrameworkUnitTestAssertion.AssertNotNull(p, "The data type does not have an expected property '{0}'", expProp.Key);
				// Exact type equality, so a derived or wrapped type would fail the check.
				FrameworkUnitTestAssertion.Assert(p.PropertyType == expProp.Value, "The data type has a property '{0}' with a wrong type", expProp.Key);
			}

			// The input key is hyphenated, unlike the property name "Apiplatform". The test only
			// checks that the value reaches the flow's output.
			DataPair[] dataPairs = { new DataPair("api-platform", "testing") };
			FlowCompletedInstruction flow = FlowEngine.StartSyncFlow("27429978-a0e5-11eb-aa9c-408d5c973c5c", dataPairs);
			// Only the first result's OutputValue is compared, against the value passed in as
			// input.
			FrameworkUnitTestAssertion.AssertEqual(flow.ResultData[0].OutputValue, "testing");

		}

		/// <summary>
		/// Adds a SimpleFlowStructure with a string member and an int member, reads it back, checks
		/// its name, namespace and member count, and removes it again.
		/// </summary>
		[UnitTestMethod]
		public void TestSimpleFlowStructurePass()
		{
			string TestName = "TmpTest_SimpleFlowData";

			// Removes a definition with the same name left by an earlier run before adding it
			// again.
			SimpleFlowStructure tmp = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) as SimpleFlowStructure;
			if (tmp != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);

			SimpleFlowStructure test = new SimpleFlowStructure()
			{
				EntityFolderID = UNITTESTS_DATASTRUCTURES_FOLDER_ID,
				IsAddMode = true,
				DataTypeName = TestName,
				DataTypeNameSpace = TEST_NAMESPACE,
				Children = new DefinedDataTypeDataMember[]
				{
					new DefinedDataTypeDataMember()
					{
						// Neither member sets AllowNull, unlike the simple data structures above.
						RelationshipName = "text1",
						RelatedToDataType = typeof(string).FullName,
					},
					new DefinedDataTypeDataMember()
					{
						RelationshipName = "number1",
						RelatedToDataType = typeof(int).FullName,
					},
				}
			};


			DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), test);



			SimpleFlowStructure ds = DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) as SimpleFlowStructure;
			FrameworkUnitTestAssertion.AssertNotNull(ds, "The data structure is not found");
			FrameworkUnitTestAssertion.Assert(ds.DataTypeName == TestName, "The data structure has a wrong name");
			FrameworkUnitTestAssertion.Assert(ds.DataTypeNameSpace == TEST_NAMESPACE, "The data structure has a wrong namespace");
			// Two members are expected, the text and the number member defined above.
			FrameworkUnitTestAssertion.Assert(ds.Children.Length == 2, "The data structure has a wrong number of properties");

			// Removal is not in a finally block. If an assertion above fails, the definition stays
			// stored until the pre-clean at the start of the next run.
			if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName) != null)
				DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), TEST_NAMESPACE, TestName);
		}
	}
}
