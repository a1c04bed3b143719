using TorveNor.Design.Properties;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.ServiceModel;

namespace TorveNor.Design.Charts
{
    /// <summary>
    /// WCF contract for chart configuration and data; every operation takes the caller's user
    /// context first.
    /// </summary>
    [ServiceContract]
    public interface IChartService
    {
        /// <summary>
        /// The designerSessionId default of an empty string lets callers outside a designer session
        /// omit it.
        /// </summary>
        [OperationContract]
        ChartConfiguration GetConfiguration(AbstractUserContext userContext, string chartId, string pageId, string designerSessionId = "");

        [OperationContract]
        void SetConfiguration(AbstractUserContext userContext, string chartId, ChartConfiguration config);

        [OperationContract]
        ChartRenderData[] GetRawData(AbstractUserContext userContext, string chartId, string pageId, string folderId);

        /// <summary>
        /// The order here is pageId before chartId, unlike GetRawData; positional callers must
        /// match it.
        /// </summary>
        [OperationContract]
        ChartRenderData[] GetFilteredData(AbstractUserContext userContext, string pageId, string chartId, string folderId, DataPair[] personalization, string[] path = null, string designerSessionId = "");

        /// <summary>
        /// Passing null personalization or an empty designerSessionId means no personalization and
        /// no designer session.
        /// </summary>
        [OperationContract]
        ChartModel GetFullModel(AbstractUserContext userContext, string chartId, string pageId, string folderId, DataPair[] personalization = null, string designerSessionId = "");

        /// <summary>
        /// Builds the model from a chart part object directly, not from a chart id.
        /// </summary>
        [OperationContract]
        ChartModel GetFullModelInternal(AbstractUserContext userContext, string pageId, Welnotec.Components.Page.Charts.ChartPart part, string folderId = "", DataPair[] personalization = null, string designerSessionId = "");

        /// <summary>
        /// forAll marks whether the edited configuration applies to all users rather than only the
        /// caller.
        /// </summary>
        [OperationContract]
        ChartConfiguration UpdateConfiguration(AbstractUserContext userContext, string chartId, string configContextId, bool forAll = false);

        /// <summary>
        /// Applies the data filter edit context to the chart's data sources; forAll has the same
        /// scope meaning as in UpdateConfiguration.
        /// </summary>
        [OperationContract]
        ChartRenderData[] UpdateDataSourceControls(AbstractUserContext userContext, string chartId, string dataFilterContextId, bool forAll = false);

        /// <summary>
        /// Discards the configuration held in the edit context and returns the reset configuration.
        /// </summary>
        [OperationContract]
        ChartConfiguration ResetConfiguration(AbstractUserContext userContext, string chartId, string configContextId);

        /// <summary>
        /// Data-source counterpart of ResetConfiguration for the given filter edit context.
        /// </summary>
        [OperationContract]
        ChartRenderData[] RestDataSourceControls(AbstractUserContext userContext, string chartId, string dataFilterContextId);

        /// <summary>
        /// Gets the edit context string for a given Chart Definition. The outcome of the returned edit context effects how the data source
        /// information returned from GetRawData() and GetFullModel().
        /// </summary>
        [OperationContract]
        string GetEditContext(AbstractUserContext userContext, string id, string folderId, DataPair[] personalization);

        /// <summary>
        /// Gets edit context string for a given Chart Definition. The outcome of the returned edit context effects how the standard
        /// configuration (i.e. the one that doesn't apply to any data source type customization) is returned from GetConfiguration().
        /// </summary>
        [OperationContract]
        string GetConfigEditContext(AbstractUserContext userContext, string id, string pageId, string folderId, DataPair[] personalization);

        /// <summary>
        /// Gets edit context string for a given Chart Definition. The outcome of the returned edit context effects how a configuration meant
        /// for a specific data source type (via a configuration override * via usually a switch statement given the data's specific type) is
        /// determined (and thus returned from GetData() also)
        /// </summary>
        [OperationContract]
        string GetDataEditContext(AbstractUserContext userContext, string id, string pageId, string folderId, DataPair[] personalization);

        /// <summary>
        /// Ends a filter edit; editCompleteType tells the service how the edit finished.
        /// </summary>
        [OperationContract]
        void FilterEditComplete(AbstractUserContext userContext, string chartId, string pageId, string editingContextId, EditCompleteType editCompleteType);

        /// <summary>
        /// groupOverX and takeFirstCount limit how many data points come back; colorsForLabels maps
        /// a label to its colour.
        /// </summary>
        [OperationContract]
        ChartRenderData[] GetReportPartChartData(AbstractUserContext userContext, string reportContextId, bool useMatrixAsSource, SubCalcFieldDefinition[] fieldsDefinitions,
            string[] path, int groupOverX, Dictionary<string, string> colorsForLabels, ChartSorting sorting, int takeFirstCount);

        /// <summary>
        /// This must accept a parameter of the type of subclassing ConfigurationEditContext that the ConfigurationEditor (or ChartEditor) returns from 
        /// «GetEditContext». It's possible that it gets doesn't in the event the ChartEditor or ConfigurationEditor are used independently. This call is
        /// done by ChartEditors when they're complete.
        /// 
        /// The chartId, pageId, and PersonalizationUserScope are all from what comes back from the IEditWindowService.OpenNewExpressionEditWindow().
        /// </summary>
        [OperationContract]
        void ConfigurationEditComplete(AbstractUserContext userContext, string editingContextId, EditCompleteType editCompleteType,
            string chartId, string pageId, Page.Personalization.PersonalizationUserScope userScope);

        /// <summary>
        /// Resets the given personalization and returns the personalizations stored after the
        /// reset.
        /// </summary>
        [OperationContract]
        Page.Personalization.Personalization[] ResetAndLoadChartPersonalization(AbstractUserContext userContext, Page.Personalization.Personalization personalization);
    }
}
