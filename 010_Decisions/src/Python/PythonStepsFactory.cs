/*
 * Supplies flow toolbox entries for stored Python scripts and builds the matching steps. The tree
 * runs Integration, then Python, then one node per project subfolder of the root Python folder.
 * Each script in a project becomes an entry whose id is PYSCRIPT: followed by the script id.
 * CreateStep reverses this: it strips the prefix and builds an ExecutePythonScriptStep, which
 * loads the script by that id. Search and favorites return nothing.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace Decisions.Python
{
   public class PythonStepsFactory : BaseFlowEntityFactory
  {
    /// <summary>
    /// Marks step ids owned by this factory; CreateStep returns null for any id that does not start
    /// with it.
    /// </summary>
    private const string STEP_ID_PREFIX = "PYSCRIPT:";

    public override string[] GetRootCategories(string flowId, string folderId)
    {
      return new string[] { "Integration" };
    }

    public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
    {
      // For example, [Integration] yields [Python], [Integration, Python] yields the project
      // folder names, and any other path yields an empty array.
      if (nodes.Length == 1 && nodes[0] == "Integration")
      {
        return new[] { "Python" };
      }
      else if (nodes.Length == 2 && nodes[0] == "Integration" && nodes[1] == "Python")
      {
        var projectFolders = FolderService.Instance.GetSubFolders(new SystemUserContext(), PythonProjectsFolder.PYTHON_FOLDER_ID);
        if (projectFolders != null)
        {
          return projectFolders.Select(f => f.EntityName).ToArray();
        }
      }

      return new string[0];
    }

    public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
    {
      // The folder query runs before the node check, so it runs on every call, including ones that
      // return empty.
      var projectFolders = FolderService.Instance.GetSubFolders(new SystemUserContext(), PythonProjectsFolder.PYTHON_FOLDER_ID);

      if (nodes.Length == 3 && nodes[0] == "Integration" && nodes[1] == "Python" && projectFolders != null)
      {
        // Projects are matched by display name, so when two folders share a name only the first
        // one's scripts are listed.
        var pythonProjectFolder = projectFolders.FirstOrDefault(f => f.EntityName == nodes[2]);
        if (pythonProjectFolder != null)
        {
          var scripts = pythonProjectFolder.GetEntitiesOfType<PythonScript>();
          if (scripts != null)
          {
            return scripts.Select(s => new FlowStepToolboxInformation(s.EntityName, new string[0], STEP_ID_PREFIX + s.PythonScriptId)).ToArray();
          }
        }
      }

      return new FlowStepToolboxInformation[0];
    }

    public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
    {
      if (stepId.StartsWith(STEP_ID_PREFIX))
      {
        // Replace removes every occurrence of the prefix, not just the leading one; for example,
        // PYSCRIPT:42 becomes 42.
        stepId = stepId.Replace(STEP_ID_PREFIX, "");
        return new ExecutePythonScriptStep(stepId);
      }
      else
        return null;
    }

    public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
    {
      return new FlowStepToolboxInformation[0];
    }

    public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
    {
      return new FlowStepToolboxInformation[0];
    }
  }
}
