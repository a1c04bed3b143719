/*
 * Folder behavior for one Python script project: it keeps only the proposed actions in the Manage
 * category and adds one action that creates a new PythonScript entity in the folder.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Collections.Generic;

namespace Decisions.Python
{
  public class PythonProjectFolder : DefaultFolderBehavior, ISystemFolderBehavior
  {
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
      actions.Add(new AddEntityAction(typeof(PythonScript), "Add Script", "", "Add Python Script"));
      return actions.ToArray();
    }
  }
}
