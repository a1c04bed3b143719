/*
 * Exposes the account details behind a repository session in two forms: a registered service that
 * reads them from the user context locally, and a REST client that asks a remote instance for the
 * same data. Both return a RepositoryAccount carrying only email address, first name and last
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository;
using TorveNor.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client
{
    #region Client Service
    [AutoRegisterService("RepositoryClientSSOService", typeof(IRepositoryClientSSOService))]
    public class RepositoryClientSSOService : IRepositoryClientSSOService
    {
        /// <summary>
        /// Returns the account details of the user behind the given user context.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        public RepositoryAccount GetActiveSessionAccount(RepositoryClientSSOUserContext userContext)
        {
            var account = new RepositoryAccount();
            // The account already attached to the context is preferred; GetAccount is called only
            // when that is null.
            var acc = userContext.Account ?? userContext.GetAccount();
            account.EmailAddress = acc.EmailAddress;
            account.FirstName = acc.FirstName;
            account.LastName = acc.LastName;
            return account;
        }
    }

    /// <summary>
    /// the client will been implemented with the call back with the appstorage session. 
    /// </summary>
    public class RepositoryClientSSOServiceClient : BaseRestService, IRepositoryClientSSOService
    {
        public RepositoryClientSSOServiceClient(string baseUrlWithInstanceName)
            : base(baseUrlWithInstanceName)
        { }


        #region IRepositoryClientSSOService Members

        public RepositoryAccount GetActiveSessionAccount(RepositoryClientSSOUserContext userContext)
        {
            
            // The URL is built by appending the fixed API path to ServiceBaseUrl.
            string serviceUrl = ServiceBaseUrl + "/API/RepositoryClientSSOService/JS/GetActiveSessionAccount";

            List<RestParameter> pars = new List<RestParameter>();
            // The whole user context is sent as one parameter named userContext, matching the
            // server method's parameter name.
            pars.Add(new RestParameter("userContext", userContext));
            return RestServiceHelper.Call<RepositoryAccount>(serviceUrl, pars.ToArray());
        }


        #endregion
    }
    #endregion

    #region Service Object

    /// <summary>
    /// Only these three members are marked for serialization, so no other account data travels
    /// between instances.
    /// </summary>
    [DataContract]
    public class RepositoryAccount
    {
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
    }

    #endregion
}
