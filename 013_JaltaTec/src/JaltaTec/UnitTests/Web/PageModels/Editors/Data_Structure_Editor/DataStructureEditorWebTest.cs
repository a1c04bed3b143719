/*
 * Runs browser tests against the data-structure editor through page-model objects, with each test
 * receiving a Selenium driver from WebTestRunner. Most tests follow the same path: open the
 * editor, or reach it through a portal action, then add or change members and check the
 * validations and warnings shown. They then save, reopen the structure by name to confirm what was
 * stored, and remove what they created in a finally block. The two action-bar visibility tests
 * build their structures through DataStructureService instead of the editor. They then use the
 * private helpers at the end to change the structure's visibility setting and to create folders or
 * cases through its add action. Those helpers return a fresh HomePage after navigation, and
 * callers must keep using the returned object instead of the one they passed in.
 */
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web.PageModels.Editors.Data_Structure_Editor
{
	/// <summary>
	/// FrameworkUnitTestCategory files the fixture under the framework's grouping, and TestFixture
	/// lets NUnit find the [Test] methods below.
	/// </summary>
	[FrameworkUnitTestCategory("Data Types And Integration")]
	[TestFixture]
	class DataStructureEditorWebTest : BaseUnitTest
	{
		/// <summary>
		/// The query string is passed as the second argument of every LoginUserAndRunTest call in
		/// this fixture. The same folder id is given directly to HomePage with the "List" page in
		/// RecursiveDataTypeTest, which uses RunTest instead.
		/// </summary>
		private const string SUB_URL = "?FolderId=e60f1728-2b52-11e8-9c23-902b34cd2d01&pageName=Tiles";

		/// <summary>
		/// Walks one structure through its basic lifecycle: the missing-name validation, adding and
		/// deleting members, a save and reopen round trip, a type change on a saved member with its
		/// warning, a rename, and a second round trip.
		/// </summary>
		[Test]
		public void BasicTest()
		{
			// The lambda holds the whole test; it gets the driver after login and is run with
			// SUB_URL as the extra argument.
			WebTestRunner.LoginUserAndRunTest(driver =>
						{
							// Built before the try so the finally block can always reach it to
							// delete the structure.
							DataStructure dataStructure = new DataStructure(driver);
							try
							{
								// The dialog opens with no type name, so the name validation is
								// expected at once, before anything is typed.
								dataStructure.OpenDataStructureDialog();
								FrameworkUnitTestAssertion.Assert(dataStructure.HasValidationWithMessageOnDataStructure("Type name must be specified"),
									$"Fail : The default validation for data structure name does not appear. Expected: 'Type name must be specified' validation.");
								// With the name still missing, the save is expected to be refused
								// and the validation dialog shown; it is closed before the name is
								// filled in.
								dataStructure.SaveDataStructure(false);
								dataStructure.IsValidationDialogDisplayed();
								dataStructure.CloseValidationDialog();
								// The generated name is kept because EditDataStructure needs it
								// later to reopen the same structure.
								string dataStructureName = CommonDataStructure.GetNewDataStructureName();
								dataStructure.DataStructureName = dataStructureName;
								dataStructure.HasValidationGone("Type name must be specified", "The validation 'Type name must be specified' is present on data structure even if the type name has been specified.");
								// member1 and member3 get no type and take whatever default the
								// editor gives; only member2 is set to Boolean, which later shows
								// as "Boolean [Logical]".
								List<DataMemberInfo> dataMembers = new List<DataMemberInfo>();
								dataMembers.Add(new DataMemberInfo() { DataMemberName = "member1" });
								dataMembers.Add(new DataMemberInfo() { DataMemberName = "member2", DataMemberType = "Boolean" });
								dataMembers.Add(new DataMemberInfo() { DataMemberName = "member3" });
								dataStructure.AddNewDataMembers(dataMembers.ToArray());
								// Checks that a data member's property grid offers these two
								// categories.
								dataStructure.AssertCategoriesOfDataMembers(new string[] { "Data Member Information", "Advanced" });
								// Waits for outstanding global issues to clear before deleting and
								// saving, so the save is not made against a half-validated editor
								// state.
								dataStructure.WaitUntilAllGlobalIssuesIsGone();
								dataStructure.DeleteDataMembers(new string[] { "member3" });
								// Save followed by EditDataStructure is the round trip: the
								// assertions after it read what was stored, not what was typed.
								dataStructure.SaveDataStructure(true);
								dataStructure.EditDataStructure(dataStructureName);
								FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithName("member1"), "Fail : Data structure does not have any member with name: 'member1'.");
								FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member2", "Boolean [Logical]"),
									"Fail : Data structure does not have any member with name: 'member2' and type 'Boolean [Logical]'.");
								FrameworkUnitTestAssertion.Assert(!dataStructure.HasDataMemberWithName("member3"), "Fail : Unable to delete data member using cross icon.");

								// member1 now exists in a saved structure, so changing its type to
								// Int32 is expected to raise the type-change warning checked just
								// after.
								dataStructure.ChangeTypeForDataMember("member1", "Int32", true, true);
								// Only a fragment of the warning text is matched, so the field
								// name at the start of the full message does not need to be built.
								string warningForTypeChange = "changed this may potentially cause problems";
								FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithWarning("member1", warningForTypeChange),
									"Fail :'Datatype of Field 'member1' has been changed this may potentially cause problems' warning must be appear if the type of an existing member has been changed.");

								// After this rename, the second round trip looks the member up as
								// "updatedMember2", so the old name no longer finds it.
								dataStructure.UpdateRelationshipNameForMember("member2", "updatedMember2");
								dataStructure.SaveDataStructure(true); //still not converting the unsaved member1 to 'Int32' hence passing force parameter
								dataStructure.EditDataStructure(dataStructureName);
								FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member1", "Int32 [Number]"),
									"Fail : Unable to change the type of data member while editing data structure." +
									"Data structure does not have any member with name: 'member1' and type 'Int32 [Number]'.");
								FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("updatedMember2", "Boolean [Logical]"),
									"Fail : Unable to change the relationship name of data member while editing data structure." +
									"Data structure does not have any member with name: 'updatedMember2' and type 'Boolean [Logical]'.");
							}
							finally
							{
								// Runs whether or not an assertion failed, so the structure
								// created by this test is removed in both cases.
								dataStructure.DeleteDataStructure();
							}
						}, SUB_URL);
		}

		/// <summary>
		/// Raises each validation and warning the editor knows in turn, clears each one again, then
		/// saves and checks the cleaned-up members survive a reopen.
		/// </summary>
		[Test]
		public void ValidationsTest()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
					{
						DataStructure dataStructure = new DataStructure(driver);
						ValueListDataStructure valueList = null;
						try
						{
							dataStructure.OpenDataStructureDialog();
							// Right after the dialog opens, the only global issue expected is the
							// missing type name.
							FrameworkUnitTestAssertion.Assert(dataStructure.GlobalValidationCount.Equals(1),
								$"Fail : Global validation count does not matched Expected: '1' and getting: {dataStructure.GlobalValidationCount}");
							string dataStructureName = "Data" + CommonDataStructure.GetNewDataStructureName();
							dataStructure.DataStructureName = dataStructureName;
							dataStructure.HasValidationGone("Type name must be specified", "The validation 'Type name must be specified' is present on data structure even if the type name has been specified.");
							// A typed member with no name; it is found afterwards by the empty
							// string as its name.
							dataStructure.AddNewDataMembers(new DataMemberInfo() { DataMemberType = "Boolean" });
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation(string.Empty, "Field name cannot be null nor empty"),
								"Fail :'Field name cannot be null nor empty' validation must be appear if the member has been created without relationship name.");
							// The member is located by its current empty name and given "member1",
							// which should clear the empty-name validation.
							dataStructure.UpdateRelationshipNameForMember(string.Empty, "member1");
							dataStructure.HasValidationGoneFromDataMember("Field name cannot be null nor empty", "member1", "'Field name cannot be null nor empty' must have gone from data member after providing the relationship name");
							// A second "member1" makes two members share the name, which should
							// raise the duplicate-name validation.
							dataStructure.AddNewDataMembers(new DataMemberInfo() { DataMemberName = "member1" });
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDuplicateMemberValidation("member1", "duplicated field name"),
								$"Fail :'duplicated field name 'member1'' validation must be appear if multiple members with name 'member1' has been added.");
							// Renaming one of the two "member1" entries to "member2" leaves one of
							// each, so the duplicate validation should go from member1.
							dataStructure.UpdateRelationshipNameForMember("member1", "member2");
							dataStructure.HasValidationGoneFromDataMember("duplicated field name", "member1", "'duplicated field name 'member1'' must have gone from data member after changing the name of other data members");
							// A member named the same as the structure itself triggers the "cannot
							// be used in both field and entity" validation.
							dataStructure.AddNewDataMembers(new DataMemberInfo() { DataMemberName = dataStructureName });
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation(dataStructureName, $"{dataStructureName} cannot be used in both field and entity"),
								$"Fail :''{dataStructureName}' cannot be used in both field and entity' validation must be appear if multiple members name is same as data structure name.");
							// Renaming clears the conflict; from here on the members are member1,
							// member2 and member3.
							dataStructure.UpdateRelationshipNameForMember(dataStructureName, "member3");
							dataStructure.HasValidationGoneFromDataMember($"{dataStructureName} cannot be used in both field and entity", "member3", $"''{dataStructureName}' cannot be used in both field and entity' must have gone from data member after changing the name of data members");
							dataStructure.ChangeTypeForDataMember("member3", string.Empty, true, true);
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation("member3", "Member Type is required"),
								$"Fail :'Member Type is required' validation must be appear if the type is empty for member.");
							dataStructure.ChangeTypeForDataMember("member3", "Boolean", true, true);
							dataStructure.HasValidationGoneFromDataMember("Member Type is required", "member3", "'Member Type is required' must have gone from data member after type has been specified");
							// Free text that is not a known type is entered with both flags false,
							// and the validation message echoes the text back, as in "Type is not
							// valid: abc".
							dataStructure.ChangeTypeForDataMember("member3", "abc", false, false);
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation("member3", "Type is not valid: abc"),
								$"Fail :'Type is not valid: abc' validation must be appear if the string 'abc' is provided as type.");
							dataStructure.ChangeTypeForDataMember("member3", "Boolean", true, true);
							dataStructure.HasValidationGoneFromDataMember("Type is not valid: abc", "member3", "'Type is not valid: abc' must have gone from data member after type has been specified correctly.");
							dataStructure.ChangeTypeForDataMember("member3", "xyz", false, false);
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation("member3", "Type is not valid: xyz"),
								$"Fail :'Type is not valid: xyz' validation must be appear if the string 'xyz' is provided as type.");
							dataStructure.SaveDataStructure(false);
							dataStructure.IsValidationDialogDisplayed();
							dataStructure.CloseValidationDialog();
							// Only after the refused save is the type corrected, which clears the
							// last member-level validation before the value-list checks.
							dataStructure.ChangeTypeForDataMember("member3", "Boolean", true, true);
							dataStructure.HasValidationGoneFromDataMember("Type is not valid: xyz", "member3", "'Type is not valid: xyz' must have gone from data member after type has been specified correctly.");
							// The "Enum" prefix plus a fresh name gives the value list its own
							// name, and FullName then places it in the test namespace.
							string valueListName = "Enum" + CommonDataStructure.GetNewDataStructureName();
							valueList = dataStructure.AddValueListForDataMember(valueListName);
							valueList.FullName = $"UnitTests.UITesting.DataStructure.{valueListName}";
							valueList.HasValidationForListValue("");
							// An empty string as the text means the check looks for the "Must have
							// at least one list value" validation, which a new, empty list should
							// show.
							FrameworkUnitTestAssertion.Assert(valueList.HasValidationForListValue(""),
								$"Fail :'Must have at least one list value' validation must be appear if value list is empty.");
							// The values are cycled so each list rule is seen both raised and
							// cleared: two values clear the empty-list rule, a single empty value
							// raises it again, one real value clears it, and a repeated value
							// raises the duplicates rule.
							valueList.Values = new string[] { "Male", "Female" };
							valueList.HasValidationGoneFromListValue("Fail: 'Must have at least one list value' validation must be gone if value list has value in it.", "");
							valueList.Values = new string[] { "" };
							FrameworkUnitTestAssertion.Assert(valueList.HasValidationForListValue(""),
								$"Fail :'Must have at least one list value' validation must be appear if value list is empty.");
							valueList.Values = new string[] { "Male" };
							valueList.HasValidationGoneFromListValue("Fail: 'Must have at least one list value' validation must be gone if value list has value in it.", "");
							valueList.Values = new string[] { "Male", "Male" };
							// The duplicates rule is looked up by this message, while the
							// empty-list rule uses the empty string.
							string warningDisplayText = "Value List can not have duplicates";
							FrameworkUnitTestAssertion.Assert(valueList.HasValidationForListValue(warningDisplayText),
								$"Fail :'{warningDisplayText}' validation must be appear if value list has duplicate members in it.");
							// Distinct values again, so the duplicates validation should go away.
							valueList.Values = new string[] { "Male", "Female" };
							valueList.HasValidationGoneFromListValue($"Fail: '{warningDisplayText}' validation must be gone if value list does not have duplicate members in it.", warningDisplayText);
							// member2 has the simple Boolean type, so marking it as a list should
							// warn that it will be binary serialized instead of mapped.
							dataStructure.MarkDataMemberAsList("member2");
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithWarning("member2", "Incompatible with ORM and will be Binary Serialized"),
								$"Fail :'Incompatible with ORM and will be Binary Serialized' warning must be appear if simple type is marked as list.");
							dataStructure.RemoveIsListFromDataMember("member2");
							dataStructure.HasValidationGoneFromDataMember("Incompatible with ORM and will be Binary Serialized", "member2", "'Incompatible with ORM and will be Binary Serialized' must have gone from data member with simple type after isList has been removed.");
							// "Name" clashes with a property the entity base already has, so a
							// warning is expected; renaming back to member2 clears it.
							dataStructure.UpdateRelationshipNameForMember("member2", "Name");
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithWarning("Name", "Name is conflicting with property in AbstractEntity"),
								$"Fail :'Name is conflicting with property in AbstractEntity' warning must be appear if member name is 'Name'.");
							dataStructure.UpdateRelationshipNameForMember("Name", "member2");
							dataStructure.HasValidationGoneFromDataMember("Name is conflicting with property in AbstractEntity", "member2", "'Name is conflicting with property in AbstractEntity' must have gone from data member if relationship name is changed from 'Name'->'member2'.");
							// A name starting with a digit, such as "007", is rejected with a
							// validation rather than a warning; only the tail of the message is
							// matched.
							dataStructure.UpdateRelationshipNameForMember("member2", "007");
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithValidation("007", "cannot start with a digit."),
								$"Fail :'[007]  Name '007' cannot start with a digit.' warning must be appear if member name is '007'.");
							dataStructure.UpdateRelationshipNameForMember("007", "member2");
							dataStructure.HasValidationGoneFromDataMember("cannot start with a digit.", "member2", "'[007]  Name '007' cannot start with a digit.' must have gone from data member if relationship name is changed from '007'->'member2'.");
							// Every validation has been cleared at this point, so this save and
							// reopen checks the final names and types that are stored.
							dataStructure.SaveDataStructure(true);
							dataStructure.EditDataStructure(dataStructureName);
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithName("member1"), "Fail : Data structure does not have any member with name: 'member1'.");
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member2", "Boolean [Logical]"),
								"Fail : Data structure does not have any member with name: 'member2' and type 'Boolean [Logical]'.");
							// member3 went through empty, invalid and Boolean types; only the
							// last, Boolean, should have been stored.
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member3", "Boolean [Logical]"),
								"Fail : Data structure does not have any member with name: 'member3' and type 'Boolean [Logical]'.");
							// "Date Time" is the spaced display form of the type. A type change on
							// a saved member again brings the "may potentially cause problems"
							// warning.
							dataStructure.ChangeTypeForDataMember("member2", "Date Time", true, true);
							string warningForTypeChange = "changed this may potentially cause problems";
							FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithWarning("member2", warningForTypeChange),
								"Fail :'Datatype of Field 'member2' has been changed this may potentially cause problems' warning must be appear if the type of an existing member has been changed.");
						}
						finally
						{

						}
					}, SUB_URL);
		}

		/// <summary>
		/// Uses the Quick Add action on a main structure, a child structure, a grandchild value
		/// list and a child value list, saves them, then reopens each one to check its members or
		/// values.
		/// </summary>
		[Test]
		public void QuickAddTest()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
					{
						DataStructure dataStructure = new DataStructure(driver);
						DataStructure childDataStructure = null;
						dataStructure.OpenDataStructureDialog();
						string mainDataStructureName = CommonDataStructure.GetNewDataStructureName();
						string childEntitySuffix = "_Data";
						dataStructure.DataStructureName = mainDataStructureName;
						// Quick Add with an empty name list is expected to close without an error
						// dialog.
						dataStructure.QuickAdd(new string[] { }, "String");
						// The error text is only read when a dialog is present, so the assertion
						// message carries it only on failure.
						bool isErrorDialogAppear = dataStructure.GetErrorDialog() != null;
						string errorMessage = string.Empty;
						if (isErrorDialogAppear)
							errorMessage = dataStructure.GetErrorMessage();
						FrameworkUnitTestAssertion.Assert(!isErrorDialogAppear, $"Fail :'${errorMessage}' Error appear while try to close the empty Quick Add dialog.");
						// member2 is added before member1; the later checks go by name, so the
						// order does not matter to them.
						dataStructure.QuickAdd(new string[] { "member2" }, "Decimal");
						dataStructure.QuickAdd(new string[] { "member1" }, "String");
						string childDataStructureName = CommonDataStructure.GetNewDataStructureName();
						// Returns a page model for the nested editor; members quick-added through
						// it belong to the child structure, not the main one.
						childDataStructure = dataStructure.AddChildDataStructureForDataMember(childDataStructureName);
						childDataStructure.QuickAdd(new string[] { "childmember1" }, "DateTime");
						childDataStructure.QuickAdd(new string[] { "childmember2" }, "Boolean");
						string grandChildDataStructureName = CommonDataStructure.GetNewDataStructureName();
						// The grandchild value list hangs off the child structure, one level below
						// the main structure.
						ValueListDataStructure grandChildValueListDataStructure = childDataStructure.AddValueListForDataMember(grandChildDataStructureName);
						grandChildValueListDataStructure.QuickAdd(new string[] { "grandChildValue1", "grandChildValue2" });
						// Global issues on the grandchild list must clear before the test returns
						// to the main editor.
						grandChildValueListDataStructure.WaitUntilAllGlobalIssuesIsGone();
						string childValueListName = CommonDataStructure.GetNewDataStructureName();
						// A second value list, attached directly to the main structure.
						ValueListDataStructure childValueListDataStructure = dataStructure.AddValueListForDataMember(childValueListName);
						childValueListDataStructure.QuickAdd(new string[] { "childvalue1", "childvalue2" });
						// The portal spinner is waited for before the issues check, so the issues
						// are read after the value list has finished updating.
						dataStructure.WaitForPortalSpinner();
						childValueListDataStructure.WaitUntilAllGlobalIssuesIsGone();
						dataStructure.SaveDataStructure(true);
						// A save shows a notification that is closed before the next action; the
						// same close follows every save and edit below.
						NotificationBox notification = new NotificationBox(dataStructure);
						notification.CheckAndCloseNotification();
						dataStructure.EditDataStructure(mainDataStructureName);
						FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member1", "String [Text]"),
							"Fail :Unable to add members using 'Quick Add' action on Data Structure. Data structure does not have any member with name: 'member1' and type 'String [Text]'.");
						FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("member2", "Decimal [Number]"),
							"Fail :Unable to add members using 'Quick Add' action on Data Structure. Data structure does not have any member with name: 'member2' and type 'Decimal [Number]'.");
						// A child member's type is shown as the child name plus "_Data", then " /
						// " and the namespace; for a child named X the expected type is "X_Data /
						// " followed by dataStructureNamespace.
						FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType($"{childDataStructureName}", $"{childDataStructureName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}"),
							$"Fail :Unable to add members using 'Quick Add' action on Data Structure. Data structure does not have any member with name: '{childDataStructureName}' and type '{childDataStructureName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}'.");
						FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType($"{childValueListName}", $"{childValueListName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}"),
							$"Fail :Unable to add members using 'Quick Add' action on Data Structure. Data structure does not have any member with name: '{childValueListName}' and type '{childValueListName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}'.");
						dataStructure.QuickAdd(new string[] { "lastMember" }, "Decimal");
						dataStructure.SaveDataStructure(true);
						notification = new NotificationBox(dataStructure);
						notification.CheckAndCloseNotification();
						// The child is reopened under its stored name, which is the name given
						// plus the "_Data" suffix.
						childDataStructure.EditDataStructure(childDataStructureName + childEntitySuffix);
						FrameworkUnitTestAssertion.Assert(childDataStructure.HasDataMemberWithNameAndType("childmember1", "Date Time"),
							"Fail :Unable to add members using 'Quick Add' action on child Data Structure. Data structure does not have any member with name: 'childmember1' and type 'Date Time'.");
						FrameworkUnitTestAssertion.Assert(childDataStructure.HasDataMemberWithNameAndType("childmember2", "Boolean [Logical]"),
							"Fail :Unable to add members using 'Quick Add' action on child Data Structure. Data structure does not have any member with name: 'childmember2' and type 'Boolean [Logical]'.");
						FrameworkUnitTestAssertion.Assert(childDataStructure.HasDataMemberWithNameAndType($"{grandChildDataStructureName}", $"{grandChildDataStructureName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}"),
							$"Fail :Unable to add members using 'Quick Add' action on child Data Structure. Data structure does not have any member with name: '{grandChildDataStructureName}' and type '{grandChildDataStructureName}{childEntitySuffix} / {dataStructure.dataStructureNamespace}'.");
						childDataStructure.SaveDataStructure(true);
						notification = new NotificationBox(dataStructure);
						notification.CheckAndCloseNotification();
						// Value lists are reopened by their suffixed names too, and then their
						// quick-added values are checked.
						childValueListDataStructure.EditValueListByName(childValueListName + childEntitySuffix);
						childValueListDataStructure.AssertValues(new string[] { "childvalue1", "childvalue2" });
						childValueListDataStructure.Save();
						notification = new NotificationBox(dataStructure);
						notification.CheckAndCloseNotification();
						grandChildValueListDataStructure.EditValueListByName(grandChildDataStructureName + childEntitySuffix);
						// HasValues returns a flag instead of asserting, so the failure message is
						// supplied here.
						bool hasAllValues = grandChildValueListDataStructure.HasValues(new string[] { "grandChildValue1", "grandChildValue2" });
						FrameworkUnitTestAssertion.Assert(hasAllValues, "Fail :Unable to add values using 'Quick Add' action for grand child Value List. Value List does not have any member with names: 'grandChildValue1, grandChildValue2'.");
						grandChildValueListDataStructure.Save();
						notification = new NotificationBox(dataStructure);
						notification.CheckAndCloseNotification();
						// A final reopen of the main structure, to see the member added during
						// editing.
						dataStructure.EditDataStructure(mainDataStructureName);
						FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithNameAndType("lastMember", "Decimal [Number]"),
							"Fail :Unable to add members using 'Quick Add' action on Data Structure while editing it. Data structure does not have any member with name: 'lastMember' and type 'String [Text]'.");
					}, SUB_URL);
		}

		/// <summary>
		/// Checks that members appear in the order they were added, and that the Sort Properties
		/// action reorders them alphabetically, on both a main and a child structure.
		/// </summary>
		[Test]
		public void PropertiesSortingTest()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
					{
						DataStructure dataStructure = new DataStructure(driver);
						DataStructure childDataStructure = null;
						try
						{
							dataStructure.OpenDataStructureDialog();
							string dataStructureName = CommonDataStructure.GetNewDataStructureName();
							dataStructure.DataStructureName = dataStructureName;
							// Insertion order is d and c from AddNewDataMembers, then b and a from
							// QuickAdd, giving d,c,b,a; sorting should give the reverse, a,b,c,d.
							string[] expectedSortedMemberNames = new string[] { "d", "c", "b", "a" };
							// The same two members are later added to the child as well, so both
							// structures start from the same d,c,b,a sequence.
							List<DataMemberInfo> dataMembers = new List<DataMemberInfo>() { new DataMemberInfo() { DataMemberName = "d" }, new DataMemberInfo() { DataMemberName = "c" } };
							dataStructure.AddNewDataMembers(dataMembers.ToArray());
							dataStructure.QuickAdd(new string[] { "b", "a" }, "String");
							// The child is created before either list is read, so both structures
							// hold four members when the orders are compared.
							childDataStructure = dataStructure.AddChildDataStructureForDataMember("c");
							childDataStructure.AddNewDataMembers(dataMembers.ToArray());
							childDataStructure.QuickAdd(new string[] { "b", "a" }, "String");
							string[] mainDataStructureMemberNames = dataStructure.GetAllDataMembersName();
							FrameworkUnitTestAssertion.Assert(mainDataStructureMemberNames.SequenceEqual(expectedSortedMemberNames),
								$"Fail : Data members does not get added in correct order.Expected: 'd,c,b,a' getting:'{string.Join(",", mainDataStructureMemberNames)}'");
							dataStructure.SortProperties();
							string[] mainDataStructureSortedMemberNames = dataStructure.GetAllDataMembersName();
							FrameworkUnitTestAssertion.Assert(mainDataStructureSortedMemberNames.SequenceEqual(expectedSortedMemberNames.Reverse()),
								$"Fail : 'Sort Properties' action is not working on Data Structure.Expected: 'a,b,c,d' getting:'{string.Join(",", mainDataStructureSortedMemberNames)}'");
							// The child is read after the main structure was sorted; it must still
							// be in insertion order, so sorting one structure does not reorder the
							// other.
							string[] childMemberNames = childDataStructure.GetAllDataMembersName();
							FrameworkUnitTestAssertion.Assert(childMemberNames.SequenceEqual(expectedSortedMemberNames),
								$"Fail :  Data members does not get added in correct order for child Data Structure.Expected: 'd,c,b,a' getting:'{string.Join(",", childMemberNames)}'");
							childDataStructure.SortProperties();
							string[] childMemberSortedNames = childDataStructure.GetAllDataMembersName();
							FrameworkUnitTestAssertion.Assert(childMemberSortedNames.SequenceEqual(expectedSortedMemberNames.Reverse()),
								$"Fail : ''Sort Properties' action is not working on child Data Structure.Expected: 'a,b,c,d' getting:'{string.Join(",", childMemberSortedNames)}'");
						}
						finally
						{
							dataStructure.DeleteDataStructure();
							//since the  child data structure created but never saved hence deleting it's just on case if something fail in between the test execution
							childDataStructure?.DeleteDataStructure();
						}
					}, SUB_URL);
		}

		/// <summary>
		/// Gives a member a list of valid values and assigns categories, then checks on the "Add
		/// Default Entity" dialog that the member becomes a combo box with those items and that
		/// categories follow the set order. It then reopens the editor, checks the values stored,
		/// and adds an entity choosing one of them.
		/// </summary>
		[Test]
		public void ValidValuesTest()
		{
			WebTestRunner.LoginUserAndRunTest(driver =>
					{
						DataStructure dataStructure = new DataStructure(driver);
						// Declared outside the try so the finally block can look up and remove the
						// structure by this name.
						string dataStructureName = null;
						try
						{
							dataStructure.OpenDataStructureDialog();
							dataStructureName = CommonDataStructure.GetNewDataStructureName();
							dataStructure.DataStructureName = dataStructureName;
							dataStructure.HasValidationGone("Type name must be specified", "The validation 'Type name must be specified' is present on data structure even if the type name has been specified.");
							// Categories are ordered Second before First; the dialog later lists
							// them after "Data" as "Data", "Second", "First".
							dataStructure.CategoryOrder = new string[] { "Second", "First" };
							List<DataMemberInfo> dataMembers = new List<DataMemberInfo>();
							// member1 carries two valid values and the First category; member2 is
							// Boolean in the Second category.
							dataMembers.Add(new DataMemberInfo() { DataMemberName = "member1", Advanced = new DataMemberAdvanced() { ValidValues = new string[] { "item 1", "item 2" }, Categories = new string[] { "First" } } });
							dataMembers.Add(new DataMemberInfo() { DataMemberName = "member2", DataMemberType = "Boolean", Advanced = new DataMemberAdvanced() { Categories = new string[] { "Second" } } });
							dataStructure.AddNewDataMembers(dataMembers.ToArray());
							dataStructure.WaitUntilAllGlobalIssuesIsGone();
							dataStructure.SaveDataStructure(true);
							HomePage homePage = new HomePage(driver);
							homePage.TopBar.NavigationBar.ClickOnPage("List");
							homePage.WaitUntilSpinnerGone();
							// The report viewer is found by its component id and switched to Grid
							// mode, because the context click below works on grid rows.
							var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
							reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
							//Added because the popup comes after reentracnet lock gets release events from Saving happen multiple times.
							new NotificationBox(homePage).CheckAndCloseNotification(secondsToWait: 5);
							reportViewer.WaitUntilSpinnerGone();
							// The entity row is named after the structure with " Configuration"
							// appended.
							reportViewer.ReportViewer.GridView.ContextClickOnEntity(dataStructureName + " Configuration");
							ContextMenu contextMenu = new ContextMenu(driver);
							// If the action is not found on the first context click, the click is
							// repeated once with a new menu object before the action is used.
							if (!contextMenu.HasActionPresent("Add Default Entity", 5))
							{
								reportViewer.ReportViewer.GridView.ContextClickOnEntity(dataStructureName + " Configuration");
								contextMenu = new ContextMenu(driver);
							}
							contextMenu.ClickOnAction("Add Default Entity");
							homePage.WaitUntilSpinnerGone();
							PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity", true);
							// member1 has valid values, so its editor is fetched as a ComboEditor,
							// and its drop-down should list exactly the two values.
							var member1ComboBox = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("member1");
							propertyGridDialog.PropertyGrid.AssertCategoriesWithOrder(new string[] { "Data", "Second", "First" });
							member1ComboBox.ClickOnDropDownButton();
							FrameworkUnitTestAssertion.Assert(member1ComboBox.IsListOpen(2),
								"List does not open after clicking on combo box arrow button");
							member1ComboBox.AssertListItems(new string[] { "item 1", "item 2" });
							// The first dialog is closed without submitting; it only checks how
							// the editor is laid out.
							propertyGridDialog.Close();
							propertyGridDialog.WaitUntilSpinnerGone();
							propertyGridDialog.IsDialogClosed();
							// Reopening the structure checks that the valid values were stored
							// with member1, then saves again before the second pass through the
							// dialog.
							dataStructure.EditDataStructure(dataStructureName);
							dataStructure.AssertValidValuesForMember("member1", new string[] { "item 1", "item 2" });
							dataStructure.SaveDataStructure(true);
							homePage.WaitUntilSpinnerGone();
							// The report viewer is looked up again and set back to Grid mode
							// before the next context click.
							reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
							reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
							new NotificationBox(homePage).CheckAndCloseNotification(secondsToWait: 5);
							reportViewer.WaitUntilSpinnerGone();
							reportViewer.ReportViewer.GridView.ContextClickOnEntity(dataStructureName + " Configuration");
							contextMenu = new ContextMenu(driver);
							contextMenu.ClickOnAction("Add Default Entity");
							homePage.WaitUntilSpinnerGone();
							propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity", true);
							// This pass fills in Name and picks "item 1" from the combo, then
							// submits, so an entity is created with one of the valid values.
							var nameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
							nameStringEditor.Text = "first";
							propertyGridDialog.PropertyGrid.AssertCategoriesWithOrder(new string[] { "Data", "Second", "First" });
							member1ComboBox = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("member1");
							member1ComboBox.ClickOnDropDownButton();
							FrameworkUnitTestAssertion.Assert(member1ComboBox.IsListOpen(2),
								"List does not open after clicking on combo box arrow button");
							member1ComboBox.AssertListItems(new string[] { "item 1", "item 2" });
							member1ComboBox.SelectItem("item 1");
							propertyGridDialog.SubmitValueOnPropertyGrid();
							homePage.WaitUntilSpinnerGone();
						}
						finally
						{
							// Cleanup goes through the service layer by namespace and name, and
							// removal is only attempted when the lookup finds the structure.
							if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "UnitTests.UITesting.DataStructure", dataStructureName) != null)
								DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(UserContextHolder.GetCurrent(), "UnitTests.UITesting.DataStructure", dataStructureName);
						}
					}, SUB_URL);
		}

		/// <summary>
		/// Creates an entity structure through the portal, adds a member whose type is the
		/// structure itself, and checks the recursion warning. It then defines an entity that nests
		/// a second one through Pick or Define, and checks in the report designer that both
		/// entities appear as data.
		/// </summary>
		[Test]
		public void RecursiveDataTypeTest()
		{
			// RunTest is used here instead of LoginUserAndRunTest, and the page is opened by
			// building HomePage directly.
			WebTestRunner.RunTest(driver =>
			{
				// Holds the fixed type name; it is declared outside the try so the finally block
				// can drop its table and remove the structure.
				string next = null;
				try
				{
					HomePage homePage = new HomePage(driver, "e60f1728-2b52-11e8-9c23-902b34cd2d01", "List");
					homePage.WaitForPortalSpinner();
					PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
					// The structure is created through the portal action "Create
					// DataTypes/Integration" with the "Entity" template, instead of the editor
					// dialog used by the other tests.
					portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create DataTypes/Integration");
					CreateEntityDialog createEntityDialog = homePage.GetCreateEntityDialog("Create DataTypes/Integration");
					createEntityDialog.SelectTemplate("Entity");
					homePage.WaitUntilSpinnerGone();
					DataStructure dataStructure = new DataStructure(driver, true);
					next = "RecursiveTypeDataStructure";
					dataStructure.DataStructureName = next;
					List<DataMemberInfo> dataMembers = new List<DataMemberInfo>()
					{
						new DataMemberInfo() { DataMemberName = "FullName" },
						new DataMemberInfo() { DataMemberName = "Age", DataMemberType = "Int32" }
					};
					dataStructure.AddNewDataMembers(dataMembers.ToArray());
					dataStructure.WaitUntilAllGlobalIssuesIsGone();
					dataStructure.SaveDataStructure(false);
					dataStructure.WaitUntilSpinnerGone();
					NotificationBox notification = new NotificationBox(homePage);
					// Waits for the save notification to show before closing it, so the close is
					// not attempted too early.
					notification.WaitUntillNotificationDisplayed();
					notification.CheckAndCloseNotification(2);
					ReportViewerPart reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
					reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
					// Two names refer to the same structure: the grid entity row ends in "
					// Configuration", and the structure row carries the namespace in brackets.
					string entityItemName = next + " Configuration";
					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(entityItemName, 60), "Fail: Created entity data structure is not present on 'Data Structure' designer folder.");
					homePage.WaitUntilSpinnerGone();
					// This bracketed form is also used as the member type below, which makes the
					// member refer to the structure that contains it.
					string dataStructureName = next + " [UnitTests.UITesting.DataStructure]";
					reportViewer.ReportViewer.GridView.ExecuteActionForRow(dataStructureName, "Edit Defined Data Structure");

					// A new page model is built for the editor opened by the row action, instead
					// of reusing the one from the first save.
					dataStructure = new DataStructure(driver, true);
					dataMembers = new List<DataMemberInfo>
					{
						new DataMemberInfo()
						{
							DataMemberName = "RecursiveTest",
							DataMemberType = dataStructureName,
							IsSimpleType = false
						}
					};
					dataStructure.AddNewDataMembers(dataMembers.ToArray());
					// The warning is matched in full, unlike the partial matches used elsewhere in
					// this file.
					string expectedWarning = "Recursive Data Types have been used for 'RecursiveTest'. This may have cause issues.";
					FrameworkUnitTestAssertion.Assert(dataStructure.HasDataMemberWithWarning("RecursiveTest", expectedWarning),
						$"Fail: '{expectedWarning}' warning is not displayed when using 'Recursive Data Types' for entity data structure.");
					dataStructure.SaveDataStructure(false);
					dataStructure.WaitForDialogToClose();
					notification = new NotificationBox(homePage);
					notification.WaitUntillNotificationDisplayed();
					notification.CheckAndCloseNotification(10);
					homePage.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsRowPresent(entityItemName, 10), "Fail: Created entity data structure is not present on 'Report Designer' designer folder.");
					// The top-level entity is filled as "First", with age 23; its RecursiveTest
					// value is then defined inline as a second entity, "Second", with age 25.
					reportViewer.ReportViewer.GridView.ExecuteActionForRow(entityItemName, "Add Default Entity");
					PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity", true);
					var nameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
					nameStringEditor.Text = "First";
					var fullNameStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
					fullNameStringEditor.Text = "Mike James";
					var ageDigitEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
					ageDigitEditor.ValueAsInt = 23;
					// The recursive member is found by data path rather than by label, and
					// PickValue opens the Pick or Define dialog.
					var recursiveTestGridPopUpEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<GridPopupEditor>("[Data,RecursiveTest]");
					recursiveTestGridPopUpEditor.PickValue();
					recursiveTestGridPopUpEditor.WaitForPortalSpinner();
					PickOrDefineDialog pickOrDefineDialog = new PickOrDefineDialog(homePage);
					nameStringEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
					nameStringEditor.Text = "Second";
					fullNameStringEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
					fullNameStringEditor.Text = "Bob James";
					ageDigitEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age");
					ageDigitEditor.ValueAsInt = 25;
					// The nested define form must itself offer the RecursiveTest editor, which
					// shows the recursion goes on one level down.
					FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Define.PropertyGrid.HasEditorByPathWithWait("[Data,RecursiveTest]"),
						"Fail: Recursive type input is not present on the 'Pick or Define' dialog.");
					pickOrDefineDialog.Define.ClickOnDefineButton();
					FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(),
						"Fail: 'Pick Or Define' dialog doesn't get closed when clicked on 'Define' button.");
					propertyGridDialog.WaitForPortalSpinner();
					// After the pick dialog closes, a fresh dialog object is built to read the
					// editor's new value.
					propertyGridDialog = new PropertyGridDialog(homePage, "Add Default Entity", true);
					recursiveTestGridPopUpEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<GridPopupEditor>("[Data,RecursiveTest]");
					string value = recursiveTestGridPopUpEditor.Value;
					// The expected text shows the type name split into words and in brackets,
					// followed by the nested entity's name.
					FrameworkUnitTestAssertion.Assert(value == "[Recursive Type Data Structure] Second",
						$"Fail: Defined value is not displayed on RecursiveTest grid pop up editor, expected value as '[Recursive Type Data Structure] Second' but getting '{value}'");
					propertyGridDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
						"Fail: 'Add Default Entity' property grid dialog does not gets closed after submitting its value.");

					// Both ids are passed straight to the designer; the page header is expected to
					// read "BlankReport".
					ReportDesigner reportDesigner = new ReportDesigner(driver, "96cec6ea-99a7-11ea-aa29-408d5c973c5c", "db3a915c-99a7-11ea-aa29-408d5c973c5c");
					reportDesigner.WaitForPortalSpinner();
					string headerTitle = reportDesigner.Header.DesignerEntityName;
					FrameworkUnitTestAssertion.Assert(headerTitle == "BlankReport",
						$"Fail: Correct report name is not displayed on designer header, expected 'BlankReport' but getting '{headerTitle}'");

					reportDesigner.AddDataSource("Recursive Type Data Structure");
					FrameworkUnitTestAssertion.Assert(reportDesigner.IsDataSourceAdded("Recursive Type Data Structure", 10),
						"Fail: 'Recursive Type Data Structure' data source is not added on report designer.");
					reportDesigner.AddDataFields("Age", "Entity Name", "Full Name");
					reportDesigner.AssertAddedDataFields(new string[] { "Age", "Entity Name", "Full Name" },
						"Fail: Correct data fields are not added after adding it on report designer.");
					// The Age column should hold 23 and 25, one row for the top-level entity and
					// one for the entity defined inside it.
					reportDesigner.GridView.AssertColumnValues("Age", 0, new string[] { "23", "25" }, "Fail: Added data fields are not displayed With correct values under preview.", 5);
				}
				finally
				{
					// The ORM table named after the type is dropped when it exists, and only then
					// is the structure itself removed.
					string tableName = ORMEntityAttribute.GetTableNameFromTypeName(next);
					string connectionString = Settings.GetSettings().GetDatabaseConnectionString();
					if (DynamicORM.DatabaseDriver.DoesTableExist(connectionString, tableName))
						DynamicORM.DatabaseDriver.DeleteTable(connectionString, tableName);
					AbstractUserContext currentUserContext = UserContextHolder.GetCurrent();
					if (DataStructureService.Instance.GetDataStructureByNamespaceAndName(currentUserContext, "UnitTests.UITesting.DataStructure", next) != null)
						DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(currentUserContext, "UnitTests.UITesting.DataStructure", next);
				}
			});
		}


		/// <summary>
		/// Adds a folder-extension structure through the service layer and creates folders through
		/// its add action three times. It checks the portal action bar with the visibility setting
		/// as created, then after setting it to Hide, then after Collapse, where the bar is hidden
		/// until toggled.
		/// </summary>
		[Test]
		public void FolderExtension_ActionBarVisibilityTest()
		{
			WebTestRunner.RunTest(driver =>
				{
					// The unique name is used both as the type name and, with "Add " in front, as
					// the add-action category that appears in the folder's context menu.
					string folderExtensionName = WebTestsHelper.GetUniqueText("FolderExtension");
					string actionName = "Add " + folderExtensionName;
					List<string> createdFolderNames = new List<string>();
					try
					{
						// Only one member is defined, a string called "Value"; the helper fills it
						// with "Hi" when it creates each folder.
						FolderExtensionDataStructure folderExtension = new FolderExtensionDataStructure()
						{
							//Data Structures Testing
							EntityFolderID = "865d90f6-59e3-11e4-8d5b-002713cdf0f6",
							IsAddMode = true,
							DataTypeName = folderExtensionName,
							DataTypeNameSpace = "UnitTests.DataStructuresTesting",
							ShowAddAction = true,
							AddCategoryName = actionName,
							Children = new DefinedDataTypeDataMember[]
							{
							new DefinedDataTypeDataMember
							{
								RelationshipName = "Value",
								RelatedToDataType = typeof(string).FullName,
							}
							}
						};

						DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), folderExtension);
						HomePage homePage = new HomePage(driver, "865d90f6-59e3-11e4-8d5b-002713cdf0f6", "List");
						homePage.WaitForPortalSpinner();
						// The structure's row on the list grid is named "<name>
						// [UnitTests.DataStructuresTesting]", and the same text is used later to
						// open it for editing.
						string folderExtensionId = folderExtensionName + " [UnitTests.DataStructuresTesting]";
						FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(folderExtensionId, 10),
							"Fail: Created Folder Extension is not present on the designer folder.");
						string createdFolderName = WebTestsHelper.GetUniqueText("Folder");
						// Each folder name is recorded as soon as it is created, so the finally
						// block can delete every folder made before a failure.
						homePage = CreateFolderViaAddActionAndNavigateOnIt(driver, homePage, actionName, folderExtensionName, createdFolderName);
						createdFolderNames.Add(createdFolderName);
						PortalActionsBar portalActionBar = new PortalActionsBar(homePage);
						FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
							"Fail: Portal action bar is not displayed on the folder created via Add action of FOlder Extension having 'Default Action Bar Visibility' property as 'Show'.");
						homePage.TopBar.NavigationBar.ClickOnFolder("Data Structures Testing");
						homePage.WaitUntilSpinnerGone();
						// Changes the setting on the structure row, so only folders created after
						// this point are expected to show the new behaviour.
						DataStructure dataStructure = ChangeActionBarVisibility(driver, homePage, folderExtensionId, ActionBarVisibilty.Hide);

						createdFolderName = WebTestsHelper.GetUniqueText("Folder");
						homePage = CreateFolderViaAddActionAndNavigateOnIt(driver, homePage, actionName, folderExtensionName, createdFolderName);
						createdFolderNames.Add(createdFolderName);
						portalActionBar = new PortalActionsBar(homePage);
						FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5),
							"Fail: Portal action bar is displayed on the folder created via Add action of FOlder Extension having 'Default Action Bar Visibility' property as 'Hide'.");
						// With Hide, the top bar must also lack the button that toggles the action
						// bar.
						FrameworkUnitTestAssertion.Assert(!homePage.TopBar.IsToggleActionBarButtonDisplayed,
							"Fail: Toggle portal action bar button is present on the top bar even when Portal Action Bar is hidden.");
						homePage.TopBar.NavigationBar.ClickOnFolder("Data Structures Testing");
						homePage.WaitUntilSpinnerGone();
						dataStructure = ChangeActionBarVisibility(driver, homePage, folderExtensionId, ActionBarVisibilty.Collapse);

						createdFolderName = WebTestsHelper.GetUniqueText("Folder");
						homePage = CreateFolderViaAddActionAndNavigateOnIt(driver, homePage, actionName, folderExtensionName, createdFolderName);
						createdFolderNames.Add(createdFolderName);
						portalActionBar = new PortalActionsBar(homePage);
						FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5),
							"Fail: Portal action bar is displayed on the folder created via Add action of FOlder Extension having 'Default Action Bar Visibility' property as 'Collapse'.");
						// With Collapse, the bar starts hidden but can be shown with the toggle;
						// the same portalActionBar object is checked again after the click.
						homePage.TopBar.TogglePortalActionBar();
						FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
							"Fail: Portal action bar is not displayed after clicking on toggle action bar action.");
					}
					finally
					{
						AbstractUserContext context = UserContextHolder.GetCurrent();
						foreach (string item in createdFolderNames)
						{
							// Folders are found by the designer folder id used as parent and the
							// recorded name, and deleted before the structure is removed.
							string createdFolderId = FolderService.Instance.GetFolderByParentIDAndName(context, "865d90f6-59e3-11e4-8d5b-002713cdf0f6", item).FolderID;
							FolderService.Instance.Delete(context, createdFolderId);
						}
						DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(context, "UnitTests.DataStructuresTesting", folderExtensionName);
					}
				});
		}

		/// <summary>
		/// Does the same three visibility checks as the folder-extension test, but for a case
		/// structure whose created cases get a numbered prefix.
		/// </summary>
		[Test]
		public void CaseEntity_ActionBarVisibilityTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				string caseEntityName = WebTestsHelper.GetUniqueText("CaseEntity");
				string actionName = "Add " + caseEntityName;
				List<string> createdCaseNames = new List<string>();
				try
				{
					// With prefix "G" and prefix length 1, the cases created here are expected to
					// be named "[G1] ", "[G2] " and "[G3] " followed by the name typed in.
					CaseDataStructure caseDataStructure = new CaseDataStructure()
					{
						//Data Structures Testing
						EntityFolderID = "865d90f6-59e3-11e4-8d5b-002713cdf0f6",
						IsAddMode = true,
						DataTypeName = caseEntityName,
						DataTypeNameSpace = "UnitTests.DataStructuresTesting",
						ShowAddAction = true,
						AddCategoryName = actionName,
						CasePrefix = "G",
						CasePrefixLength = 1,
						Children = new DefinedDataTypeDataMember[]
						{
							new DefinedDataTypeDataMember
							{
								RelationshipName = "Value",
								RelatedToDataType = typeof(string).FullName,
							}
						}
					};

					DataStructureService.Instance.AddDataStructure(UserContextHolder.GetCurrent(), caseDataStructure);
					HomePage homePage = new HomePage(driver, "865d90f6-59e3-11e4-8d5b-002713cdf0f6", "List");
					homePage.WaitForPortalSpinner();
					string caseEntityId = caseEntityName + " [UnitTests.DataStructuresTesting]";
					FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(caseEntityId, 10),
						"Fail: Created Case Entity is not present on the designer folder.");
					string createdCaseName = WebTestsHelper.GetUniqueText("CaseFolder");
					// The name typed into the dialog and the name the case ends up with differ by
					// that prefix; the breadcrumb check and the cleanup both use the prefixed
					// name.
					string actualCaseName = "[G1] " + createdCaseName;
					homePage = CreateCaseEntityViaAddAction(driver, homePage, actionName, caseEntityName, createdCaseName, actualCaseName);
					// The prefixed name is what gets recorded, because the finally block looks
					// folders up by the name they actually carry.
					createdCaseNames.Add(actualCaseName);
					PortalActionsBar portalActionBar = new PortalActionsBar(homePage);
					FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
						"Fail: Portal action bar is not displayed on the case folder created via Add action of Case Entity having 'Default Action Bar Visibility' property as 'Show'.");
					homePage.TopBar.NavigationBar.ClickOnFolder("Data Structures Testing");
					homePage.WaitUntilSpinnerGone();
					DataStructure dataStructure = ChangeActionBarVisibility(driver, homePage, caseEntityId, ActionBarVisibilty.Hide);

					createdCaseName = WebTestsHelper.GetUniqueText("CaseFolder");
					// The counter moves on with each case created in this run, so the second case
					// is expected to be G2.
					actualCaseName = "[G2] " + createdCaseName;
					homePage = CreateCaseEntityViaAddAction(driver, homePage, actionName, caseEntityName, createdCaseName, actualCaseName);
					createdCaseNames.Add(actualCaseName);
					portalActionBar = new PortalActionsBar(homePage);
					FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5),
						"Fail: Portal action bar is displayed on the case folder created via Add action of Case Entity having 'Default Action Bar Visibility' property as 'Hide'.");
					FrameworkUnitTestAssertion.Assert(!homePage.TopBar.IsToggleActionBarButtonDisplayed,
						"Fail: Toggle portal action bar button is present on the top bar even when Portal Action Bar is hidden.");
					homePage.TopBar.NavigationBar.ClickOnFolder("Data Structures Testing");
					homePage.WaitUntilSpinnerGone();
					// The same helper as before switches the setting to Collapse before the third
					// case is created.
					dataStructure = ChangeActionBarVisibility(driver, homePage, caseEntityId, ActionBarVisibilty.Collapse);

					createdCaseName = WebTestsHelper.GetUniqueText("CaseFolder");
					actualCaseName = "[G3] " + createdCaseName;
					homePage = CreateCaseEntityViaAddAction(driver, homePage, actionName, caseEntityName, createdCaseName, actualCaseName);
					createdCaseNames.Add(actualCaseName);
					portalActionBar = new PortalActionsBar(homePage);
					FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5),
						"Fail: Portal action bar is displayed on the case folder created via Add action of Case Entity having 'Default Action Bar Visibility' property as 'Collapse'.");
					homePage.TopBar.TogglePortalActionBar();
					FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
						"Fail: Portal action bar is not displayed after clicking on toggle action bar action.");
				}
				finally
				{
					AbstractUserContext context = UserContextHolder.GetCurrent();
					foreach (string item in createdCaseNames)
					{
						// Case folders are deleted the same way as in the folder-extension test,
						// by parent folder id and full prefixed name.
						string createdCaseId = FolderService.Instance.GetFolderByParentIDAndName(context, "865d90f6-59e3-11e4-8d5b-002713cdf0f6", item).FolderID;
						FolderService.Instance.Delete(context, createdCaseId);
					}
					DataStructureService.Instance.RemoveDataStructureByNamespaceAndName(context, "UnitTests.DataStructuresTesting", caseEntityName);
				}
			});
		}

		/// <summary>
		/// Opens the given structure row with "Edit Defined Data Structure", puts focus on the name
		/// field, waits for the spinner, then sets the default action-bar visibility and saves. The
		/// editor page model is returned.
		/// </summary>
		private static DataStructure ChangeActionBarVisibility(RemoteWebDriver driver, HomePage homePage, string name, ActionBarVisibilty actionBarVisibilty)
		{
			homePage.ListPageGridView.ExecuteActionForRow(name, "Edit Defined Data Structure");

			DataStructure dataStructure = new DataStructure(driver, true);
			dataStructure.SetFocusOnDataStructureName();
			dataStructure.WaitUntilSpinnerGone();
			dataStructure.DefaultActionBarVisibility = actionBarVisibilty;
			dataStructure.SaveDataStructure(true);

			return dataStructure;
		}

		/// <summary>
		/// Right-clicks the selected folder-tree node and checks the structure's add action is
		/// offered. It then goes through "Entity [User Defined]" to the structure, fills Name and
		/// the "Value" member, and submits. It checks the new row is present, opens it, and returns
		/// a new HomePage whose breadcrumb must end in the folder name.
		/// </summary>
		private static HomePage CreateFolderViaAddActionAndNavigateOnIt(RemoteWebDriver driver, HomePage homePage, string addCategory, string dataStructureName, string folderName)
		{
			homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
			ContextMenu contextMenu = new ContextMenu(driver);
			FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(addCategory, 5),
				$"Fail: '{addCategory}' action is not present on the action menu of a designer folder even when 'Show Add Action' property of data structure is set to true.");
			// The menu path is the add category, then "Entity [User Defined]", then the structure
			// name; the dialog that opens is titled with that structure name.
			contextMenu.HoverOnAction(addCategory).HoverOnSubAction("Entity [User Defined]").ClickOnSubCategoryAction(dataStructureName);
			PropertyGridDialog dialog = new PropertyGridDialog(homePage, dataStructureName, true);
			StringEditor folderNameStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
			folderNameStringEditor.Text = folderName;
			StringEditor commentStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Value");
			commentStringEditor.Text = "Hi";
			dialog.SubmitValueOnPropertyGrid();
			FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
				"Fail: Add dialog of data structure does not get closed after submitting value on it.");
			homePage.WaitUntilSpinnerGone();
			FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(folderName, 10),
				"Fail: Created folder via add action of data structure is not present on the designer folder.");

			// Opening the row navigates into the new folder, so the later checks run on that
			// folder's own page.
			homePage.ListPageGridView.ClickOnDefaultRowAction(folderName);
			homePage.WaitUntilSpinnerGone();
			//homePage object is outdated so creating a new one, instead of refreshing it.
			homePage = new HomePage(driver);
			// The breadcrumb path is fixed, so the helper only works for folders created under the
			// "Data Structures Testing" folder.
			homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>Data Structures Testing>" + folderName,
				"Fail: Not navigated to the folder after clicking on it.");
			return homePage;
		}

		/// <summary>
		/// Like the folder helper, but goes through the "Case" sub-action. It takes the name to
		/// type and the prefixed name to expect, and skips the grid row check and the click. The
		/// breadcrumb is checked straight after submitting, so it expects the submit itself to
		/// leave the page on the new case.
		/// </summary>
		private static HomePage CreateCaseEntityViaAddAction(RemoteWebDriver driver, HomePage homePage, string addCategory, string dataStructureName, string caseName, string createdCaseName)
		{
			homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
			ContextMenu contextMenu = new ContextMenu(driver);
			FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(addCategory, 5),
				$"Fail: '{addCategory}' action is not present on the action menu of a designer folder even when 'Show Add Action' property of data structure is set to true.");
			contextMenu.HoverOnAction(addCategory).HoverOnSubAction("Case").ClickOnSubCategoryAction(dataStructureName);
			PropertyGridDialog dialog = new PropertyGridDialog(homePage, dataStructureName, true);
			StringEditor caseNameStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
			caseNameStringEditor.Text = caseName;
			StringEditor commentStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Value");
			commentStringEditor.Text = "Hi";
			dialog.SubmitValueOnPropertyGrid();
			FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(),
				"Fail: Add dialog of data structure does not get closed after submitting value on it.");

			//homePage object is outdated so creating a new one, instead of refreshing it.
			homePage = new HomePage(driver);
			// The breadcrumb must end in the prefixed case name such as "[G1] ..." rather than the
			// plain name typed into the dialog.
			homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>Data Structures Testing>" + createdCaseName,
				"Fail: Not navigated to the CaseFolder after clicking on it.");
			return homePage;
		}
	}
}
