/*
 * WCF contract that returns user contexts: a session context or a password-credentials context
 * from a user id and password, or a guest context that takes no arguments.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
	[ServiceContract]
	public interface IAuthenticatedService
	{		
		[OperationContract]
		SessionUserContext GetSessionUserContext(string userId, string password);

		[OperationContract]
		PasswordCredentialsUserContext GetPasswordUserContext(string userId, string password);

        [OperationContract]
        GuestUserContext GetGuestUserContext();

    }
}
