/*
 * Lets a component report runtime validation issues for its child components on a run surface,
 * with one array per child.
 */
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IChildrenRuntimeValidationProvider
    {
        Dictionary<SilverFormComponentBase, ValidationIssue[]> GetChildrenRuntimeValidationIssues(BaseFormRunSurface surface);
    }
}
