/*
 * Builds ExchangeService clients from an ExchangeServerDefinition and provides a helper that
 * resets properties whose getters throw. GetExchangeService is the one place that chooses
 * credentials and endpoint, and both the flow steps and the subscription code call it.
 */
using Decisions.OAuth;
using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;

namespace Decisions.Exchange
{
    public class Utilities
    {
        static Log log = new Log("Exchange Web Services");

        internal static Dictionary<ExchangeServerDefinition, ExchangeService> serviceCache = new Dictionary<ExchangeServerDefinition, ExchangeService>();

        /// <summary>
        /// Return an exchange service for the given definition.
        /// </summary>
        public static ExchangeService GetExchangeService(ExchangeServerDefinition def)
        {
            if (serviceCache.ContainsKey(def))
                return serviceCache[def];

            // The version string must name an ExchangeVersion member; Enum.Parse throws on null or
            // unknown names before any credential is set.
            ExchangeService service = new ExchangeService((ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), def.ExchangeServerVersion));

            //IF THE DEFINITION DOESN'T USE AN OAUTH TOKEN, USE THE USER NAME AND PASSWORD
            if (string.IsNullOrEmpty(def.OAuthTokenId))
                service.Credentials = new WebCredentials(def.UserName, def.Password);
            else
            {
                // With a token ID, the token stored under that ID is loaded and its TokenData
                // becomes the OAuth credential. An unknown ID throws ArgumentException rather than
                // returning a service without credentials.
                var orm = new ORM<OAuthToken>();
                var token = orm.Fetch(def.OAuthTokenId);
                if (token == null)
                    throw new ArgumentException($"Unknown OAuth Token {def.OAuthTokenId}");
                service.Credentials = new OAuthCredentials(token.TokenData);
            }
            //IF THE DEFINITION DOESN'T SPECIFY A SPECIFIC URL, USE AUTODISCOVER
            if (!string.IsNullOrEmpty(def.ExchangeServerURL))
                service.Url = new Uri(def.ExchangeServerURL);
            else
            {
                // Without a URL, autodiscover starts from the UserName email address. It makes
                // network calls and follows a redirect only when RedirectionUrlValidationCallback
                // accepts it.
                log.Debug($"Autodiscovering Exchange URL for {def.UserName}.");
                //USE DEFINITION USERNAME CREDENTIAL
                service.AutodiscoverUrl(def.UserName, RedirectionUrlValidationCallback);
            }
            return service;
        }

        /// <summary>
        /// Accepts an autodiscover redirect only when its scheme is https; an http address, for
        /// example, returns false. A malformed string makes new Uri throw.
        /// </summary>
        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // The default for the validation callback is to reject the URL.
            bool result = false;

            Uri redirectionUri = new Uri(redirectionUrl);

            // Validate the contents of the redirection URL. In this simple validation
            // callback, the redirection URL is considered valid if it is using HTTPS
            // to encrypt the authentication credentials. 
            if (redirectionUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        }


        //Utility function to remove property values that would make the resulting JSON too bloated and complex
        internal static T ProcessResultObject<T>(T item)
        {
            // Reads every public property of the item. When a getter throws and the property is
            // writable, reference and Nullable types are set to null and bool is set to false.
            // Other value types and read-only properties keep their values. A null item is
            // returned unchanged.
            if (item == null)
                return item;
            foreach (var prop in item.GetType().GetProperties())
            {
                try
                {
                    //need to call this banality on every property; otherwise exception doesn't get thrown on missing property instead it implodes the whole chain of calls~
                    prop.GetValue(item);
                }
                catch (Exception)
                {
                    if (prop.CanWrite)
                    {
                        if (!prop.PropertyType.IsValueType || Nullable.GetUnderlyingType(prop.PropertyType) != null)
                            prop.SetValue(item, null);

                        else if (prop.PropertyType == typeof(bool))
                            prop.SetValue(item, false);
                    }
                }
            }
            return item;
        }
    }
}
