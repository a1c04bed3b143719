using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using RenroNix.Modules;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities.GitHub;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Installs a module on this server (and, when asked, on the other servers of the cluster),
    /// and reads the modules that the module repository publishes: one repository per module,
    /// one release per version, the release assets being the module's files.
    /// </summary>
    public static class ModuleInstallationHelper
    {
        private static Log log = new Log("ModuleInstallationHelper");

        /// <summary>
        /// Makes the module available (which checks the licence), imports it and returns the
        /// message for the user. With notifyCluster the other servers install it as well.
        /// </summary>
        public static string InstallModule(AbstractUserContext userContext, string entityId, string moduleName, bool notifyCluster)
        {
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentException("moduleName cannot be null nor empty", nameof(moduleName));
            }

            log.Debug("Installing module '{0}' for {1}", moduleName, entityId);
            ModulesHelper.MakeModuleAvailable(moduleName);

            ObjectsImporter importer = new ObjectsImporter();
            importer.StartImport();
            ModuleImporter.SyncModule(moduleName, importer, true);
            importer.FinishImport();
            ModuleImporter.UpdateDependencies();

            if (notifyCluster)
            {
                NotifyClusterHelper.AddServerEventToList(new InstallModule(moduleName));
            }

            if (importer.ErrorMessageList.Count == 0)
            {
                return string.Format("{0} was installed.", moduleName);
            }
            return string.Format("{0} was installed with errors: {1}", moduleName, string.Join(Environment.NewLine, importer.ErrorMessageList));
        }

        /// <summary>
        /// The modules of the module repository, each with its latest released version. Returns
        /// none when the repository cannot be read.
        /// </summary>
        public static ModuleInstallation[] GetDecisionsModules(AbstractUserContext userContext)
        {
            List<ModuleInstallation> modules = new List<ModuleInstallation>();
            try
            {
                GitHubCredentials credentials = new GitHubCredentialsHandler().GitHubCredentials;
                foreach (JToken repository in GetJson(credentials, credentials.RepoUrl) as JArray ?? new JArray())
                {
                    string moduleName = (string)repository["name"];
                    if (string.IsNullOrEmpty(moduleName))
                    {
                        continue;
                    }

                    JToken latestRelease = (GetJson(credentials, string.Format(credentials.ReleasesUrl, moduleName)) as JArray)?.FirstOrDefault();
                    modules.Add(new ModuleInstallation(moduleName, false)
                    {
                        ModuleDesc = (string)repository["description"],
                        Version = (string)latestRelease?["tag_name"],
                        ModuleUrl = string.Format(credentials.ModuleUrl, moduleName),
                        ModuleImageUrl = string.Format(credentials.ModuleImageUrl, moduleName)
                    });
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Could not read the modules of the module repository");
            }
            return modules.ToArray();
        }

        /// <summary>
        /// The download addresses of the files of the given release of a module (its latest
        /// release when no version is given).
        /// </summary>
        public static string[] GetAssetURLs(AbstractUserContext userContext, string moduleName, string version)
        {
            GitHubCredentials credentials = new GitHubCredentialsHandler().GitHubCredentials;
            JArray releases = GetJson(credentials, string.Format(credentials.ReleasesUrl, moduleName)) as JArray ?? new JArray();
            JToken release = string.IsNullOrEmpty(version)
                ? releases.FirstOrDefault()
                : releases.FirstOrDefault(r => (string)r["tag_name"] == version);
            if (release == null)
            {
                return new string[0];
            }

            return (release["assets"] as JArray ?? new JArray())
                .Select(a => (string)a["browser_download_url"])
                .Where(url => !string.IsNullOrEmpty(url))
                .ToArray();
        }

        private static JToken GetJson(GitHubCredentials credentials, string url)
        {
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.UserAgent.ParseAdd("TorveNor");
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.github+json"));
                if (!string.IsNullOrEmpty(credentials.Token))
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("token", credentials.Token);
                }

                HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();
                return JToken.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }
    }
}
