/*
 * Checks how a declared interface used as a design pattern creates elements, becomes a folder
 * default and shows up among a folder's create actions. Setup stores a folder and a pattern with
 * three string inputs inside it, kept in static fields that every test reads, and teardown deletes
 * both. The default tests set the pattern as a folder default, inspect the link rows and the
 * folder's create actions, then unset it and check that the links and grouped actions are gone.
 * Other tests read patterns as DTOs and run a stored flow that applies a pattern.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.DesignPattern;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DesignPattern
{
	[FrameworkUnitTestCategory("Design Pattern", "Configuration Storage")]
	public class DesignPatternTests: IUnitTest
	{
		private const string TestPatternId = "e57bff92-f76f-4a63-8bd2-2b412de91b4b";
		/// <summary>
		/// The folder built in Setup is constructed with this id, so tests that pass TestFolderId
		/// address that same folder.
		/// </summary>
		private const string TestFolderId = "f894c325-a25f-11ea-b130-9078415702bb";

		private const string CreatedTestPatternName = "unit-test__pattern";

		/// <summary>
		/// Static, so the instance that Setup assigns is shared by every test method and by
		/// teardown.
		/// </summary>
		private static DeclaredInterface TestPattern;
		private static Folder SubDesignerFolder;

		[UnitTestSetupMethod]
		public void Setup()
		{
			// Store runs inside Also before the assignment, so the folder exists in storage before
			// the pattern is placed in it and before the assertions load it by id.
			SubDesignerFolder = new Folder("sub-designer-folder", TestFolderId, new DesignerProjectFolder()).Also(f => f.Store());

			DataDescription[] inputData = {
				new DataDescription(typeof(string), "a"),
				new DataDescription(typeof(string), "b"),
				new DataDescription(typeof(string), "c")
			};
			// The pattern declares inputs a, b and c, all strings, and no outputs;
			// CreateFromDesignPattern expects every created element to report exactly these
			// inputs.
			TestPattern = new DeclaredInterface(inputData, new DataDescription[0])
			{
				EntityName = CreatedTestPatternName,
				EntityFolderID = SubDesignerFolder.FolderID
			};
			TestPattern.Store();
		}

		[UnitTestTeardownMethod]
		public void TearDown()
		{
			// The null checks keep teardown from throwing when Setup failed before assigning a
			// field.
			TestPattern?.Delete();
			SubDesignerFolder?.Delete();
		}

		public void CreateFromDesignPattern()
		{
			try
			{
				// One element is created per ApplyBehaviors entry; each entry maps a key to a type
				// whose full name must become the element's behavior type.
				foreach (var pair in DesignPatternUtils.ApplyBehaviors)
				{
					ElementRegistration element = null;
					string elementName = $"Create [{pair.Key}] from Pattern";

					try
					{
						element = DesignPatternUtils.CreateElementRegistration(
							TestPattern.Id,
							TestPattern.EntityFolderID,
							pair.Key,
							elementName);
						
						FrameworkUnitTestAssertion.AssertEqual(element.BehaviorType, pair.Value.FullName);

						DataDescription[] inputData = element.GetObject<IInputDataProvider>().GetDeclaredInputData();
						FrameworkUnitTestAssertion.AssertEqual(inputData, TestPattern.InputData);
					}
					catch (Exception e)
					{
						// A failure for one behavior is recorded and the loop moves on, so every
						// behavior is tried; the outer catch only sees errors raised outside this
						// block, such as while enumerating the map.
						FrameworkUnitTestAssertion.AssertAlways($"{elementName} Exception: {e}");
					}
					finally
					{
						// Deletion runs whether or not the assertions passed, and the null check
						// covers creation throwing before element was assigned.
						element?.Delete();
					}
				}
			}
			catch (Exception e)
			{
				FrameworkUnitTestAssertion.AssertAlways($"{e}");
			}
		}

		public void SetPatternDefaultForParentFolder() => 
			SetPatternDefaultForFolder(TestPattern, TestPattern.EntityFolderID);
		/// <summary>
		/// Passes the fixed TestFolderId constant instead of reading the pattern's stored folder
		/// id.
		/// </summary>
		public void SetPatternDefaultForNonParentFolder() => 
			SetPatternDefaultForFolder(TestPattern, TestFolderId);

		private void SetPatternDefaultForFolder(DeclaredInterface pattern, string folderId)
		{
			try
			{
				DesignPatternUtils.SetPatternDefaultForFolder(pattern, folderId);
				// Do it twice, should not be an issue
				DesignPatternUtils.SetPatternDefaultForFolder(pattern, folderId);

				// Because the set call ran twice, the check for exactly one link shows that a
				// repeated call adds no second link row.
				AssertDesignPatternDefaultForFolder(pattern, folderId);
			}
			finally
			{
				// Unsetting in finally leaves the pattern non-default even when the default
				// assertions fail, which ReceivesTestPatternAsDto relies on.
				DesignPatternUtils.UnSetPatternDefaultForFolder(pattern, folderId);

				AssertDesignPatternNotDefaultForFolder(pattern, folderId);
			}
		}

		public void DeleteDeclaredInterface()
		{
			DataDescription[] inputData = {
				new DataDescription(typeof(string), "a"),
				new DataDescription(typeof(string), "b"),
				new DataDescription(typeof(string), "c")
			};
			var declaredInterface =
				new DeclaredInterface(inputData, new DataDescription[0])
				{
					EntityName = "test__DeleteFolderLinks",
					EntityFolderID = TestPattern.EntityFolderID
				};
			try
			{
				// Setup another 
				declaredInterface.Store();
				// Making the new interface a default creates a link row, so the later check for
				// zero links shows that Delete removed it.
				DesignPatternUtils.SetPatternDefaultForFolder(declaredInterface, TestPattern.EntityFolderID);

				// Call test
				declaredInterface.Delete();

				// Assert
				AssertDesignPatternNotDefaultForFolder(declaredInterface, TestPattern.EntityFolderID);
			}
			catch (Exception e)
			{
				FrameworkUnitTestAssertion.AssertAlways($"{e}");
			}
			finally
			{
				// Cleanup also covers Store or the default call throwing before the Delete inside
				// the try was reached.
				declaredInterface.Delete();
			}
		}


		private void AssertDesignPatternDefaultForFolder(DeclaredInterface declaredInterface, string folderId)
		{
			var links = FetchLinksForInterfaceInFolder(declaredInterface, folderId);
			FrameworkUnitTestAssertion.Assert(links.Length == 1, "Expected only one link in folder");

			// The id must load as a Folder; any other result, including null, throws
			// FolderNotFoundException carrying the id.
			if (!(AbstractEntity.GetEntityById(folderId) is Folder folder)) throw new FolderNotFoundException{FolderID = folderId};

			var actions =
				folder.GetActions(UserContextHolder.GetCurrent(), EntityActionType.Create);
			var createDefaultActionName = $"Create {declaredInterface.EntityName}";
			
			// Of same type action exists
			foreach (var pair in DesignPatternUtils.ApplyBehaviors)
			{
				// For each behavior key there must be a create action named with that key's short
				// create name and filed under the category derived from this pattern.
				FrameworkUnitTestAssertion.Assert(actions.Any(
					a => a.Name == DesignPatternActions.GetShortCreateActionName(pair.Key) &&
						 a.Category == DesignPatternActions.GetCreateCategory(declaredInterface)), 
					$"Has no create design pattern action for {pair.Key}"
				);
			}

			// Category 'Create Other' contains actions
			var otherActionNames = actions
				.Where(a => a.Category == "Create Other")
				.Select(n => n.Name)
				.ToArray();
			// SequenceEqual compares in order, so this list must match both the names and the
			// order in which the folder returns its "Create Other" actions.
			var expectedOtherActionNames = new[]
			{
				"Design Pattern",
				ElementType.DesignPattern.ToString(),
				ElementType.ErrorMessage.ToString(),
				ElementType.Formula.ToString(),
				ElementType.DataTypes.ToString(),
				// this last one is custom based on which regular create actions were overriden
				//   that is defined in those two design patterns: [pre-extended-properties__saved-step-pattern] and [pre-extended-properties__saved-step-pattern]
				@"DataTypes/Integration",
			};
			FrameworkUnitTestAssertion.Assert(
				expectedOtherActionNames.SequenceEqual(otherActionNames), 
				"Fail: Create Other actions are not matching. " +
				$"Expected : {string.Join(", ", expectedOtherActionNames)}, " +
				$"Actual : {string.Join(", ", otherActionNames)}");

			// Default flags
			// Only up for root folder
			if(declaredInterface.EntityFolderID == folderId)
				FrameworkUnitTestAssertion.Assert(declaredInterface.IsDefaultForParentFolder, "Pattern has to be default for it's parent folder");
		}

		private void AssertDesignPatternNotDefaultForFolder(DeclaredInterface declaredInterface, string folderId)
		{
			var links = FetchLinksForInterfaceInFolder(declaredInterface, folderId);
			// With the pattern unset there must be no link row; the actual count is passed as a
			// format argument to the message.
			FrameworkUnitTestAssertion.Assert(links.Length == 0, "Expected no link in folder, but there are {0}", links.Length);

			if (!(AbstractEntity.GetEntityById(folderId) is Folder folder)) throw new FolderNotFoundException() { FolderID = folderId };

			var actions = folder.GetActions(UserContextHolder.GetCurrent(), EntityActionType.Create);
			// No action may use the category "Create <pattern name>", and none may stay under
			// "Create Other" once no default is set.
			var createDefaultActionName = $"Create {declaredInterface.EntityName}";

			// No Actions
			FrameworkUnitTestAssertion.Assert(!actions.Any(a => a.Category == createDefaultActionName), "Still has create design pattern actions");

			// Regular Actions
			FrameworkUnitTestAssertion.Assert(!actions.Any(a => a.Category == "Create Other"), 
				"Still regular Create actions are grouped under 'Create Other' category");

			// Default flags
			// Only up for root folder
			if(declaredInterface.EntityFolderID == folderId)
				FrameworkUnitTestAssertion.Assert(!declaredInterface.IsDefaultForParentFolder, "Pattern has to be Not default for it's parent folder");
		}

		private DesignerFolderDesignPattern[] FetchLinksForInterfaceInFolder(DeclaredInterface definition, string folderId)
		{
			var designPatterns = new ORM<DesignerFolderDesignPattern>();
			// Rows must match both the interface id and the folder id, so links of the same
			// interface in other folders are not counted.
			var links = designPatterns.Fetch(
				new FieldWhereCondition("declared_interface_id", QueryMatchType.Equals, definition.Id),
				new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId)
			);
			return links;
		}

		public void ReceivesTestPatternAsDto()
		{
			FrameworkUnitTestAssertion.AssertNotNull(TestPattern, "TestDeclaration is null");
			var dto = DesignPatternService.Instance.GetAllDto(UserContextHolder.GetCurrent(), TestPattern.EntityFolderID);
			FrameworkUnitTestAssertion.Assert(dto != null && dto.Length != 0, "Dto's should be received");
			// The test pattern is found by name among its folder's DTOs and must not be flagged
			// default, since the default tests unset it in their finally blocks.
			var testDto = dto.FirstOrDefault(dt => dt.Name == CreatedTestPatternName);
			FrameworkUnitTestAssertion.AssertNotNull(testDto, "Test pattern is not in the Dto list");
			FrameworkUnitTestAssertion.Assert(!testDto.IsDefaultForFolder, "Test pattern has to be Not default for folder");
		}

		public void RunFlowWithAppliedPattern()
		{
			// The flow is loaded by this fixed id and is not created here; it receives one input
			// named "truth" set to true.
			string flowId = "b14c4ede-55b5-11eb-b165-9078415702be";
			FlowCompletedInstruction result = FlowExecutionService.Instance.RunSyncFlowWithData(UserContextHolder.GetCurrent(), flowId,
				new TorveNor.ServiceLayer.Services.ContextData.DataPair("truth", true));
			var outputData = result.ResultData;
			// The length check short-circuits before indexing; the result must be exactly one
			// output named "logicalResult" whose value unboxes to true, and a non-bool value
			// throws rather than failing the assertion.
			FrameworkUnitTestAssertion.Assert(
				outputData != null && outputData.Length == 1 && 
				outputData[0].Name == "logicalResult" && (bool)outputData[0].OutputValue, 
				"Flow returned the output data different than what design pattern defines");
		}
	}
}
