/*
 * Declares two hint contracts: a factory that builds hint data from a user context and an untyped
 * application context, and a WCF service that hides one hint, hides all hints, or searches hints.
 * The ServiceKnownType attributes register the three hint context classes with the WCF serializer
 * so they can pass through the service operations.
 */
using Newtonsoft.Json;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Hints.Flow;
using TorveNor.Design.Hints.Report;
using TorveNor.Design.Hints.ReportView;

namespace TorveNor.Design.Hints
{
    /// <summary>
    /// Returns an array of hint data for the user
    /// </summary>
    public interface IHintFactory
    {
        /// <summary>
        /// The application context is typed as object, so each implementation must check and cast
        /// it itself.
        /// </summary>
        AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext);
        bool ExpectMoreHints { get; }
    }

    /// <summary>
    /// The Hints Service
    /// </summary>
    [ServiceContract]
    [ServiceKnownType(typeof(FlowHintContext))]
    [ServiceKnownType(typeof(ReportDesignerHintContext))]
    [ServiceKnownType(typeof(ReportViewHintContext))]
    public interface IHintsService
    {
        [MethodRetrySafe]
        [OperationContract]
        void HideHint(AbstractUserContext context, string hintId);

        [MethodRetrySafe]
        [OperationContract]
        void HideAllHints(AbstractUserContext context);

        [MethodRetrySafe]
        [OperationContract]
        HintsSearchResult GetHints(AbstractUserContext userContext, DataPair hintContext);
    }
}
