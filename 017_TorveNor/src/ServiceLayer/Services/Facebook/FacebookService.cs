/*
 * Builds the OAuth 2 authorization and token request URIs for Facebook from the stored
 * FacebookSettings, exchanges an authorization code for an access token, and reads a user profile
 * from the Graph API with that token. The calls run in order: GetAuthorizationUri sends the user
 * to the dialog, ProcessAuthorizationResponse wraps the redirect query, GetAccessToken trades the
 * returned code for a token, and GetUser uses that token. Both URI builders fetch the client id
 * and secret through ModuleSettingsAccessor each time they run.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.OAuth.OAuth2;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.Facebook.GraphApi;

namespace TorveNor.ServiceLayer.Services.Facebook
{
	[ExcludeFromFlowStepFactory]
	[AutoRegisterService("FacebookService", typeof(IFacebookService))]
	[RecordReplay]
	[HoldEvents]
	public class FacebookService : AuthenticatedService, IFacebookService
	{
		#region Constants

		/// <summary>
		/// Graph API path segment passed by GetUser(accessToken), so the request resolves to the
		/// user who owns the token.
		/// </summary>
		public const string ActiveUserIdentifier = "me";

		#endregion

		#region Public Methods

		public Uri GetAuthorizationUri(string redirectUrl, FacebookPermission scope, string state)
		{
            FacebookSettings settings = ModuleSettingsAccessor<FacebookSettings>.GetSettings();

			StringBuilder query = new StringBuilder("?");

			// client_id
			query.Append("client_id=");
			query.Append(HttpUtility.UrlEncode(settings.ClientId));
			query.Append("&");

			// redirect_uri
			query.Append("redirect_uri=");
			query.Append(HttpUtility.UrlEncode(redirectUrl));
			// Scope is optional: a zero permission value makes GetScope return null, and the scope
			// parameter is then left out entirely rather than sent empty.
			string scopeString = GetScope(scope);
			if (!string.IsNullOrWhiteSpace(scopeString))
			{
				query.Append("&");
				query.Append("scope="); 
				query.Append(scopeString);
			}
			if (!string.IsNullOrWhiteSpace(state))
			{
				query.Append("&");
				query.Append("state=");
				// State is escaped with Uri.EscapeDataString, which encodes a space as %20,
				// whereas HttpUtility.UrlEncode above encodes it as '+'.
				query.Append(Uri.EscapeDataString(state));
			}
            // AuthorizationEndPoint carries no query of its own, so the builder's leading '?'
            // starts the query string.
            return new Uri(settings.AuthorizationEndPoint + query.ToString());
		}

		/// <summary>
		/// For a flags enum, ToString joins the set member names with ", ", so a value of two flags
		/// reads "A, B" and is returned as "A,B". A value of zero returns null.
		/// </summary>
		protected string GetScope(FacebookPermission scope)
		{
			if((UInt64)scope == 0)
			{
				return null;
			}
			return scope.ToString().Replace(", ", ",");
		}

		public OAuth2AuthorizationResponse ProcessAuthorizationResponse(Uri responseUri)
		{
			// Only the query component of the redirect URI is handed to
			// OAuth2AuthorizationResponse.
			return new OAuth2AuthorizationResponse(responseUri.Query);
		}

		/// <summary>
		/// Unlike the authorization URI, client_id, redirect_uri, client_secret and code are always
		/// present here, and only state is optional.
		/// </summary>
		public Uri GetTokenUri(string redirectUrl, string authorizationCode, string state)
        {
            FacebookSettings settings = ModuleSettingsAccessor<FacebookSettings>.GetSettings();
			
			StringBuilder query = new StringBuilder("?");

			// client_id
			query.Append("client_id=");
			query.Append(HttpUtility.UrlEncode(settings.ClientId));
			query.Append("&");

			// redirect_uri
			query.Append("redirect_uri=");
			query.Append(HttpUtility.UrlEncode(redirectUrl));
			query.Append("&");

			// client_secret
			query.Append("client_secret=");
			query.Append(HttpUtility.UrlEncode(settings.ClientSecret));
			query.Append("&");

			// authorization_code
			query.Append("code=");
			query.Append(HttpUtility.UrlEncode(authorizationCode));

			if (!string.IsNullOrWhiteSpace(state))
			{
				query.Append("&");
				query.Append("state=");
				query.Append(Uri.EscapeDataString(state));
			}

			return new Uri(settings.TokenEndPoint + query.ToString());
		}

		/// <summary>
		/// Makes a blocking GET on the token URI and reads the body as a form-encoded string rather
		/// than JSON. Token is null if access_token is absent. Exprires is set only when expires
		/// parses as an int; for example, expires=5183 gives now plus 5183 seconds. A non-success
		/// HTTP status surfaces as a WebException from DownloadString.
		/// </summary>
		public OAuth2TokenResponse GetAccessToken(string redirectUri, string authorizaitonCode, string state)
		{
			using (WebClient client = new WebClient())
			{
				string accessTokenResponse = client.DownloadString(GetTokenUri(redirectUri, authorizaitonCode, state).OriginalString);
				System.Collections.Specialized.NameValueCollection qscoll = HttpUtility.ParseQueryString(accessTokenResponse);
				OAuth2TokenResponse response = new OAuth2TokenResponse()
				{
					Token = qscoll["access_token"],
				};
				int expTime;
				if (int.TryParse(qscoll["expires"], out expTime))
				{
					response.Exprires = DateUtilities.Now().AddSeconds(expTime);
				}
				return response;
			}
		}

		#endregion

		#region public methods
		
		public User GetUser(string accessToken)
		{
			return GetUser(ActiveUserIdentifier, accessToken);
		}

		/// <summary>
		/// Fetches the Graph object for identifier and maps its JSON onto User. Fields missing from
		/// the response stay null.
		/// </summary>
		public User GetUser(string identifier, string accessToken)
		{
			string queryResult = GetGraphApiResult(identifier, accessToken);
			User user = GraphApiUtilities.DeserializeJson<User>(queryResult);
			return user;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Makes a blocking GET and returns the raw JSON body. string.Format places identifier and
		/// accessToken into the URL exactly as given.
		/// </summary>
		private string GetGraphApiResult(string identifier, string accessToken)
		{
			using (WebClient wc = new WebClient())
			{
				string graphSite = string.Format("https://graph.facebook.com/{0}?access_token={1}", identifier, accessToken);
				return wc.DownloadString(graphSite);
			}
		}

		#endregion
	}
}
