/*
 * NUnit tests of how flow step favorites behave in the flow editor toolbox for two stored flows.
 * Each test opens an edit session on a flow and reads a step's favorite state through
 * AssertFlowStepFavoriteInfo. It then changes that state with FavoriteService, reads it again, and
 * puts the starting state back in a finally block so other tests see the same favorites. The
 * helper checks three views against each other: the toolbox tree node, the toolbox favorites list,
 * and the FavoritesManager record found by a reference id type built from both the step and the
 * flow. The asserted starting states depend on the favorites already held in the data store.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Tests.Design;
using JaltaTec.UnitTests.Tests.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Tests.Services
{
	public class FlowStepFavoriteTests : AuthenticatedTest
	{
		/// <summary>
		/// Ids of the two flows the tests open sessions on; the MakeFavoriteStep tests show that a
		/// favorite set in one flow does not show up in the other.
		/// </summary>
		private static readonly string defaultFlowId = "5314311c-9174-11eb-b172-9078415702be";
		private static readonly string agentFlowId = "ccebb3fa-9187-11eb-b172-9078415702be";

		public FlowStepFavoriteTests() : base(true)
		{
		}
		
		#region Tests

		[Test, TestCase]
		public void SetUnSetCreateDataStepAsFavorite()
		{
			// The first check fails the test early if Create Data is not already a Project
			// favorite, since the finally block would otherwise restore a state it never had.
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (flowSessionId) =>
			{
				var step = AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Data" }, "Create Data",
					FavoriteType.Project);
				try
				{
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId,
						FavoriteType.None);
					AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Data" }, "Create Data", FavoriteType.None);
				}
				finally
				{
					// Runs even when the None check fails, so the stored default of Project is put
					// back before the session closes.
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId,
						FavoriteType.Project);
					AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Data" }, "Create Data", FavoriteType.Project);
				}
			});
		}

		[Test, TestCase]
		public void AssertDefaultFavoritesInDefaultFlow()
		{
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (flowSessionId) =>
			{
				AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Data" }, "Create Data", FavoriteType.Project);
				// For a two-level path, the helper loads the Flow Management subcategories before
				// asking for the steps under Iteration.
				AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Flow Management", "Iteration" }, "ForEach Step", FavoriteType.Project);
				AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Flow Management", "Error Handling" }, "Log", FavoriteType.Project);
			});
		}

		[Test, TestCase]
		public void AssertDefaultFavoritesInAgentFlow()
		{
			// Only ForEach Step is checked as a default favorite in the agent flow.
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), agentFlowId, (flowSessionId) =>
			{
				AssertFlowStepFavoriteInfo(flowSessionId, new[] { "Flow Management", "Iteration" }, "ForEach Step", FavoriteType.Project);
			});
		}

		[Test, TestCase]
		public void SetStepFavoriteForAllTypes()
		{
			var stepCategoriesName = new[] { "Flow Management", "Iteration" };
			var stepName = "ForLoop Step";
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (flowSessionId) =>
			{
				// ForLoop Step must start with no favorite, which is also the state the finally
				// block restores.
				var step = AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName, stepName, FavoriteType.None);
				try
				{
					// Each call replaces the previous type, so after Platform, Project and User
					// the helper must see exactly the type just set, both in the toolbox and in
					// the FavoritesManager record.
					foreach (var favoriteType in new [] { FavoriteType.Platform, FavoriteType.Project, FavoriteType.User })
					{
						FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId, favoriteType);
						AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName, stepName, favoriteType);
					}
				}
				finally
				{
					// The helper returns null when no step carries the label, and then there is no
					// StepId to reset.
					if (step != null)
					{
						FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId, FavoriteType.None);
						AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName, stepName, FavoriteType.None);
					}
				}
			});
		}

		[Test, TestCase]
		public void UnfavoriteFlowStepInDefaultFlow()
		{
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (flowSessionId) =>
			{
				// Reads Favorite entities straight from the entity cache by override name instead
				// of through the toolbox. Index 0 supplies the step id, so at least one such
				// record must exist.
				Favorite[] favoriteSteps = GetCreateDataStepFavorites();
				int favoriteStepsCount = favoriteSteps.Length;
				string stepId = favoriteSteps[0].ReferenceId;
                try
                {
	                FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, stepId, FavoriteType.None);
	                favoriteSteps = GetCreateDataStepFavorites();
	                // Clearing the favorite in one flow removes a single record. For example, with
	                // two Create Data records the count must drop from 2 to 1.
	                FrameworkUnitTestAssertion.Assert(favoriteSteps.Length == favoriteStepsCount - 1, "Only one Create Data step favorite should be removed");
	                // The reference id type that belongs to this step in the default flow; no
	                // remaining record may carry it, which proves the removed record was this
	                // flow's.
	                string defaultReferenceIdType =
		                FavoritesManager.GetReferenceIdTypeForFlowStep(stepId, defaultFlowId);
	                FrameworkUnitTestAssertion.Assert(favoriteSteps.All(f => f.ReferenceIdType != defaultReferenceIdType), "There should be no Create Data step favorite for Sync flow");
                }
                finally
                {
	                // Restores the Project favorite so the count returns to the value read at the
	                // start.
	                FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, stepId, FavoriteType.Project);
	                favoriteSteps = GetCreateDataStepFavorites();
	                FrameworkUnitTestAssertion.Assert(favoriteSteps.Length == favoriteStepsCount, "Create Data step should be favorite in Sync flow");
                }
			});
		}

		[Test, TestCase]
		public void MakeFavoriteStepInDefaultFlow()
		{
			var stepCategoriesName = new[] { "Communication", "Email" };
			var stepName = "Send Email To Contact";
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (flowSessionId) =>
			{
				var step = AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName, stepName, FavoriteType.None);
				try
				{
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId, FavoriteType.Project);
					AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName, stepName, FavoriteType.Project);
					// A nested session on the agent flow is opened while the default flow session
					// stays open; the step must still have no favorite there, because favorites
					// are keyed per flow.
					FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), agentFlowId, (agentSessionId) =>
					{
						AssertFlowStepFavoriteInfo(agentSessionId, stepCategoriesName, stepName, FavoriteType.None);
					});
				}
				finally
				{
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), flowSessionId, step.StepId, FavoriteType.None);
					AssertFlowStepFavoriteInfo(flowSessionId, stepCategoriesName,stepName, FavoriteType.None);
				}
			});
		}

		[Test, TestCase]
		public void MakeFavoriteStepInAgentFlow()
		{
			var stepCategoriesName = new[] { "Flow Management", "Branching" };
			var stepName = "Branch Step";
			FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), agentFlowId, (agentFlowSessionId) =>
			{
				var step = AssertFlowStepFavoriteInfo(agentFlowSessionId, stepCategoriesName, stepName, FavoriteType.None);
				try
				{
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), agentFlowSessionId, step.StepId, FavoriteType.Project);
					AssertFlowStepFavoriteInfo(agentFlowSessionId, stepCategoriesName, stepName, FavoriteType.Project);
					// Same cross-flow check in the other direction: a favorite set in the agent
					// flow must not appear in the default flow.
					FlowAssertion.OpenFlowEditSession(UserContextHolder.GetCurrent(), defaultFlowId, (defaultFlowSessionId) =>
					{
						AssertFlowStepFavoriteInfo(defaultFlowSessionId, stepCategoriesName, stepName, FavoriteType.None);
					});
				}
				finally
				{
					FavoriteService.Instance.SetFlowStepFavorite(UserContextHolder.GetCurrent(), agentFlowSessionId, step.StepId, FavoriteType.None);
					AssertFlowStepFavoriteInfo(agentFlowSessionId, stepCategoriesName, stepName, FavoriteType.None);
				}
			});
		}
		#endregion

		#region Assertions and Utilities

		private static Favorite[] GetCreateDataStepFavorites()
		{
			// Matches on OverrideName only, so it returns the Create Data records of every flow at
			// once.
			return EntityCache<Favorite>.GetCache().FindAll(f => f.OverrideName == "Create Data");
		}

		/// <summary>
		/// Loads the toolbox tree down the given category path and finds the step by label. It
		/// asserts that the toolbox, the favorites list and FavoritesManager all agree with
		/// expectedType, then returns the node so callers can use its StepId.
		/// </summary>
		private static FlowStepToolboxInformation AssertFlowStepFavoriteInfo(string flowSessionId, string[] categoriesName, string stepName, FavoriteType expectedType)
		{
			// get toolbox tree
			FlowEditService.Instance.GetToolboxCategories(UserContextHolder.GetCurrent(), flowSessionId);
			// For a path such as {"Flow Management", "Iteration"}, the loop runs once with i = 1
			// and loads the children of "Flow Management". Each level is requested by a single
			// name, not by the whole path.
			if (categoriesName?.Length > 1)
			{
				// get only subcategories
				for (int i = 1; i < categoriesName.Length; i++)
				{
					FlowEditService.Instance.GetToolboxCategories(UserContextHolder.GetCurrent(), flowSessionId, categoriesName[i-1]);
				}
			}
			FlowStepToolboxInformation[] nodes =
				FlowEditService.Instance.GetToolboxStepsInformation(UserContextHolder.GetCurrent(), flowSessionId, categoriesName);
			// An empty category fails the test here, rather than surfacing later as a missing
			// step.
			FrameworkUnitTestAssertion.Assert(nodes.Length != 0, "Category " + String.Join('/', categoriesName) + " doesn't contain steps");
			// The first node whose Label equals stepName wins, so duplicate labels in a category
			// resolve to the earliest one.
			FlowStepToolboxInformation toolboxNode = nodes.FirstOrDefault(node => node.Label == stepName);
			if (toolboxNode == null)
			{
				FrameworkUnitTestAssertion.AssertAlways("Step is not found by name: " + stepName);
				return null;
			}

			// Compares the toolbox's reported type first; the branch below then checks the other
			// views against that same type.
			FrameworkUnitTestAssertion.Assert(toolboxNode.FavoriteType == expectedType,
				$"Expected type is {expectedType}, but step has a type: {toolboxNode.FavoriteType}");

			// The flow id comes from the session because the favorite's reference id type depends
			// on both the step and the flow.
			string flowId = BaseEditService<Flow, FlowStep>.GetFlowFromSession(flowSessionId, true).Id;
			var referenceIdType = FavoritesManager.GetReferenceIdTypeForFlowStep(toolboxNode.StepId, flowId);
			var favorite = FavoritesManager.GetFavorite(FavoriteReferenceType.FlowStep, toolboxNode.StepId, referenceIdType);
			var favoriteSteps =
				FlowEditService.Instance.GetToolboxFavoriteSteps(UserContextHolder.GetCurrent(), flowSessionId);
			// A step with no favorite must be unmarked in the tree, absent from the favorites
			// list, and have no FavoritesManager record.
			if (toolboxNode.FavoriteType == FavoriteType.None)
			{
				FrameworkUnitTestAssertion.Assert(!toolboxNode.IsFavorite,
					"Step should not be favorite in toolbox tree");
				FrameworkUnitTestAssertion.Assert(favoriteSteps.All((fav) => fav.StepId != toolboxNode.StepId),
					"step " + stepName + " should not be in Favorites");
				FrameworkUnitTestAssertion.Assert(favorite == null,
					"Step should not be fetched as favorite from FavoritesManager");
			}
			else
			{
				FrameworkUnitTestAssertion.Assert(toolboxNode.IsFavorite,
					"Step should be favorite in toolbox tree");
				FrameworkUnitTestAssertion.Assert(favoriteSteps.Any((fav) => fav.StepId == toolboxNode.StepId),
					"Step " + stepName + " should be in Favorites");
				// The stored record must carry the expected type and the reference id type of this
				// flow, not another flow's.
				FrameworkUnitTestAssertion.Assert(favorite.FavoriteType == expectedType,
					"Step is fetched from FavoritesManager with wrong Favorite Type");
				FrameworkUnitTestAssertion.Assert(favorite.ReferenceIdType == referenceIdType,
					"Favorite has a wrong reference id type");
			}
			return toolboxNode;
		}
		#endregion
	}
}
