using TorveNor.Utilities.SecurityCryptography;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;
using System.Xml.Serialization;
using TorveNor.Utilities.Xml;
using System.Security;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.Utilities;
using TorveNor.ServiceLayer.DataAccess;
using TorveNor.ServiceLayer.Services.Memory;
using TorveNor.ServiceLayer.Services.Distribution;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Data;
using TorveNor.ServiceLayer.Services.Security;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// Agent steps to include as part of a configured agent flow, steps to execute directly on an agent endpoint, execution
    /// will route to said steps.
    /// </summary>
    [EmbeddedElement]
    [AutoRegisterMethodsOnClass(true, "Integration", "Agent", "Power")]
    public class PowerManagementSteps
    {
        /// <summary>
        /// Performs a local shutdown
        /// </summary>
        public static void PowerOff() {
            // Runs the Windows shutdown command on the machine where this step executes. The /s
            // option shuts the machine down, and /t 0 removes the delay, so there is no window to
            // cancel. The call returns once the process starts, not when shutdown finishes.
            System.Diagnostics.Process.Start("shutdown","/s /t 0");
        }
    }
    
}
