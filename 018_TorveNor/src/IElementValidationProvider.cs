/*
 * Two validation contracts: one checks an object passed in, the other reports its own issues.
 */
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor
{
    public interface IValidationProvider
    {
        ValidationIssue[] GetValidationIssues(object o);
    }

    public interface IValidationSource
    {
        ValidationIssue[] GetValidationIssues();
    }
}
