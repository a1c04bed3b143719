/*
 * Folder behavior for the root folder holding Python script projects. Initialize creates that
 * folder under a fixed id if it is missing, then registers PythonStepsFactory so projects appear
 * in the flow toolbox. The folder's actions are its Manage actions plus one that asks for a name
 * and creates a subfolder with PythonProjectFolder behavior.
 */
using Decisions.Python;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using static TorveNor.Design.Flow.Service.FlowEditService;

namespace Decisions.Python
{
  public class PythonProjectsFolder : SystemFolderBehavior, IInitializable
  {
    /// <summary>
    /// Fixed entity id of the root folder. PythonStepsFactory lists its subfolders as projects.
    /// </summary>
    public static readonly string PYTHON_FOLDER_ID = "PYTHON_FOLDER";

    public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
    {
      var actions = new List<BaseActionType>();
      foreach (var action in proposedActions)
      {
        if (action.Category == "Manage")
        {
          actions.Add(action);
        }
      }

      actions.Add(new GetStringAction("Add Script Project", "", AddScriptProject, "Add Script Project", "Name", "", GetTextType.ShortText) { OkActionName = "SAVE", CancelActionName = null });
      return actions.ToArray();
    }

    /// <summary>
    /// Callback for the name prompt: answer is the typed name and entityID is the folder the action
    /// ran on, which becomes the parent.
    /// </summary>
    private void AddScriptProject(AbstractUserContext userContext, string entityID, string answer)
    {
      FolderService.Instance.CreateSubFolder(userContext, null, answer, typeof(PythonProjectFolder).FullName, entityID);
    }

    public void Initialize()
    {
      var orm = new ORM<Folder>();
      bool exists = orm.Exists(PYTHON_FOLDER_ID);
      if (!exists)
      {
        var userContext = new SystemUserContext();
        FolderService.Instance.CreateSubFolder(userContext, PYTHON_FOLDER_ID, "Python Script Projects", typeof(PythonProjectsFolder).FullName, "INTEGRATIONS FOLDER");
      }
      // Registration happens on every Initialize, whether or not the folder was just created.
      RegisterModuleBasedFlowStepFactory(new PythonStepsFactory());
    }
  }
}
