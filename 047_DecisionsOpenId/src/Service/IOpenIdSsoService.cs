/*
 * WCF service contract for OpenID sign-in. It starts an authorization request, turns the
 * provider's response into a platform session, creates accounts and builds retry and logout URLs.
 * It also lets secondary instances route provider responses through the primary server.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ServiceModel;

namespace Decisions.OpenId.Service
{
    [ServiceContract]
    public interface IOpenIdSsoService
    {
        /// <summary>
        /// Returns the provider login URL for a newly registered request.
        /// </summary>
        [OperationContract]
        String RegisterNewAuthRequest(AbstractUserContext userContext);

        /// <summary>
        /// Returns the new session id for a matched, valid response.
        /// </summary>
        [OperationContract]
        String GetSessionFromAuthResponse(AbstractUserContext userContext, String authResponse);

        /// <summary>
        /// Called to check if OpenID is enabled for login.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        bool IsOpenIdEnabled(AbstractUserContext userContext);

        /// <summary>
        /// Creates a new account based on the primary identity provider
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        [OperationContract]
        String CreateOpenIdAccountForPrimaryIdP(AbstractUserContext userContext, String email);

        /// <summary>
        /// Returns a forced-login URL, or null when no retry applies.
        /// </summary>
        [OperationContract]
        String GetRetryUrlFromAuthError(AbstractUserContext userContext, String authError);

        /// <summary>
        /// Returns the provider logout URL, or null.
        /// </summary>
        [OperationContract]
        String GetEndSessionEndpointUrl(AbstractUserContext userContext, String sessionId);

        /// <summary>
        /// Records which instance issued a given state.
        /// </summary>
        [OperationContract]
        void RegisterInstanceAuthRequest(AbstractUserContext userContext, string instanceName, string requestState);

        /// <summary>
        /// Returns the instance recorded for the response's state.
        /// </summary>
        [OperationContract]
        String GetInstanceNameFromAuthResponse(AbstractUserContext userContext, String authResponse);
    }
}
