/*
 * Holds the client id, app key and authority used to request Azure tokens.
 */
using System.Runtime.Serialization;

namespace Decisions.AzureServices
{
    [DataContract()]
    public class AzureServiceCredentials
    {
        [DataMember()]
        public string ClientId { get; set; }

        [DataMember()]
        public string AppKey { get; set; }

        /// <summary>
        /// Instances created with new start with the public Microsoft login authority.
        /// </summary>
        private string authorityURL = "https://login.microsoftonline.com/";

        [DataMember()]
        public string AuthorityUrl
        {
            get => authorityURL;
            set => authorityURL = value; 

        }
    }
}
