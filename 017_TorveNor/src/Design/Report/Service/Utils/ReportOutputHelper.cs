/*
 * Builds the HTTP address of a report output page, and packs or unpacks report parameters into an
 * encrypted key. GetOutputReportUrl is the entry point: it obtains a session id from the caller's
 * user context, logging in when needed, and collects the non-null ids as query parameters. It then
 * picks the page for the output type from the static Pages map and hands everything to
 * GetReportURL, which adds the web host's virtual directory. GetKey and GetParamsSessionFromKey
 * are a matching pair that must use the same encoding, salt and algorithm, since one decrypts what
 * the other encrypts.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service.Utils
{
    /// <summary>
    /// Fournit des méthodes pour générer l'URL d'un rapport
    /// </summary>
    public static class ReportOutputHelper
    {
        #region FIELDS

        private const string OUTPUT_REPORT_ID = "reportId"; 
        private const string OUTPUT_REPORT_CONTEXT_ID = "reportContextId";
        private const string OUTPUT_SESSION_ID = "sessionId";
        private const string OUTPUT_CURRENT_FOLDER_ID = "currentFolderId";
        private const string OUTPUT_KEY = "Key";
        private const string PAGE_FOLDER = "Report";
        private static Log log = new Log("Service Layer");

        /// <summary>
        /// Maps each output type to its page name; it is filled once in the static constructor and
        /// only read afterwards. A type with no entry leaves the page name null, which makes
        /// GetReportURL throw ArgumentNullException.
        /// </summary>
        private static DictionaryCache<OutputReportType, string> Pages = new DictionaryCache<OutputReportType, string>();

        #endregion

        #region CTOR

        /// <summary>
        /// Initialise les des valeurs static de la class <see cref="ReportOutputHelper"/>
        /// </summary>
        static ReportOutputHelper()
        {
            Pages.Add(OutputReportType.HTML, "ReportHtml");
            Pages.Add(OutputReportType.CSV, "ReportCSV");
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Obtient l'url associée au rapport
        /// </summary>
        /// <param name="host">Représente le nom du host</param>
        /// <param name="folderName">Représente le nom du dossier du rapport</param>
        /// <param name="pageName">Représente le nom de la page du rapport</param>
        /// <param name="queryParams">Représente les paramètres à passer en Url</param>
        /// <returns>Url liée au rapport</returns>
        private static string GetReportURL(string host, string folderName, string pageName, Dictionary<string, string> queryParams)
        {
            if (host == null)
            {
                throw new System.ArgumentNullException(nameof(host));
            }
            // Empty strings fail the same way as null for the folder and the page, but an empty
            // host passes the check above.
            if (string.IsNullOrEmpty(folderName))
            {
                throw new System.ArgumentNullException(nameof(folderName));
            }
            if (string.IsNullOrEmpty(pageName))
            {
                throw new System.ArgumentNullException(nameof(pageName));
            }

            // get the virtual directory for webhost
            log.Debug($"getting WebHost virtual directory");
            string webHostVirtualDirectory;
            try
            {
                webHostVirtualDirectory = WebHostLocator.GetWebHostVirtualDir();
            }
            catch (System.Exception ex)
            {
                // Failures in the web host lookup are wrapped so callers see one exception type
                // with the original cause attached.
                throw new LoggedException("error getting WebHost virtual directory", ex);
            }

            var builder = new System.UriBuilder();
            builder.Host = host;
            builder.Scheme = System.Uri.UriSchemeHttp;
            // TrimEnd removes any trailing slash from the virtual directory, so exactly one slash
            // separates it from Report/{pageName}.
            builder.Path = webHostVirtualDirectory.TrimEnd('/') + $"/Report/{pageName}";

            if (queryParams.Count > 0)
            {
                List<string> parameters = new List<string>();
                foreach (var param in queryParams)
                {
                    // Keys and values are written as given, as key=value, and joined with
                    // ampersands. With only sessionId and reportId, the query has exactly two
                    // pairs.
                    parameters.Add($"{param.Key}={param.Value}");
                }
                builder.Query = string.Join("&", parameters.ToArray());
            }
            return builder.Uri.AbsoluteUri;
        }

        #region KEY METHODS

        /// <summary>
        /// Obtient la clé de sécurité à partir des informations du rapport
        /// </summary>
        /// <param name="param">Représente les paramètres d'entrée</param>
        /// <returns>Clé de sécurité du rapport</returns>
        private static string GetKey(OutputReportParam param)
        {
            if (param == null)
            {
                throw new System.ArgumentNullException(nameof(param));
            }

            // The account id goes first so GetParamsSessionFromKey can rebuild the user from field
            // zero.
            string accountID = param.User.GetAccount().AccountID;

            // Fields are joined by commas in a fixed order. A null context or folder id becomes an
            // empty field, so after decoding it comes back as an empty string, not null.
            string keyValue = accountID + "," + param.ReportId + "," + param.ReportContextId + "," + param.CurrentFolderId;

            EncryptionHelper crypto = new EncryptionHelper(EncryptionScheme.Probabilistic);
            crypto.Encoding = System.Text.UTF8Encoding.UTF8;
            byte[] salt = crypto.Encoding.GetBytes("report");

            // The encrypted bytes are Base64 encoded, then URL encoded so the key can travel in a
            // query string.
            return HttpUtility.UrlEncode(System.Convert.ToBase64String(crypto.EncryptString(salt, keyValue, SymetricalCryptographyTypes.DES)));
        }

        /// <summary>
        /// Permet de récupérer les paramètres du rapport à partir de la clé de sécurité
        /// </summary>
        /// <param name="key">Représente la clé de sécurité</param>
        /// <param name="paramReport">Représente les paramètres de sortie du rapport</param>
        public static void GetParamsSessionFromKey(string key, out OutputReportParam paramReport)
        {
            if (key == null)
            {
                throw new System.ArgumentNullException(nameof(key));
            }

            // Expects plain Base64: characters produced by URL encoding are not undone here, and
            // input that is not valid Base64 throws FormatException.
            byte[] bytesEncoded = System.Convert.FromBase64String(key);

            EncryptionHelper crypto = new EncryptionHelper(EncryptionScheme.Probabilistic);
            crypto.Encoding = System.Text.UTF8Encoding.UTF8;
            // Encoding, salt and algorithm must match GetKey exactly, otherwise the bytes cannot
            // be decrypted back to the field string.
            byte[] salt = crypto.Encoding.GetBytes("report");

            string params_ = crypto.DecryptString(salt, bytesEncoded, SymetricalCryptographyTypes.DES);
            string[] paramsStrings = params_.Split(',');
            // Fields are read by position in the order GetKey wrote them: account, report,
            // context, folder. A string with fewer than four fields throws
            // IndexOutOfRangeException.
            string accountId = paramsStrings[0];

            // The user is rebuilt as an ImpersonateUserContext for the account id from field zero,
            // over a new SystemUserContext.
            AbstractUserContext currentUser = new ImpersonateUserContext(UserIdentifierType.AccountID, accountId, new SystemUserContext());
            paramReport = new OutputReportParam(currentUser, paramsStrings[1], paramsStrings[2], paramsStrings[3]);
        }

        #endregion

        #endregion

        #region METHODS

        /// <summary>
        /// Représente l'url de sortie du rapport
        /// </summary>
        /// <param name="paramReport">Réprésente les paramètres d'entrée du rapport</param>
        /// <param name="host">Réprésente le nom du host</param>
        /// <param name="type">Représente le type de rapport à générer (HTML, CSV)</param>
        public static string GetOutputReportUrl(OutputReportParam paramReport, string host, OutputReportType type)
        {
            if (paramReport == null)
            {
                throw new System.ArgumentNullException(nameof(paramReport));
            }

            if (host == null)
            {
                throw new System.ArgumentNullException(nameof(host));
            }

            log.Debug($"getting SessionId");
            string sessionId;
            // A session-based context already has a session, so its value is reused; any other
            // context is logged in to create one.
            if (paramReport.User is SessionUserContext)
            {
                sessionId = (paramReport.User as SessionUserContext).SessionValue;
            }
            else
            {
                log.Debug($"logging in with context '{paramReport.User}'");
                SessionUserContext loginSession;
                try
                {
                    loginSession = AccountService.Instance.LoginUser(paramReport.User);
                }
                catch (System.Exception ex)
                {
                    throw new LoggedException($"error logging in with context " + paramReport.User, ex);
                }
                if (loginSession == null)
                {
                    // A null session is treated as a failure, so the URL is never built without a
                    // session id.
                    throw new LoggedException($"LoginUser returned null session when passing context " + paramReport.User);
                }
                sessionId = loginSession.SessionValue;
            }

            // Session and report ids are always in the query; the two optional ids are added only
            // when non-null.
            Dictionary<string, string> queryParams = new Dictionary<string, string>() { { OUTPUT_SESSION_ID, sessionId }, { OUTPUT_REPORT_ID, paramReport.ReportId } };
            if (paramReport.ReportContextId != null)
            {
                queryParams.Add(OUTPUT_REPORT_CONTEXT_ID, paramReport.ReportContextId);
            }
            if (paramReport.CurrentFolderId != null)
            {
                queryParams.Add(OUTPUT_CURRENT_FOLDER_ID, paramReport.CurrentFolderId);
            }

            string pageName;
            Pages.TryGetValue(type, out pageName);
            return GetReportURL(host, PAGE_FOLDER, pageName, queryParams);
        }

        #endregion
    }
}
