/*
 * Repository access info for an app client. It keeps a repository URL and a session key, builds a
 * service proxy from the URL, and builds a session user context from the key.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Client.Service
{
    [DataContract]
    public class AppClientProxyAccessInfo : AbstractRepositoryProxyAccessInfo
    {
        /// <summary>
        /// Both private fields are marked as data members, so they are serialized even though they
        /// have no public property.
        /// </summary>
        [DataMember]
        private string repositoryURL;
        [DataMember]
        private string sessionKey;

        public AppClientProxyAccessInfo(string repositoryURL, string sessionKey)
        {
            this.sessionKey = sessionKey;
            this.repositoryURL = repositoryURL;
        }

        public override IDesignerRepositoryService GetProxy()
        {
            return RepositoryProxyHelper.GetProxy(repositoryURL);
        }

        public override AbstractUserContext GetUserContext()
        {
            // A new context is created on each call, with its SessionValue set to the stored
            // session key.
            return new SessionUserContext() { SessionValue = sessionKey };
        }
    }
}
