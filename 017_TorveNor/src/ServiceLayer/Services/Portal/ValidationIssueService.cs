/*
 * Returns the current system validation issues to a registered user, passing false to
 * SystemValidationIssues.GetValidationIssues and returning its array unchanged.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Utilities.SystemValidation;

namespace TorveNor.ServiceLayer.Services.Portal 
{ 
    [RegisterUser]
    [AutoRegisterService("ValidationIssueService", typeof(IValidationIssueService))]
    public class ValidationIssueService : IValidationIssueService
    {
        public SystemValidationIssue[] GetValidationIssues(AbstractUserContext userContext)
        {
            return SystemValidationIssues.GetValidationIssues(false);
        }
    }
}
