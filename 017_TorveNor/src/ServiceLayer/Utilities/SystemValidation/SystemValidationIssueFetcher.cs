/*
 * Resolves a validation issue entity by Id from the cached issue list, and registers itself for
 * the SystemValidationIssue type at initialization. An unknown Id yields a named null entity
 * instead of null.
 */
using TorveNor.ServiceLayer.Services.Portal;
using System.Linq;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public class SystemValidationIssueFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, System.Type type)
        {
            
            var result = SystemValidationIssues.GetValidationIssues().FirstOrDefault(i => i.Id == id);
            return (IPlatformEntity)result ?? new NamedNullEntity("Validation Issue Not Found");
        }
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(
                typeof(SystemValidationIssue), this);
        }
    }
}
