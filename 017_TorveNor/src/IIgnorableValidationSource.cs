/*
 * Validation source whose issues can be marked ignored or restored, with the ignored ones kept in
 * an IgnoredValidationList.
 */
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;

namespace TorveNor
{
    public interface IIgnorableValidationSource : IValidationSource
    {
        TorveNor.Design.IgnoredValidationList GetIgnoredValidations();
        void AddIgnoredIssue(ValidationIssue issue);
        void RemoveIgnoredIssue(ValidationIssue issue);
    }
}
