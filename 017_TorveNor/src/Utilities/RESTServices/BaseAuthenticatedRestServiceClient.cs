/*
 * Client-side calls for the authenticated service. Each method builds a URL from the inherited
 * base URL plus a fixed path, packs its arguments as named parameters and passes both to
 * RestServiceHelper.Call, typed to the context object it expects back. No state is kept between
 * calls apart from the base URL.
 */
using System.Collections.Generic;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using System.ServiceModel;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.Utilities.RESTServices
{
    public class BaseAuthenticatedRestServiceClient : BaseRestService, IAuthenticatedService
    {

        /// <summary>
        /// The URL is handed to the base class unchanged, and ServiceBaseUrl in the methods below
        /// is read from there.
        /// </summary>
        public BaseAuthenticatedRestServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        #region IAuthenticatedService Members


        public SessionUserContext GetSessionUserContext(string userId, string password)
        {
            string url = ServiceBaseUrl + "/API/AuthenticatedService/JS/GetSessionUserContext";
            List<RestParameter> parameters = new List<RestParameter>();
            // The parameter names are sent as written, so they must match the names the service
            // reads.
            parameters.Add(new RestParameter("userId", userId));
            parameters.Add(new RestParameter("password", password));

            return RestServiceHelper.Call<SessionUserContext>(url, parameters.ToArray());
        }

        public PasswordCredentialsUserContext GetPasswordUserContext(string userId, string password)
        {

            string url = ServiceBaseUrl + "/API/AuthenticatedService/JS/GetPasswordUserContext";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userId", userId));
            parameters.Add(new RestParameter("password", password));
            return RestServiceHelper.Call<PasswordCredentialsUserContext>(url, parameters.ToArray());

        }

        public GuestUserContext GetGuestUserContext()
        {
            string url = ServiceBaseUrl + "/API/AuthenticatedService/JS/GetGuestUserContext";
            // A guest needs no credentials, so an empty parameter array is sent.
            List<RestParameter> parameters = new List<RestParameter>();
            return RestServiceHelper.Call<GuestUserContext>(url, parameters.ToArray());
        }
        #endregion IAuthenticatedService Members
        public void Initialize()
        {

        }
    }
}
