/*
 * Offers one method that passes a user email to ServerConfigurationClient and returns the running
 * user instances it reports.
 */
using Decisions.DesignerRepository.Client.Actions;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Flow.CoreSteps.MultiTenant
{
    [AutoRegisterMethodsOnClass(true, "Integration/Multi Tenant")]
    public class MultiTenantSteps
    {
        public string[] GetRunningInstancesForUser(string userEmail)
        {
            return ServerConfigurationClient.GetRunningUserInstances(userEmail);
        }
    }
}
