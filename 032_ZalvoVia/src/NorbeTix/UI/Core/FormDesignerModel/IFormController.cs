/*
 * Describes the controller of a form at run time. It exposes the posted data pairs, the form's
 * components and root components, and its custom, visibility and data-flow rules. It also holds
 * data-flow timers and the possible outcome names. GetComponents and ConvertEvents can be scoped
 * by a controller component item id, and GetValidationIssues collects issues per component for a
 * surface.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components.Page;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using ZalvoVia.Mvc.Host.Helpers;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IFormController
    {
        DataPair[] FormCollection { get; set; }

        IEnumerable<SilverFormComponentBase> GetComponents(string controllerComponentItemId = null);

        string[] PossibleOutcomeNames { get; }

        FormCustomRule[] CustomRules { get; }
        FormVisibilityRule[] VisibilityRules { get; }
        FormDataFlow[] DataFlows { get; }

        Dictionary<IFormComponent, object> RootComponents { get; }

        SilverFormEvent[] ConvertEvents(SilverFormEvent[] events, string controllerComponentItemId);

        List<DataFlowTimerFacade> DataFlowTimers { get; }
        Dictionary<SilverFormComponentBase, ValidationIssue[]> GetValidationIssues(BaseFormRunSurface surface); //runtime

    }
}
