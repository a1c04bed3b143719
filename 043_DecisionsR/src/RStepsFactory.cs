/*
 * Supplies R script steps to the flow editor toolbox as the tree Integration, then R, then one
 * node per project folder under the R root folder, then one entry per script in that project. Each
 * entry's id is the prefix followed by the script's RScriptId. CreateStep strips the prefix and
 * builds an ExecuteRScriptStep, which loads the script by that id. Search and favorites always
 * return empty arrays.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace Decisions.R
{
	public class RStepsFactory : BaseFlowEntityFactory
	{
		const string STEP_ID_PREFIX = "RYSCRIPT:";
		const string NODE_NAME = "R";

		public override string[] GetRootCategories(string flowId, string folderId)
		{
			return new[] { "Integration" };
		}

		public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
		{
			// Path depth decides the level: one node lists "R", two list project names, and
			// anything else has no subcategories.
			if (nodes.Length == 1 && nodes[0] == "Integration")
			{
				return new[] { NODE_NAME };
			}
			if (nodes.Length == 2 && nodes[0] == "Integration" && nodes[1] == NODE_NAME)
			{
				var subFolders = FolderService.Instance.GetSubFolders(new SystemUserContext(), RProjectsFolder.R_FOLDER_ID);
				if (subFolders != null)
				{
					// Project nodes use folder names, which GetStepsInformation later matches
					// against nodes[2].
					return subFolders.Select(f => f.EntityName).ToArray();
				}
			}
			return new string[0];
		}

		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
		{
			var subFolders = FolderService.Instance.GetSubFolders(new SystemUserContext(), RProjectsFolder.R_FOLDER_ID);
			if (nodes.Length == 3 && nodes[0] == "Integration" && nodes[1] == NODE_NAME)
			{
				if (subFolders != null)
				{
					// When several projects share a name, only the first match is listed.
					Folder mySubFolder = subFolders.FirstOrDefault(f => f.EntityName == nodes[2]);
					if (mySubFolder != null)
					{
						RScript[] scripts = mySubFolder.GetEntitiesOfType<RScript>();
						if (scripts != null)
						{
							return scripts.Select(s => new FlowStepToolboxInformation(s.EntityName, new string[] { }, $"{STEP_ID_PREFIX}{s.RScriptId}")).ToArray();
						}
					}
				}
			}
			return new FlowStepToolboxInformation[] { };
		}

		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
		{
			// Returns null for ids without the prefix so other factories can handle them; for
			// example "RYSCRIPT:abc" becomes a step for script "abc".
			if (stepId.StartsWith(STEP_ID_PREFIX))
			{
				stepId = stepId.Replace(STEP_ID_PREFIX, "");
				return new ExecuteRScriptStep(stepId);
			}
			return null;
		}

		public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
		{
			return new FlowStepToolboxInformation[] { };
		}

		public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
		{
			return new FlowStepToolboxInformation[] { };
		}
	}
}
