/*
 * Supplies system validation issues as an enumerable sequence.
 */
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    public interface ISystemValidationSource
    {
        IEnumerable<SystemValidationIssue> GetIssues();
    }
}
