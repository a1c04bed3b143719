/*
 * WCF contract with a single operation. It returns ChartSettings for the caller's user context and
 * takes no other input.
 */
using System.ServiceModel;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.ServiceLayer.Utilities;

 namespace TorveNor.Design.Report.Chart
{
    [ServiceContract]
    public interface IChartSettingsService
    {
        [OperationContract]
        ChartSettings GetChartSettings(AbstractUserContext context);
    }
}
