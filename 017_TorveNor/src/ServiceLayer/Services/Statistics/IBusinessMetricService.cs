/*
 * Defines a WCF contract that returns business metric data within a ReportDateRange, found either
 * by category, subcategory and name or by metric id. It also returns display data pairs for
 * business model or form business model execution data. ExecutionStatisticType, declared
 * alongside, numbers Rule, Flow and RuleSet 0 to 2.
 */
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.ServiceLayer.Services.Statistics
{
    [ServiceContract]
    public interface IBusinessMetricService
    {
        [OperationContract]
        BusinessMetricData GetBusinessMetricData(AbstractUserContext userContext, string category, string subCategory, string metricName, ReportDateRange dateRange);

        [OperationContract]
        BusinessMetricData GetBusinessMetricDataById(AbstractUserContext userContext, string metricId, ReportDateRange dateRange);

        [OperationContract]
        DataPair[] GetBusinessModelDisplayData(AbstractUserContext userContext, BusinessModelExecutionData executionData);

        [OperationContract]
        DataPair[] GetFormBusinessModelDisplayData(AbstractUserContext userContext, FormBusinessModelExecutionData executionData);

    }
    public enum ExecutionStatisticType
    {
        Rule,
        Flow,
        RuleSet
    }
}
