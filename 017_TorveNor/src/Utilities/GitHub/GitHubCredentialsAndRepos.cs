/*
 * Keeps one stored record of a GitHub token and the URLs used to list, describe and fetch modules.
 * The handler loads the first stored record or starts a new one, and asks a remote endpoint for
 * credentials when no token is present or a request is forced. It then fills any empty URL with a
 * default and stores the record again. The token is held encrypted in the stored field and
 * decrypted only when read through its property.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.Http;
using TorveNor.ServiceLayer;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.GitHub
{
    [ORMEntity("github_credentials")]
    public class GitHubCredentials : BaseORMEntity
    {
        /// <summary>
        /// Key of the stored row; the handler only ever uses the first row fetched, so one record
        /// is expected.
        /// </summary>
        [ORMPrimaryKeyField]
        public string KeyId { get; set; }

        [ORMField]
        private string token;
        [DataMember]
        public string Token
        {
            get => Settings.DecryptedString(token);
            // Null or empty values are ignored, so assigning an empty token keeps the previously
            // encrypted one rather than clearing it.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    token = Settings.Encrypt(value);
                }
            }
        }

        [ORMField]
        private string repoUrl;
        [DataMember]
        public string RepoUrl
        {
            get => repoUrl;
            set => repoUrl = value;
        }

        [ORMField]
        private string moduleUrl;
        [DataMember]
        public string ModuleUrl
        {
            get => moduleUrl;
            set => moduleUrl = value;
        }

        [ORMField]
        private string moduleImageUrl;
        [DataMember]
        public string ModuleImageUrl
        {
            get => moduleImageUrl;
            set => moduleImageUrl = value;
        }

        [ORMField]
        private string releasesUrl;
        [DataMember]
        public string ReleasesUrl
        {
            get => releasesUrl;
            set => releasesUrl = value;
        }

        [ORMField]
        private string descriptionUrl;
        [DataMember]
        public string DescriptionUrl
        {
            get => descriptionUrl;
            set => descriptionUrl = value;
        }
    }

    public class GitHubCredentialsHandler
    {
        /// <summary>
        /// Constructed with a category string rather than a type.
        /// </summary>
        private Log log = new Log("GitHub Authentication");

        private readonly string DEFAULT_GITHUB_REPOS = "https://api.github.com/orgs/Vendor-Modules/repos";
        /// <summary>
        /// The releases, description, module and image defaults are format templates; they are
        /// stored with the {0} placeholder still unfilled.
        /// </summary>
        private readonly string DEFAULT_GITHUB_RELEASES = "https://api.github.com/repos/Vendor-Modules/{0}/releases";
        private readonly string DEFAULT_GITHUB_MODULE_DESC_URL = "https://raw.githubusercontent.com/Vendor-Modules/{0}/master/module_desc.json";
        private readonly string DEFAULT_MODULE_URL = "https://github.com/Vendor-Modules/{0}";
        private readonly string DEFAULT_MODULE_IMAGE_URL = "https://raw.githubusercontent.com/Vendor-Modules/{0}/master/image.png";

        public GitHubCredentials GitHubCredentials { get; set; }

        /// <summary>
        /// Set to true whenever a remote request was made during the last load, whether or not that
        /// request returned usable credentials.
        /// </summary>
        public bool RequestedFromTirade { get; set; }

        /// <summary>
        /// Constructing a handler loads, possibly requests and stores credentials at once, so
        /// creating one can touch the database and the network.
        /// </summary>
        public GitHubCredentialsHandler()
        {
            GetGitHubCredentials();
        }

        /// <summary>
        /// With no stored rows, an empty token or a forced request, a remote request is made.
        /// Defaults are then applied and the record is stored in all cases.
        /// </summary>
        public GitHubCredentials GetGitHubCredentials(bool forceTiradeRequest = false)
        {
            RequestedFromTirade = false;
            var orm = new ORM<GitHubCredentials>();
            GitHubCredentials[] results = orm.Fetch(false, false);
            GitHubCredentials = results.Any() ? results.First() : new GitHubCredentials();

            if ((!results.Any() || string.IsNullOrEmpty(GitHubCredentials.Token)) || forceTiradeRequest)
            {
                RequestCredentials();
                RequestedFromTirade = true;
            }

            VerifyGitHubUrls();
            GitHubCredentials.Store();
            return GitHubCredentials;
        }

        /// <summary>
        /// Replaces the whole credentials object with the deserialised reply unless the reply is
        /// empty or the word "error" in any case. All failures are logged and swallowed, leaving
        /// the loaded or new record in place.
        /// </summary>
        private void RequestCredentials()
        {
            var baseUrl = "https://support.vendor.example/portal/Primary";
            var url = $"{baseUrl}/PostDataToFlow/Public%20Web%20Services/GitHub%20Credentials/Request%20GitHub%20Credentials";

            try
            {
                var result = HttpPost.POST(url, "", false);
                if ( !string.IsNullOrEmpty(result) && !result.Equals("error", StringComparison.OrdinalIgnoreCase) )
                {
                    // A reply lacking some URLs leaves them null here; VerifyGitHubUrls then fills
                    // them with defaults before the store.
                    GitHubCredentials = JsonConvert.DeserializeObject<GitHubCredentials>(result);
                }
            }
            catch (WebException e)
            {
                // A socket-level inner exception points to a network or firewall problem; other
                // web errors log the server's response body when there is one.
                if (e.InnerException is SocketException)
                {
                    log.Error(e, "Attempting to get GitHub Credentials failed. Please check your internet connection and firewall settings.");
                }
                else
                {
                    if (e.Response != null)
                    {
                        Stream stream = e.Response.GetResponseStream();
                        if (stream != null)
                        {
                            using var err = new StreamReader(stream);
                            log.Error(e, "Attempting to get GitHub Credentials failed. " + err.ReadToEnd());
                        }
                        else
                        {
                            log.Error("Attempting to get GitHub Credentials failed. No Response received from the Server.");
                        }
                    }
                    else
                    {
                        log.Error(e, "An error occurred while attempting to get GitHub Credentials.");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e, "An error occurred while attempting to get GitHub Credentials.");
            }
        }

        /// <summary>
        /// Each URL is defaulted on its own only when null or empty, so any value already set,
        /// stored or received is kept.
        /// </summary>
        private void VerifyGitHubUrls()
        {
            if (string.IsNullOrEmpty(GitHubCredentials.RepoUrl))
            {
                GitHubCredentials.RepoUrl = DEFAULT_GITHUB_REPOS;
            }

            if (string.IsNullOrEmpty(GitHubCredentials.ModuleUrl))
            {
                GitHubCredentials.ModuleUrl = DEFAULT_MODULE_URL;
            }

            if (string.IsNullOrEmpty(GitHubCredentials.ModuleImageUrl))
            {
                GitHubCredentials.ModuleImageUrl = DEFAULT_MODULE_IMAGE_URL;
            }

            if (string.IsNullOrEmpty(GitHubCredentials.ReleasesUrl))
            {
                GitHubCredentials.ReleasesUrl = DEFAULT_GITHUB_RELEASES;
            }

            if (string.IsNullOrEmpty(GitHubCredentials.DescriptionUrl))
            {
                GitHubCredentials.DescriptionUrl = DEFAULT_GITHUB_MODULE_DESC_URL;
            }
        }
    }
}
