/*
 * Defines an authenticated WCF contract for support work. It sends support data, reads file system
 * and database health, and simulates, cancels or checks a health check outage. It also submits
 * support chat tickets, runs command or SQL query flows and uploads files for a chat channel.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Extensions;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.ServiceLayer.Services.Support
{
    [ServiceContract]
	public interface ISupportService : IAuthenticatedService
	{
        [OperationContract]
        void SendSupportData();


        [OperationContract]
        void SendSupportDataWithSpecificInfo(string specificInfo);

        [OperationContract]
        FSHealthCheckData GetFSHealth();

        [OperationContract]
        DatabaseHealthCheckData GetDBHealth();

        /// <summary>
        /// This is the only operation in the contract that takes a user context.
        /// </summary>
        [OperationContract]
        void SimulateOutageOnHealthCheckPage(AbstractUserContext userContext, int seconds);

        [OperationContract]
        void CancelSimulatedOutageOnHealthCheck();

        [OperationContract]
        bool IsSimulatedOutageActive();

        [OperationContract]
        bool SubmitSupportTicket(SupportChatTicket supportChatTicket);

        [OperationContract]
        DataPair[] RunCommandFlow(string command, string channelId);

        [OperationContract]
        void UploadFileToChat(string channelId, FileData file);

        [OperationContract]
        DataPair[] RunSQLQueryFlow(string query, string channelId);
    }
}
