/*
 * Runs the Windows shutdown command with /s and /t 0, asking the host to power off with no
 * countdown.
 */
using System.Management;
using TorveNor.Design.Flow;

namespace TorveNor.ServiceLayer.Agent
{
    [EmbeddedElement]
    [AutoRegisterMethodsOnClass(true, "Integration", "Agent", "Power")]
    public class PowerManagementSteps
    {
        [ExcludeMethodOnAutoRegister]
        public static void PowerOff()
        {
            System.Diagnostics.Process.Start("shutdown","/s /t 0");
        }
    }
}
