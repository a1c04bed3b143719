/*
 * Builds the action list for the help-center tools entity. It always adds a global debugger action
 * and a profiler link that opens in a new window. It adds a stop action only while global
 * debugging is on. The description and the short name are fixed values.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.HelpCenter
{
    public class HelpCenterTools: IPlatformEntity
    {
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new();
            actions.Add(new ShowGlobalDebuggerAction(false, string.Empty));
            // DebugDataStorage.GlobalDebugging decides whether the stop action is offered, so the
            // returned array has either two or three entries.
            if (DebugDataStorage.GlobalDebugging) 
            {
                actions.Add(new SimpleAction("Stop Global Debugger", string.Empty, () => DebugDataService.Instance.TurnOffGlobalDebugging(UserContextHolder.GetCurrent())));
            }
            // The profiler link is navigation to the folder in Constants.PROFILER_FOLDER_ID, and
            // it is set to open in a new window.
            actions.Add(new NavigateToFolderAction("Show Profiler", "Redirects to profiler page.", string.Empty, Constants.PROFILER_FOLDER_ID) { NavigationType = TorveNor.ServiceLayer.Actions.Common.NavigateType.NewWindow });
            return actions.ToArray();
        }

        public string GetEntityDescription()
        {
            return "Help Center Tools";
        }

        public string GetEntityShortName()
        {
            return GetType().Name;
        }
    }
}
