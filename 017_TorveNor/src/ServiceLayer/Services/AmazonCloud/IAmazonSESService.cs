/*
 * WCF contract for sending one email through Amazon SES to to, cc and bcc lists, with an isHTML
 * flag for the body.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AmazonCloud
{
    [System.ServiceModel.ServiceContract]
    public interface IAmazonSESService : IAuthenticatedService
    {
        [System.ServiceModel.OperationContract]
        string SendMessage(AbstractUserContext context, string[] toAddresses, string[] ccAddresses, string[] bccAddresses, string from, string subject, string body, bool isHTML);
    }
}
