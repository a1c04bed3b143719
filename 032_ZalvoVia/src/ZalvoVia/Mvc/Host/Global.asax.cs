/*
 * Configures the MVC host once at startup and then authenticates each request. Application_Start
 * installs a single Razor view engine and registers areas, filters, routes and binders. It then
 * sets up logging, loads every DLL under the application folder, points known types at the default
 * instance's KnownTypes folder and registers the script and style bundles. On each request,
 * BeginRequest prepares service clients for anything that is not static content.
 * AuthenticateRequest first tries credentials from the query string and otherwise falls back to
 * the forms-authentication identity. Both paths use one tab-separated key that
 * CheckAndGetAuthenticationKey writes into the auth cookie and SetUserContextFromAuthenticationKey
 * parses back into a user context and principal.
 */
using ZalvoVia.Mvc.Host;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Filters;
using ZalvoVia.Mvc.Host.Helpers;
using ZalvoVia.Mvc.Host.Maintenance;
using ZalvoVia.Mvc.Host.Models;
using ZalvoVia.Mvc.Host.Model_Binders;
using ZalvoVia.Mvc.Host.Utilities;
using System;
using System.Web.Mvc;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Optimization;
using System.Web.Routing;
using ZalvoVia.MVC.Host.Controllers;
using ZalvoVia.Security;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.WebPages;
using TorveNor;
using TorveNor.Net;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayerClient;
using TorveNor.Utilities.Data;
using ZalvoVia.Security.ServerConfiguration;
using TorveNor.Utilities.Logging;
using Log = TorveNor.Log;
using TorveNor.Utilities.Security;
using System.Security.Principal;

using TorveNor.ClusteringService;
using ZalvoVia.Mvc.Host.Areas.RVSP.ChartServices;
using Decisions.Charting;

//very important for multi-tenant aspnet
using System.Web.Security;
using Microsoft.Win32;

namespace ZalvoVia.MVC.Host
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication
    {
        /// <summary>
        /// Static, so one value is shared by the whole app domain; it starts as false and nothing
        /// in this class reads or changes it.
        /// </summary>
        public static bool ShowDeveloperLevelErrors=false;

        /// <summary>
        /// Used by EvaluateDisplayMode as the display mode id, so when the mobile condition holds a
        /// view named Index is looked up first as Index.Mobile.cshtml.
        /// </summary>
        public const string MOBILE_VIEW_NAME = "Mobile";
        /// <summary>
        /// These query-string, session and view-data key names are exposed for other code; of them
        /// this class reads only IS_UNIT_TESTING_PARAM.
        /// </summary>
        public const string FORCE_SL_PARAMETER = "ForceSL";
        public const string FORCE_MOBILE_PARAMETER = "ForceMobile";
        public const string FORCE_TABLET_PARAMETER = "ForceTablet";
        public const string FORCE_NO_SL_PARAMETER = "ForceNoSL";
        public const string FORCE_HTML_PARAMETER = "ForceHTML";
        public const string CONTEXT_DISPLAY_TYPE = "ContextDisplayType";

        public const string LOGIN_CONTEXT_DISPLAY_TYPE = "LoginPageContextDisplayType";
        public const string FORCE_FORMAT = "Force_format";
        public const string IN_SESSION_PARAMETER = "InSession";
        public const string OLD_CONTEXT_DISPLAY_TYPE = "OldContextDisplayType";
        /// <summary>
        /// Read from the query string in Application_AcquireRequestState and copied into session
        /// state under the same name.
        /// </summary>
        public const string IS_UNIT_TESTING_PARAM = "RunningSeleniumTests";

        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE that GetWebHostLocalPath opens; the value name below
        /// must exist inside it.
        /// </summary>
        private const string WEB_HOST_REGISTRY_KEY = @"SOFTWARE\Decisions\Web Host";
        private const string WEB_HOST_LOCAL_PATH_REGISTRY_VALUE = "WebHostLocalPath";

        /// <summary>
        /// Static and writable, so any change affects every later request in the app domain, not
        /// just the current one.
        /// </summary>
        public static bool showSpinnerForFlowRuntime = true;

        /// <summary>
        /// A single static flag shared by all threads and requests; nothing in this class assigns
        /// it after startup.
        /// </summary>
        public static bool IsMobileReqest = false;
        /// <summary>
        /// Filters added here apply to every controller action in every area. The display-mode
        /// setup is also done here, so it runs once during Application_Start.
        /// </summary>
        public static void RegisterGlobalFilters(GlobalFilterCollection filters)
        {
            // Added before HandleErrorAttribute, so both exception filters are in place for every
            // action.
            filters.Add(new HandleInvalidUserSessionException());
            filters.Add(new HandleErrorAttribute());
            EvaluateDisplayMode();
        }

        /// <summary>
        /// Routes are matched in the order they are added, and the first match wins. Every specific
        /// pattern therefore comes before Default; otherwise "/Folder/a/b" would be read as
        /// controller Folder, action a, id b.
        /// </summary>
        public static void RegisterRoutes(RouteCollection routes)
        {
            // Requests for .axd handlers, such as WebResource.axd, skip MVC routing completely and
            // go to their own handlers.
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

            // Only the exact URL "/PageView" matches; it has no parameters and goes to
            // Home.PageView.
            routes.MapRoute(
                "Open Page View", // Route name
                "PageView", // URL with parameters
                new { controller = "Home", action = "PageView", } // Parameter defaults
            );


            // The catch-all {*folder} keeps the slashes in the rest of the path, so
            // "/Path/Shared/Reports" calls Home.Index with folder "Shared/Reports" and navType
            // Path.
            routes.MapRoute(
                "Navigate to Path",
                "Path/{*folder}",
                new { controller = "Home", action = "Index", navType = HomeController.FolderNavType.Path, }
                );

            // Same shape as the Path route, but the remaining segments are passed as a folder id
            // with navType Id.
            routes.MapRoute(
                "Navigate to Folder Id",
                "Id/{*folder}",
                new { controller = "Home", action = "Index", navType = HomeController.FolderNavType.Id, }
            );

            // Because serviceName has a default, "/API/Script" with no last segment also matches
            // and calls API.Script with serviceName "DataTypes".
            routes.MapRoute(
              "API Scripts",
              "API/Script/{serviceName}",
              new { controller = "API", action = "Script", serviceName = "DataTypes", }
          );

            // Matches only the bare "/Folder". id and timelineSectionTypes are optional, so the
            // action gets nulls for them.
            routes.MapRoute(
                 "Folder other",
                 "Folder",
                 new { controller = "Folder", action = "Index", timelineSectionTypes = UrlParameter.Optional, id = UrlParameter.Optional }
             );

            // Catch-all id: "/Folder/x/y" calls Folder.Index with id "x/y". Placed before Default,
            // so Folder URLs never become action names.
            routes.MapRoute(
                "Folder default",
                "Folder/{*id}",
                new { controller = "Folder", action = "Index", timelineSectionTypes = UrlParameter.Optional }
            );

            // A literal URL that looks like a handler file is served by Theme.Image, so older
            // stylesheet links to js/ImageHandler.ashx still work through MVC.
            routes.MapRoute(
                "Traditional CSS image resource link handler",
                "js/ImageHandler.ashx",
                new { controller = "Theme", action = "Image" }
            );

            // Fallback for anything not matched above. "/" calls Home.Index, and
            // "/Account/Login/5" calls Account.Login with id "5".
            routes.MapRoute(
                "Default", // Route name
                "{controller}/{action}/{id}", // URL with parameters
                new { controller = "Home", action = "Index", id = UrlParameter.Optional } // Parameter defaults
            );


        }

        /// <summary>
        /// Registers a binder by type, so every action parameter declared as string[] uses
        /// CommaSeperatedStringArrayModelBinder instead of the default model binder.
        /// </summary>
        public static void RegisterModelBinders(ModelBinderDictionary modelBinders)
        {
            modelBinders.Add(typeof(string[]), new CommaSeperatedStringArrayModelBinder());
        }

        /// <summary>
        /// Pairs with EventsListner.RegisterEventListeners at the end of Application_Start and runs
        /// once when the app domain shuts down.
        /// </summary>
        protected void Application_End()
        {
            EventsListner.UnRegisterSession();
        }
        /// <summary>
        /// The steps run in a set order. Areas are registered before the main routes, so their
        /// routes come before Default. Known types are initialized before the bundles and listeners
        /// that follow. A missing KnownTypes folder throws and stops the application from starting.
        /// </summary>
        protected void Application_Start()
        {
            // Clearing removes the built-in WebForms and Razor engines, so DecisionsRazorEngine
            // alone finds every view and partial.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new DecisionsRazorEngine());
            // Must run before RegisterRoutes: area routes go into the table first and would
            // otherwise be hidden behind the generic Default route.
            AreaRegistration.RegisterAllAreas();

            // Adds a factory that lets action parameters bind from JSON request bodies as well as
            // from form and query values.
            ValueProviderFactories.Factories.Add(new JsonValueProviderFactory());

            RegisterGlobalFilters(GlobalFilters.Filters);
            RegisterRoutes(RouteTable.Routes);
            RegisterModelBinders(ModelBinders.Binders);

            // Logging levels are set here, before the first call to the server configuration
            // client further down.
            SetupLogging();
            
            //currently local services will be using assemblies loaded into the app domain
            try
            {
                // CodeBase is a file URI to the assembly's original location. Taking its directory
                // and converting it through Uri.LocalPath gives a normal file-system folder to
                // scan.
                string localPath = new Uri(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase)).LocalPath;
                // Searches all subfolders as well, so DLLs kept in nested folders are loaded too.
                string[] files = Directory.GetFiles(localPath, "*.dll", SearchOption.AllDirectories);
                foreach (string dllPath in files)
                {
                    try
                    {
                        // Read again on every pass, so assemblies loaded by earlier passes (and
                        // their dependencies) count as already present.
                        Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                        // Reads only the assembly's metadata without loading it. A native or
                        // damaged DLL throws here and is skipped by the inner catch.
                        AssemblyName file = AssemblyName.GetAssemblyName(dllPath);
                        // Case-insensitive prefix test, so "System.Web.Mvc.dll" and any other name
                        // starting with "system" are never loaded by this loop.
                        if (file.Name.StartsWith("system", StringComparison.OrdinalIgnoreCase))
                            continue;
                        // LoadFrom runs only when no loaded assembly matches the file's name, so
                        // one identity is not loaded a second time from a different path.
                        if (!asms.Any(assembly => AssemblyName.ReferenceMatchesDefinition(assembly.GetName(), file)))
                            Assembly.LoadFrom(dllPath);
                    }
                    catch (Exception ex)
                    {
                        // ignore assemblies we can't load properly
                    }
                }
            }
            catch (Exception ex)
            {
                // this is terrible but to ignore conflicts is necessary.
            }

            // First looks for the default instance's KnownTypes folder under a sibling SLUI
            // folder; for an instance named Main this is ../SLUI/Instances/Main/KnownTypes, mapped
            // to a physical path.
            string knownTypesPath = System.Web.HttpContext.Current.Server.MapPath(String.Format("../SLUI/Instances/{0}/KnownTypes", ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName));


            //this is for VS dev links
            if (!Directory.Exists(knownTypesPath))
            {
                // Second location, without the SLUI segment, tried only when the first folder does
                // not exist.
                knownTypesPath = System.Web.HttpContext.Current.Server.MapPath(String.Format("../Instances/{0}/KnownTypes", ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName));
            }

            if (!Directory.Exists(knownTypesPath))
            {
                // When neither folder exists, Application_Start throws, the application does not
                // start and no request is served.
                throw new FileNotFoundException("KnownTypes");
            }

            //Initialize dynamic known types.
            DynamicKnownTypes.GetInstance().Initialize(knownTypesPath);


            // Mobile bundles are added first, then the desktop bundles, then those from
            // BundlesRegistry; every bundle must be registered before a view renders its virtual
            // path.
            RegisterMobileBundles(BundleTable.Bundles);
            RegisterBundles(BundleTable.Bundles);
            BundlesRegistry.Register(BundleTable.Bundles);

            // Gives SelveNo a DefinedTypeMetadataResolver once, after known types are initialized,
            // so lookups from then on can use the loaded types.
            SelveNo.RegisterDefinedTypeResolver(new DefinedTypeMetadataResolver());
            // The matching unregister call is in Application_End.
            EventsListner.RegisterEventListeners();

        }
        /// <summary>
        /// Each appSettings flag goes through bool.TryParse, so a missing key or text such as "yes"
        /// or "1" counts as false; only "true" in any letter case switches a level on.
        /// </summary>
        private static void SetupLogging()
        {
            string logDebug = System.Configuration.ConfigurationManager.AppSettings["LogDebug"];
            string logInfo = System.Configuration.ConfigurationManager.AppSettings["LogInfo"];
            string logWarn = System.Configuration.ConfigurationManager.AppSettings["LogWarn"];
            string logError = System.Configuration.ConfigurationManager.AppSettings["LogError"];
            string logFatal = System.Configuration.ConfigurationManager.AppSettings["LogFatal"];

            string pushAllToWindowsEventViewer = System.Configuration.ConfigurationManager.AppSettings["PushAlltoWindowsEventViewer"];
            string pushErrorsToWindowsEventViewer = System.Configuration.ConfigurationManager.AppSettings["PushErrorsToWindowsEventViewer"];

            bool logDebugBool;
            bool.TryParse(logDebug, out logDebugBool);
            bool logInfoBool;
            bool.TryParse(logInfo, out logInfoBool);
            bool logWarnBool;
            bool.TryParse(logWarn, out logWarnBool);
            bool logErrorBool;
            bool.TryParse(logError, out logErrorBool);
            bool logFatalBool;
            bool.TryParse(logFatal, out logFatalBool);

            bool pushAllToWindowsEventViewerBool;
            bool.TryParse(pushAllToWindowsEventViewer, out pushAllToWindowsEventViewerBool);
            bool pushErrorsToWindowsEventViewerBool;
            bool.TryParse(pushErrorsToWindowsEventViewer, out pushErrorsToWindowsEventViewerBool);

            // Starts from None and adds each enabled severity with OR. For example, LogWarn=true
            // and LogError=true give Warn|Error while Debug, Info and Fatal stay off.
            Log.LoggingLevel = LogSeverity.None;
            if (logDebugBool)
                Log.LoggingLevel |= LogSeverity.Debug;
            if (logInfoBool)
                Log.LoggingLevel |= LogSeverity.Info;
            if (logWarnBool)
                Log.LoggingLevel |= LogSeverity.Warn;
            if (logErrorBool)
                Log.LoggingLevel |= LogSeverity.Error;
            if (logFatalBool)
                Log.LoggingLevel |= LogSeverity.Fatal;

            // Event Viewer output is configured separately from the severity mask. These two
            // static switches come only from their own appSettings keys.
            WindowsLogWriter.LogAll = pushAllToWindowsEventViewerBool;
            WindowsLogWriter.LogErrors = pushErrorsToWindowsEventViewerBool;

            // Writes an initialization entry under the "MVC Application" log name once the levels
            // above are in effect.
            Log log = new Log("MVC Application");
            log.LogInitialize("Started 5.20.1.61570");
        }

        /// <summary>
        /// Returns the install folder stored in the registry. It throws when the key is missing and
        /// also when the value is missing, so a caller never receives null.
        /// </summary>
        public static string GetWebHostLocalPath()
        {
            string webHostInstallLocation;
            // Opened read-only. A null result means the key does not exist, and the method stops
            // with an exception.
            RegistryKey webHostRegKey = Registry.LocalMachine.OpenSubKey(WEB_HOST_REGISTRY_KEY);
            if (webHostRegKey == null)
            {
                throw new Exception("error, web host is not installed");
            }
            // GetValue returns null for a missing value name. A value stored as a non-string type,
            // such as a DWORD, makes the cast throw InvalidCastException.
            webHostInstallLocation = (string)webHostRegKey.GetValue(WEB_HOST_LOCAL_PATH_REGISTRY_VALUE);
            if (webHostInstallLocation == null)
            {
                throw new Exception("error, web host is not properly installed");
            }
            return webHostInstallLocation;
        }

        /// <summary>
        /// Static files such as .js or .css skip service-client setup. IsContentRequest also sets
        /// their caching headers as a side effect.
        /// </summary>
        protected void Application_BeginRequest(Object sender, EventArgs e)
        {
            if (this.IsContentRequest())
                return;
            ServiceClientsAspNetHelper.Setup();
        }

        /// <summary>
        /// Session state is available from this stage on. Copying the query value into Session
        /// keeps it for later requests that do not repeat the parameter.
        /// </summary>
        protected void Application_AcquireRequestState(Object sender, EventArgs e)
        {
            string testingParam = HttpContext.Current.Request.QueryString[IS_UNIT_TESTING_PARAM];
            if (!String.IsNullOrWhiteSpace(testingParam))
            {
                HttpContext.Current.Session[IS_UNIT_TESTING_PARAM] = testingParam;
            }
        }

        /// <summary>
        /// checks if query parameters exist, if so, authenticate the user and return the user's authentication key
        /// </summary>
        /// <returns>The user authentication key upon successful authentication through the query params, otherwise returns null</returns>
        private string CheckQueryParamsAndAuthenticateUser()
        {
            // Holds the key returned to the caller. Each later method that succeeds overwrites it,
            // so the last one wins: guest flag, session id, secured key, AuthID, user and
            // password, then the assignment and folder guest checks. If both SessionID and
            // UserId/Password are valid, the password login's key is returned.
            string messageLog = null;
            try
            {
                // Added to every response that reaches this method, whether authenticated or not,
                // before any credential check runs.
                HttpContext.Current.Response.AddHeader("p3p", "CP=\"IDC DSP COR ADM DEVi TAIi PSA PSD IVAi IVDi CONi HIS OUR IND CNT\"");
                // Already authenticated requests skip all query checks and return null.
                // Application_AuthenticateRequest then uses the existing forms identity instead.
                if (!Request.IsAuthenticated)
                {
                    string currentInstanceName = ServiceClientsAspNetHelper.GetCurrentInstanceName();
                    // This method sets the TorveNor.ServiceClientFactory.InstanceName value based on the $i key, which is needed for LoginUserWithIP
                    if (!string.IsNullOrEmpty(currentInstanceName))
                    {
                        // Static content never runs Setup; other requests bind service clients to
                        // the instance named in the request.
                        if (!IsContentRequest())
                            ServiceClientsAspNetHelper.Setup(currentInstanceName);
                    }

                    // Only the presence of the key is tested and its value is ignored, so Guest=1
                    // and Guest=false both ask for guest access.
                    bool isguest = HttpContext.Current.Request.QueryString.AllKeys.Contains("Guest");
                    // With refresh: false a cached configuration may be returned; a null
                    // configuration counts as guest access disabled.
                    bool guestAccountEnabled = ServerConfigurationClient.GetServerConfiguration(refresh: false, addUid: false)?.EnableGuestAccount ?? false;
                    // just get a guest user by default 
                    if (isguest && guestAccountEnabled)
                    {
                        // A guest session is created without any service login. Its key uses the
                        // same layout as CheckAndGetAuthenticationKey: "SUC", tab, session value,
                        // tab, instance name.
                        string sessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext()).SessionValue;
                        messageLog = string.Format("SUC{1}{0}{1}{2}", sessionValue, '\t', ServiceClientsAspNetHelper.GetCurrentInstanceName());
                        // The second argument false makes a non-persistent cookie that ends when
                        // the browser session ends.
                        FormsAuthentication.SetAuthCookie(messageLog, false);
                    }

                    string sessionId = string.Empty;

                    // get named session
                    string namedSession = HttpContext.Current.Request.QueryString["NamedSession"];
                    // NamedSession takes precedence. SessionID is read only when NamedSession is
                    // missing or empty.
                    if (!string.IsNullOrEmpty(namedSession))
                    {
                        sessionId = namedSession;
                    }
                    else
                    {
                        // get session id
                        sessionId = HttpContext.Current.Request.QueryString["SessionID"];
                    }

                    // A rejected or expired session throws inside CheckAndGetAuthenticationKey;
                    // the empty catch keeps whatever key an earlier step produced.
                    if (!string.IsNullOrEmpty(sessionId))
                    {
                        try
                        {
                            SessionUserContext suc = new SessionUserContext { SessionValue = sessionId };
                            messageLog = this.CheckAndGetAuthenticationKey(suc);
                        }
                        catch { }

                    }

                    // secured user key?
                    string securedUserKey = HttpContext.Current.Request.QueryString["SecuredUserKey"];
                    // Same pattern as the session branch: the secured key is logged in through
                    // CheckAndGetAuthenticationKey, and failures are swallowed.
                    if (!string.IsNullOrEmpty(securedUserKey))
                    {
                        try
                        {
                            SecuredUserContext suc = new SecuredUserContext { SecuredKey = securedUserKey };
                            messageLog = this.CheckAndGetAuthenticationKey(suc);
                        }
                        catch { }
                    }

                    // username / password?
                    string username = HttpContext.Current.Request.QueryString["UserId"];
                    string password = HttpContext.Current.Request.QueryString["Password"];
                    string authID = HttpContext.Current.Request.QueryString["AuthID"];

                    // This branch has no inner try. An exception here jumps to the outer catch,
                    // skips the password and guest checks below, and returns the key set so far.
                    if (!string.IsNullOrEmpty(authID))
                    {
                        AbstractUserContext context = ZalvoVia.Mvc.Host.Models.Helper.GetUserContextFromAuthId(authID);
                        messageLog = CheckAndGetAuthenticationKey(context);
                    }


                    // Both UserId and Password must be non-empty; either one alone is ignored.
                    if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
                    {
                        try
                        {
                            PasswordCredentialsUserContext puc = new PasswordCredentialsUserContext { UserID = username, Password = password };
                            messageLog = this.CheckAndGetAuthenticationKey(puc);
                        }
                        catch (Exception ex)
                        {
                            // LoginUserWithIP can throw an exception if the IP isn't found in the IP range
                            // it's also possible that the account is disabled / this code is being ran in the login page
                            //  hence avoiding log here (leaving comment here for future reference)
                        }
                    }

                    // guest account?
                    if (ServerConfigurationClient.GetServerConfiguration(refresh: false, addUid: false)?.EnableGuestAccount ?? false)
                    {
                        // The key test is on "assignmentid" but the value is read as
                        // "assignmentID". Keys in these collections are case-insensitive, and
                        // Request[...] also searches form, cookie and server variables.
                        if (Request.QueryString["assignmentid"] != null)
                        {
                            try
                            {
                                GuestUserContext guc = new GuestUserContext();
                                AssignmentServiceClient client = ServiceHolder.AssignmentService;
                                string assignmentID = Request["assignmentID"];
                                // The guest key is issued only when the guest account is
                                // effectively assigned to this assignment.
                                var assigned = client.IsAccountEffectivelyAssignedTo(guc, "GUEST ACCOUNT", assignmentID);
                                if (assigned)
                                {
                                    string sessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext()).SessionValue;
                                    // Uses ServiceClientFactory.InstanceName, which the Setup call
                                    // above sets from the current instance, rather than calling
                                    // GetCurrentInstanceName again.
                                    messageLog = string.Format("SUC{1}{0}{1}{2}", sessionValue, '\t', TorveNor.ServiceClientFactory.InstanceName);
                                    FormsAuthentication.SetAuthCookie(messageLog, false);
                                }
                            }
                            catch (Exception) { }
                        }

                        try
                        {
                            // Request["folderid"] searches query string, form, cookies and server
                            // variables in that order, so a posted field also triggers this check.
                            if (!String.IsNullOrWhiteSpace(Request["folderid"]))
                            {
                                GuestUserContext guc = new GuestUserContext();
                                string folderID = Request["folderid"];
                                FolderServiceClient client = ServiceHolder.FolderService;

                                FolderPermission fp = client.GetAccountEffectivePermission(guc, folderID, "GUEST ACCOUNT");
                                // A bit-flag test. For example, a permission of View|Edit passes,
                                // while Edit alone fails and no guest cookie is set.
                                if ((fp & FolderPermission.View) == FolderPermission.View)
                                {
                                    string sessionValue = AccountUtilities.GetSessionValueForUserContext(new GuestUserContext()).SessionValue;
                                    messageLog = string.Format("SUC{1}{0}{1}{2}", sessionValue, '\t', TorveNor.ServiceClientFactory.InstanceName);
                                    FormsAuthentication.SetAuthCookie(messageLog, false);
                                }
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch
            {
                // this is just an attempt, not end of world if it fails
            }


            // Null when nothing succeeded. The outer catch also lands here, returning the last key
            // stored before the failure.
            return messageLog;
        }

        /// <summary>
        /// Turns any user context into a session-based key. It validates the context, logs in with
        /// the client's IP and stores the key in the forms cookie. Login failures are thrown to the
        /// caller, and every call site catches them.
        /// </summary>
        private static string CheckAndGetAuthenticationKey(AbstractUserContext userContext)
        {
            string ret;

            // A new client is created on each call, and nothing is shared between calls.
            AccountServiceClient client = new AccountServiceClient();
            // Runs before login, so a malformed context fails here without a login attempt.
            client.CheckUserContext(userContext);
            // The client address is sent with the login. When there is no current request, null is
            // passed for the address.
            SessionUserContext suc = client.LoginUserWithIP(userContext, HttpContext.Current.Request != null ? HttpContext.Current.Request.UserHostAddress : null);

            // When the route calls for a user id and a password to be present directly in the route, we obfuscate the sensitive data by creating a session user context as soon as possible.
            // The ProcessRunParameters class checks for the presence of a password credentials context to see if it needs to apply the authentication key as a view data element. 
            // It's too late at that point to extract the user id and password from the User.Identity.Name, so we create an equivalent context here.
            // It won't be a password credentials context, but it will be associated with the same user.
            ret = "SUC" + '\t' + suc.SessionValue + '\t' + ServiceClientsAspNetHelper.GetCurrentInstanceName();

            // The key becomes the forms-authentication user name. On the next request
            // Context.User.Identity.Name equals it and is parsed again by
            // SetUserContextFromAuthenticationKey.
            FormsAuthentication.SetAuthCookie(ret, false);
            return ret;
        }

        /// <summary>
        /// Runs on every request, static content included. A key from the query string takes
        /// precedence over the existing cookie identity, and when neither exists Context.User is
        /// left as the pipeline set it.
        /// </summary>
        protected void Application_AuthenticateRequest(Object sender, EventArgs e)
        {
            string userContextKey = this.CheckQueryParamsAndAuthenticateUser();

            if (!string.IsNullOrEmpty(userContextKey)) // set user with qparams
            {
                // Builds the principal from the fresh key right away, because the cookie set just
                // now reaches the browser only with this response.
                this.SetUserContextFromAuthenticationKey(userContextKey);
            }
            else
            {
                if (Request.IsAuthenticated) // then set user with existing user key
                {
                    // For forms authentication this name is the tab-separated key stored by
                    // SetAuthCookie, not a plain user name.
                    string dtUserId = Context.User.Identity.Name;
                    if (!string.IsNullOrEmpty(dtUserId))
                    {
                        this.SetUserContextFromAuthenticationKey(dtUserId);
                    }
                }
            }
        }

        /// <summary>
        /// Set Dec principal for threads, there's three pieces to the authentication key DTUserID in the following form:
        /// SUC[tab]session id[tab][instance-name]
        /// </summary>
        /// <param name="userContextKey"></param>
        private void SetUserContextFromAuthenticationKey(string userContextKey)
        {
            // Split keeps empty pieces. For example, "SUC\tabc\t" gives three segments, the last
            // being an empty instance name that the checks below ignore.
            string[] userContextSegments = userContextKey.Split('\t');
            AbstractUserContext userContext = null;
            string dtUserName = null;
            string instanceServerName = null;
            // Stays true for every prefix except "SUC" with a fourth segment equal to "nolock".
            bool lockSession = true;

            if (userContextSegments?.Length != 0)
            {
                // A prefix that matches none of the cases leaves userContext and dtUserName null,
                // and the principal below is still built from them.
                switch (userContextSegments[0])
                {
                    // Layout: IUC, real session value, user name, identifier, DisplayType name,
                    // client event session id, then an optional instance. Fewer than six segments
                    // throws IndexOutOfRangeException, and an unknown DisplayType name makes
                    // Enum.Parse throw.
                    case "IUC":
                        userContext = new ImpersonateUserContext()
                        {
                            Type = UserIdentifierType.UserName,
                            Identifier = userContextSegments[3],
                            RealUserContext = new SessionUserContext { SessionValue = userContextSegments[1] },
                            ClientEventSessionId = userContextSegments[5],
                            DisplayType = (DisplayType)Enum.Parse(typeof(DisplayType), userContextSegments[4])
                        };
                        // The name shown for the principal is the third segment, not the
                        // identifier of the user being impersonated.
                        dtUserName = userContextSegments[2];
                        if (userContextSegments.Length > 6 && !string.IsNullOrEmpty(userContextSegments[6]))
                            instanceServerName = userContextSegments[6];

                        break;
                    // Layout: UPC, user id, password, then an optional instance. The user id
                    // becomes the principal's name.
                    case "UPC":
                        userContext = new PasswordCredentialsUserContext { UserID = userContextSegments[1], Password = userContextSegments[2] };
                        dtUserName = userContextSegments[1];
                        if (userContextSegments.Length > 3 && !string.IsNullOrEmpty(userContextSegments[3]))
                            instanceServerName = userContextSegments[3];

                        break;
                    // For example, "SUC\tabc123\tMain\tnolock" gives session abc123, instance Main
                    // and lockSession false; the session value itself is used as the user name.
                    case "SUC":
                        userContext = new SessionUserContext { SessionValue = userContextSegments[1] };
                        dtUserName = userContextSegments[1];
                        if (userContextSegments.Length > 2 && !string.IsNullOrEmpty(userContextSegments[2]))
                            instanceServerName = userContextSegments[2];

                        if (userContextSegments.Length > 3 && userContextSegments[3] == "nolock")
                            lockSession = false;
                        break;
                    // No other segments are read, so instanceServerName stays null and the
                    // instance check below is skipped.
                    case "GUEST":
                        userContext = new GuestUserContext();
                        dtUserName = "GUEST";
                        break;
                }

                // set up cookie for session id
                if (userContext is SessionUserContext)
                {
                    // Only a plain SessionUserContext gets this cookie; an impersonation key's
                    // inner real session does not. No expiry is set, so the cookie ends with the
                    // browser session.
                    HttpCookie sessIdCookie = new HttpCookie("DecisionsSessionID", ((SessionUserContext)userContext).SessionValue);
                    Response.Cookies.Add(sessIdCookie);
                }

                // Runs only when the key names an instance; an empty or missing instance segment
                // skips the check.
                if (!string.IsNullOrEmpty(instanceServerName))
                {
                    List<string> instanceNames = new List<string>();
                    // Cached configuration (refresh false). When it is null, the check is skipped
                    // and the instance name is accepted as it is.
                    var serverConfiguration = ServerConfigurationClient.GetServerConfiguration(false, false);
                    if (serverConfiguration != null)
                    {
                        // All known names are lowercased so the check ignores case; "MAIN" in the
                        // key matches a configured instance "Main".
                        instanceNames.Add(serverConfiguration.DefaultInstanceName.ToLower());
                        // The extra instance names are added only in multi-instance setups;
                        // otherwise only the default instance is accepted.
                        if (serverConfiguration.IsMultiInstances)
                            instanceNames.AddRange(serverConfiguration.InstanceNames.Select(s => s.ToLower()));
                        if (!instanceNames.Contains(instanceServerName?.ToLower() ?? serverConfiguration.DefaultInstanceName))
                        {
                            // An unknown instance signs the user out and redirects to the login
                            // page; the return below skips building a principal.
                            FormsAuthentication.SignOut();
                            FormsAuthentication.RedirectToLoginPage();
                            return;
                        }
                    }
                }

                DecisionsIdentity di = null;
                // Under Windows authentication the display name comes from the Windows identity
                // rather than from the key, and session locking is always true.
                if (Context.User != null && Context.User is System.Security.Principal.WindowsPrincipal)
                {                
                    di = new DecisionsIdentity(instanceServerName, Context.User.Identity.Name, userContext, true);
                }
                else
                {
                    di = new DecisionsIdentity(instanceServerName, dtUserName, userContext, lockSession);
                }

                // Replaces the principal for the rest of this request, so later code sees a
                // DecisionsPrincipal built from the parsed context.
                Context.User = new DecisionsPrincipal(di);

                // Rebinds service clients to the instance from the key; this may differ from the
                // instance chosen earlier in BeginRequest.
                if (!this.IsContentRequest())
                    ServiceClientsAspNetHelper.Setup(instanceServerName);
            }
            else
            {
                // Clears the principal so the request continues as anonymous.
                Context.User = null;
            }
        }

        protected void Application_PostAcquireRequestState(Object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Turns every unhandled exception into a response from a controller. Clearing the error
        /// stops ASP.NET from rendering its own error page, and AJAX callers get a different action
        /// than full page loads.
        /// </summary>
        protected void Application_Error(object sender, EventArgs e)
        {
            // Compared without regard to case; a missing header gives null, which counts as a
            // normal page request.
            bool isAjaxRequest = string.Equals("XMLHttpRequest", Context.Request.Headers["x-requested-with"], StringComparison.OrdinalIgnoreCase);

            // get unhandled exception
            Exception ex = Server.GetLastError();

            // clear error
            Server.ClearError();

            // route data for error controller
            RouteData rd = new RouteData();
            // The route data names the Error controller and the action chosen below; the
            // PageController executed at the end receives these values.
            rd.Values.Add("controller", "Error");

            // set action to route to
            if (isAjaxRequest)
                rd.Values.Add("action", "AjaxErrorHandling");
            else
                rd.Values.Add("action", "CommonErrorPage");

            // The exception travels to the action as a route value. It is null if the server
            // recorded no last error.
            rd.Values.Add("exception", ex);
            // execute error controller
            IController ac = new PageController();
            // Runs the controller synchronously inside the error event, using the live HttpContext
            // wrapped for MVC.
            ac.Execute(new System.Web.Routing.RequestContext(new HttpContextWrapper(Context), rd));
        }
        /// <summary>
        /// Registers the bundles used by mobile views. Within each bundle files are combined in the
        /// listed order, so a script is included after the libraries it uses. Wildcard entries pull
        /// in every matching .js file in the named folder.
        /// </summary>
        private void RegisterMobileBundles(BundleCollection bundles)
        {
            // The run-action bundle uses the mobile variant of the editor validation processor;
            // the desktop bundle includes the regular one.
            var combinedJsRunAction = new ScriptBundle("~/bundles/combinedjsRunAction");
            combinedJsRunAction.Include("~/scripts/propertygrid/pg.baseFormValidationProcessor.js");
            combinedJsRunAction.Include("~/scripts/propertygrid/pg.editorValidationProcessor.mobile.js");
            combinedJsRunAction.Include("~/scripts/propertygrid/pg.globalValidationProcessor.js");
            combinedJsRunAction.Include("~/scripts/propertygrid/pg.validationEngine.js");
            combinedJsRunAction.Include("~/scripts/portal/Portal.Initialize.js");
            combinedJsRunAction.Include("~/scripts/PropertygridHelper.js");
            
            // Bundles are found by their virtual path, so views must use exactly
            // "~/bundles/combinedjsRunAction".
            bundles.Add(combinedJsRunAction);

            // The main mobile bundle. jQuery Mobile comes first, then shared helpers, then the
            // controls, editors and form helpers built on them.
            var combinedJsCommon = new ScriptBundle("~/bundles/combinedjsCommon");
            combinedJsCommon.Include("~/scripts/jquery.mobile-1.3.0.js",
                "~/scripts/jquery.unobtrusive-ajax.js",
                "~/scripts/jquery.cookie.js",
                "~/scripts/pubsub.js",
                "~/scripts/external/dompurify/purify.min.js",

                "~/scripts/Decisions.NavigationItemStorage.js",
                "~/scripts/Decisions.ClientEvents.js",
                "~/scripts/eventListener/clientlistener.js",
                "~/scripts/common/alignment.js",
                "~/scripts/Helpers/clusteringhelper.js",
                "~/scripts/site.js",
                "~/scripts/Decisions.LocalServices.js",
                "~/scripts/navigation-mobile.js",
            
                // action scripts
                "~/scripts/actions/actionExecuter.js" ,
                "~/scripts/actions/actionhandlers.js",
            
                // decisions menu scripts
                "~/scripts/Helpers/menu.helpers.js",
                "~/scripts/decisions.menu.js",

                // spinners
                "~/scripts/common/spinner.js",

                // dialog
                "~/scripts/dialog/dialog.errorpopup.js",
                "~/scripts/dialog/dialog.notification.js",

                // file upload
                   "~/scripts/fineUploader/chunkuploader.js",
                   "~/scripts/fineuploader.js",
                   "~/scripts/fineUploader/decisions.fineUploader.js",
                   "~/scripts/fineUploader/fileupload.js",
                    "~/scripts/fineUploader/fileupload.editor.js",
                    "~/Scripts/editors/MultiFilePickerEditor.js", 

                "~/scripts/Decisions.Logging.js",

                // Load TypeScript variables before Decisions.Components.js
                "~/scripts/Helpers/local.events.TypeScripts.js",

                "~/scripts/helpers/decisions.helpers.js",
                "~/scripts/Decisions.Container.Helper.js",
                "~/scripts/Decisions.Components.js",

                // containers
                "~/scripts/layouts/Decisions.Containers.js",

                // controls
                "~/scripts/Decisions.Controls/Decisions.Controls.js",
                "~/scripts/Decisions.Controls/Decisions.PageComponents.js",

                // formhelper
                "~/scripts/local_events.js",
                "~/scripts/JqueryExtentions.js",
                "~/scripts/Helpers/Decisions.ControlDispose.js",
                "~/scripts/designers/utils.js",
                "~/scripts/mobileportal/common/validations/vb.validationmodel.js",
                "~/scripts/mobileportal/common/validations/validationbox.js",
                "~/scripts/Decisions.FormHelper/validationengine/form.baseValidationProvider.js",
                "~/scripts/Decisions.FormHelper/validationengine/form.controlValidationProvider.js",
                "~/scripts/Decisions.FormHelper/validationengine/form.defaultValidationProvider.mobile.js",
                "~/scripts/Decisions.FormHelper/validationengine/form.validationengine.js",
                "~/scripts/Decisions.FormHelper/formRules.js",
                "~/scripts/Decisions.FormHelper/Decisions.FormHelper.js",

                // dialogHelper
                "~/scripts/Decisions.Controls/Decisions.Controls.js",
                "~/scripts/Decisions.FormHelper/Decisions.DialogHelper.js",
                "~/scripts/Layouts/Decisions.LeftPanelHelper.js",
                "~/scripts/Layouts/Decisions.UI.js",
                "~/scripts/layouts/layout.js",
                // digit editor
                "~/scripts/DigitsEditor/jquery.numeric.js",
                
                // PS-540 needed for form host interacting with data sources
                "~/scripts/Decisions.Components.js",
                "~/scripts/Helpers/local.events.TypeScripts.js",
                "~/scripts/local_events.js",
                "~/scripts/Decisions.Container.Helper.js",
                "~/scripts/jquery.jstree.js",
                "~/scripts/jstree/jstree3.js",
                "~/scripts/DecisionsDatePicker.js",
                "~/scripts/Decisions.CompactTagHelper.js",
                "~/scripts/common-dropdown.js",
                "~/scripts/jquery.watermark.min.js",
                //editors
                "~/scripts/editors/Editors.js",
                "~/scripts/moment.js",
                "~/scripts/designers/settingscache.js",
                "~/scripts/navigation.Helper.js",
                "~/scripts/common/popuplayer.js",
                "~/scripts/common/controls.js"
            );
            // Further files are appended with separate Include calls; they follow everything
            // listed in the large call above.
            combinedJsCommon.Include("~/scripts/common/combobox.js");
            combinedJsCommon.Include("~/scripts/common/searchdropdown.js");

            combinedJsCommon.Include("~/scripts/dialog/dialog.js");
            combinedJsCommon.Include("~/scripts/dialog/dialog.form.js");
            combinedJsCommon.Include("~/scripts/dialog/dialog.propertygrid.js");
            combinedJsCommon.Include("~/scripts/dialog/dialog.message.js");

            combinedJsCommon.Include("~/scripts/flow/flowInputDialog.js");

            combinedJsCommon.Include("~/scripts/portal/folder.api.js");

            //entity picker
            combinedJsCommon.Include("~/scripts/editors/entitypicker.js");
            // Wildcard: every .js file directly in the entitypicker folder is included.
            combinedJsCommon.Include("~/scripts/entitypicker/*.js");

            combinedJsCommon.Include("~/scripts/designers/common/tree.js");
            combinedJsCommon.Include("~/scripts/designers/asynctreebuilder.js");

            combinedJsCommon.Include("~/scripts/common/scriptloader.js");

            combinedJsCommon.Include("~/scripts/common/favicon.js");
            combinedJsCommon.Include("~/scripts/common/searchbox.js");
            combinedJsCommon.Include("~/scripts/common/dptree.js");
            combinedJsCommon.Include("~/scripts/common/dptabs.js");
            combinedJsCommon.Include("~/scripts/common/styleprops.js");
            combinedJsCommon.Include("~/Scripts/common/dynamicdatagrid.enums.js");
            // Wildcard that pulls in all mobile control scripts from their folder.
            combinedJsCommon.Include("~/scripts/common/mobile/*.js");
            combinedJsCommon.Include("~/Scripts/common/checkboxlist.js");
            combinedJsCommon.Include("~/Scripts/common/autocompletebox.js");
            combinedJsCommon.Include("~/Scripts/common/linklist.js");
            combinedJsCommon.Include("~/Scripts/common/sortablechecklist.js");
            combinedJsCommon.Include("~/Scripts/common/numberbox.js");
            combinedJsCommon.Include("~/Scripts/FormControls/multiSelectDropdown.js");
            combinedJsCommon.Include("~/scripts/common/checkbox.js");
            combinedJsCommon.Include("~/scripts/external/masked-input/jquery.maskedinput-1.3.js");
            combinedJsCommon.Include("~/Scripts/common/maskedtextbox.js");

            combinedJsCommon.Include("~/Scripts/accounting/accounting.js");
            combinedJsCommon.Include("~/Scripts/FormControls/numberBox.js");
            combinedJsCommon.Include("~/Scripts/common/numberSpinner.js");
            combinedJsCommon.Include("~/Scripts/common/radiobuttonlist.js");
            combinedJsCommon.Include("~/Scripts/common/simplelist.js");
            combinedJsCommon.Include("~/scripts/ColorEditor/ColorStyleHelpers.js");
            combinedJsCommon.Include("~/scripts/ColorEditor/ColorConverterHelpers.js");
            combinedJsCommon.Include("~/scripts/common/utils/utils.js");
            combinedJsCommon.Include("~/scripts/common/utils/array.utils.js");
            combinedJsCommon.Include("~/scripts/common/utils/number.utils.js");
            combinedJsCommon.Include("~/scripts/common/utils/string.utils.js");
            combinedJsCommon.Include("~/scripts/common/utils/type.utils.js");
            combinedJsCommon.Include("~/scripts/common/utils/dom.utils.js");
            combinedJsCommon.Include("~/Scripts/common/togglebutton.js");
            combinedJsCommon.Include("~/scripts/common/styleprops.js");
            combinedJsCommon.Include("~/scripts/common/svg.icons.js");
            combinedJsCommon.Include("~/scripts/common/headerpanel.js");
            //tabs control
            combinedJsCommon.Include("~/scripts/common/dptabs.js");
            combinedJsCommon.Include("~/scripts/common/listbox.js");
            combinedJsCommon.Include("~/scripts/common/listbox.item.js");
            combinedJsCommon.Include("~/scripts/common/listbox.restorableitem.js");
            // All assignment scripts are added by wildcard at the end of the common bundle.
            combinedJsCommon.Include("~/scripts/assignment/*.js");
            combinedJsCommon.Include("~/scripts/common/imagepicker.js");

            // Added only after all includes are done, so the registered bundle already holds the
            // full file list.
            bundles.Add(combinedJsCommon);

            //fix Bundling Problem in the Dark Theme
            bundles.Add(new ScriptBundle("~/bundles/combinedjsformobilejqueryui").Include(
                "~/scripts/jQuery.UI/jquery-ui-1.10.4.custom.js",
                "~/scripts/dialog/dialog.extend.js",
                "~/scripts/jQuery.UI/jquery.ui.tooltip.js",
                "~/scripts/external/touch-punch/jquery.ui.touch-punch.js"
            ));

            // Stylesheets follow the cascade, so for rules of equal specificity the later file in
            // a bundle wins.
            bundles.Add(new StyleBundle("~/content/combinedcssRunAction").Include(
                 "~/content/jquery.autocomplete.css",
                 "~/content/jstree-default.css",
                 "~/content/jqGrid/ui.jqgrid.css",
                 "~/styles/token-input-facebook.css"
            ));

            // Common mobile styles: jQuery UI first, then jQuery Mobile and its structure file,
            // then the page-specific stylesheets.
            bundles.Add(new StyleBundle("~/content/combinedcssCommon").Include(
                 "~/content/jQuery.UI/jquery-ui.css",
                 "~/content/jquery.mobile-1.3.0.css",
                 "~/content/jquery.mobile.structure-1.3.0.css",
                 "~/styles/favicon.css",
                 "~/styles/entitypicker.css",
                 "~/styles/mobilecomponents.css"
             ));

            // Two tree themes in a single bundle; jstree3-default.css comes after
            // jstree3-epick.css, so its rules of equal specificity win.
            bundles.Add(new StyleBundle("~/content/jstree/jstreeCss").Include(
                "~/content/jstree/jstree3-epick.css",
                "~/content/jstree/jstree3-default.css"
            ));

            bundles.Add(new StyleBundle("~/content/combinedcssformobile").Include(
                "~/content/jQuery.UI/jquery-ui.css",
                "~/content/jquery.mobile-1.3.0.css",
                "~/content/jquery.mobile.structure-1.3.0.css",
                "~/content/jquery.autocomplete.css",
                "~/content/jstree-default.css"));

            // The mobile login page gets its own small stylesheet set, including the jQuery Mobile
            // theme file that the other mobile bundles leave out.
            bundles.Add(new StyleBundle("~/content/loginCssForMobile").Include(
                "~/content/jquery.mobile-1.3.0.css",
                "~/content/jquery.mobile.structure-1.3.0.css",
                "~/content/jquery.mobile.theme-1.3.0.css"));

            // Login-page scripts: jQuery Mobile plus the validation plugins that unobtrusive
            // client validation uses.
            bundles.Add(new ScriptBundle("~/bundles/loginJavascriptsForMobile").Include(
                    "~/scripts/jquery.mobile-1.3.0.js",
                    "~/scripts/jquery.validate.js",
                    "~/scripts/jquery.validate.unobtrusive.js",
                    "~/scripts/jquery.unobtrusive-ajax.js"));

            // The default instance name places the data type scripts in a folder per instance; for
            // an instance named Main the first file is ~/scripts/lib/decisions/Main/datatypes.js.
            string instancename = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;

            ScriptBundle dataTypes = new ScriptBundle("~/bundles/DataTypes");
            dataTypes.Include("~/scripts/lib/decisions/" + instancename + "/datatypes.js");
            dataTypes.Include("~/scripts/lib/decisions/" + instancename + "/datatypes._base.js");
            // The FileBundleTransformVersioning transform runs on the combined response whenever
            // the bundle is built.
            dataTypes.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(dataTypes);

        }

        /// <summary>
        /// Registers the desktop script and style bundles. Most of them receive the
        /// FileBundleTransformVersioning transform, and every one is found by its virtual path when
        /// a view renders it.
        /// </summary>
        public static void RegisterBundles(BundleCollection bundles)
        {
            // The default ignore list leaves out *.min.js and *.min.css when optimizations are
            // off. Clearing it keeps explicitly listed minified files such as purify.min.js in the
            // output in every mode.
            bundles.IgnoreList.Clear();

            // jQuery core is not in this bundle; it is in ~/bundles/layoutScripts, and jQuery UI
            // here needs it to load first.
            var jqueryBundle = new ScriptBundle("~/bundles/jqueryBundle");
            //Jquery contents
            jqueryBundle.Include("~/scripts/jQuery.UI/jquery-ui.js");
            // Included right after jquery-ui.js, which it needs.
            jqueryBundle.Include("~/scripts/jQuery.UI/jquery-ui-extended.js");            
            jqueryBundle.Include("~/scripts/jquery.linq.min.js");
            jqueryBundle.Include("~/scripts/jquery.mousewheel.js");

            jqueryBundle.Include("~/scripts/navigationhistory/history.js");
            jqueryBundle.Include("~/scripts/navigationhistory/navigationhistory.js");
            
            jqueryBundle.Include("~/scripts/jquery.jstree.js");
            jqueryBundle.Include("~/scripts/dialog/dialog.extend.js");
            jqueryBundle.Include("~/scripts/jquery.validate.min.js");
            jqueryBundle.Include("~/scripts/jquery.validate.unobtrusive.js");
            jqueryBundle.Include("~/scripts/jquery.unobtrusive-ajax.js");
            jqueryBundle.Include("~/scripts/external/es6-promise/2.3.0/es6-promise.min.js");
            
            //goes with formhelper
            jqueryBundle.Include("~/scripts/DigitsEditor/jquery.numeric.js");
            jqueryBundle.Include("~/scripts/jquery.watermark.min.js");

            jqueryBundle.Include("~/scripts/jstree/jstree3.js");
            jqueryBundle.Include("~/scripts/jstree/jstree-redrawevent.js");
            // The transform is added only after all files are included, and the bundle is
            // registered afterwards.
            jqueryBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(jqueryBundle);


            // The jqGrid locale file comes before jquery.jqGrid.js because the grid reads its
            // locale settings when it loads. The helper and extension scripts follow the core.
            var jqGridBundle = new ScriptBundle("~/bundles/jqGridBundle");
            jqGridBundle.Include("~/scripts/jqGrid/grid.locale-en.js");
            jqGridBundle.Include("~/scripts/jqGrid/jquery.jqGrid.js");
            jqGridBundle.Include("~/scripts/jqGrid/jquery.jqGrid.fluid.js");
            jqGridBundle.Include("~/scripts/jqGrid/jqgrid.helper.js");
            jqGridBundle.Include("~/scripts/jqGrid/jqgrid.extended.js");
            jqGridBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(jqGridBundle);

            //base scripts for bootstrapping
            var decScripts = new ScriptBundle("~/bundles/decScripts");

            // The bootstrapping bundle: pubsub and DOMPurify come first, ahead of the site,
            // action, navigation and dialog scripts that follow.
            decScripts.Include("~/scripts/pubsub.js");
            decScripts.Include("~/scripts/external/dompurify/purify.min.js");
            decScripts.Include("~/scripts/Helpers/clusteringhelper.js");
            decScripts.Include("~/scripts/site.js");
            decScripts.Include("~/scripts/common/alignment.js");
            decScripts.Include("~/scripts/common/cssselectors.js");
            decScripts.Include("~/scripts/common/reportgrid.js");

            // action scripts
            decScripts.Include("~/scripts/actions/actionExecuter.js");
            decScripts.Include("~/scripts/actions/groupActions/groupContextMenu.js");
            decScripts.Include("~/scripts/actions/groupActions/gcm.actionLoader.js");
            decScripts.Include("~/scripts/actions/groupActions/gcm.actionExecuter.js");
            decScripts.Include("~/scripts/actions/actionhandlers.js");
            decScripts.Include("~/scripts/flow/flowInputDialog.js");

            // navigation
            decScripts.Include("~/scripts/navigation.Helper.js");

            // decisions menu scripts
            decScripts.Include("~/scripts/helpers/decisions.helpers.js");
            decScripts.Include("~/scripts/navigation.js");

            // notification
            decScripts.Include("~/Scripts/notification/NotificationManager.js");

            // dialog
            decScripts.Include("~/scripts/dialog/dialog.errorpopup.js");
            decScripts.Include("~/scripts/dialog/dialog.notification.js");

            // settings cache
            decScripts.Include("~/scripts/designers/settingscache.js");

            // file upload
            decScripts.Include(
                  "~/scripts/fineuploader.js",
                  "~/scripts/fineUploader/chunkuploader.js",
                  "~/scripts/fineUploader/fileupload.editor.js",
                  "~/scripts/fineUploader/decisions.fineUploader.js",
                  "~/scripts/fineUploader/fileupload.js",
                  "~/Scripts/editors/MultiFilePickerEditor.js",               
                  "~/Scripts/editors/linkarray.editor.js",
                  "~/Scripts/editors/gridpopup.editor.js",
                  "~/Scripts/ArrayEditor.js");

			// Logging and init come before the portal scripts added by the wildcard on the next
			// line.
			decScripts.Include("~/scripts/Decisions.Logging.js");
			decScripts.Include("~/scripts/init.js");
            // Every .js file directly in the portal folder is included, in the order the bundle
            // enumerates them.
            decScripts.Include("~/scripts/portal/*.js");

            // dialogHelper
            decScripts.Include("~/scripts/Decisions.FormHelper/Decisions.DialogHelper.js");

            // containers
            decScripts.Include("~/scripts/layouts/Decisions.Containers.js");

            // The left panel helper and UI layout scripts follow the container script included
            // just before them.
            decScripts.Include("~/scripts/Layouts/Decisions.LeftPanelHelper.js");
            decScripts.Include("~/scripts/Layouts/Decisions.UI.js");
            decScripts.Include("~/scripts/layouts/layout.js");

            // decisions menu scripts
            decScripts.Include("~/scripts/Helpers/menu.helpers.js");
            decScripts.Include("~/scripts/decisions.menu.js");

            // Load TypeScript Helpers and Enums before Components!
            decScripts.Include("~/scripts/Decisions.Components.js");
            decScripts.Include("~/scripts/Helpers/local.events.TypeScripts.js");
            decScripts.Include("~/scripts/local_events.js");
            decScripts.Include("~/scripts/Decisions.Container.Helper.js");
            decScripts.Include("~/scripts/Decisions.NavigationItemStorage.js");
            decScripts.Include("~/scripts/flow/execution/resumeflow.js");
            decScripts.Include("~/scripts/Decisions.ClientEvents.js");
            decScripts.Include("~/scripts/eventListener/clientlistener.js");

            // formhelper
            decScripts.Include("~/scripts/Decisions.FormHelper/Decisions.FormHelper.js");
            decScripts.Include("~/scripts/designers/utils.js");

            decScripts.Include("~/scripts/common/utils/utils.js");
            decScripts.Include("~/scripts/common/utils/array.utils.js");
            decScripts.Include("~/scripts/common/utils/number.utils.js");
            decScripts.Include("~/scripts/common/utils/string.utils.js");
            decScripts.Include("~/scripts/common/utils/type.utils.js");
            decScripts.Include("~/scripts/common/utils/dom.utils.js");

            decScripts.Include("~/scripts/Helpers/Decisions.ControlDispose.js");
            decScripts.Include("~/scripts/Decisions.CompactTagHelper.js");

            // local service
            decScripts.Include("~/scripts/Decisions.LocalServices.js");

            // controls
            decScripts.Include("~/scripts/Decisions.Controls/Decisions.Controls.js");
            // Page components follow the core controls script included on the line above.
            decScripts.Include("~/scripts/Decisions.Controls/Decisions.PageComponents.js");
            decScripts.Include("~/Scripts/FormControls/FileUpload.js");
            decScripts.Include("~/scripts/Helpers/Decisions.ControlDispose.js");

            decScripts.Include("~/scripts/DecisionsDatePicker.js");

            // reporting
            decScripts.Include("~/scripts/report-helper.js");
            decScripts.Include("~/scripts/rvsp/reportheader/reportheader.js");
            decScripts.Include("~/scripts/rvsp/gridView/rvsp.gridView.js");
            decScripts.Include("~/scripts/rvsp/gridView/gridView.FilterDialog.js");
            decScripts.Include("~/scripts/rvsp/runtimefilters.js");

            // help system (f1 help)
            decScripts.Include("~/scripts/Decisions.HelpSystemHelper.js");
            //Matrix
            decScripts.Include("~/scripts/matrix_helper.js");
            decScripts.Include("~/scripts/Decisions.ImpersonationHelper.js");

            // designer hooks
            decScripts.Include("~/scripts/Decisions.Designers.Helper.js");
            decScripts.Include("~/scripts/designers/designer.loaders.js");

            // scriptloader
            decScripts.Include("~/scripts/common/scriptloader.js");

            // common dropdown

            decScripts.Include("~/scripts/common-dropdown.js");

            // moment
            decScripts.Include("~/scripts/moment.js");

            // clientization
            decScripts.Include("~/scripts/globalize/globalize.js");
            // Culture data comes after globalize.js, because it registers cultures with the object
            // that library defines.
            decScripts.Include("~/scripts/globalize/cultures/globalize.cultures.js");

            //formhost
            decScripts.Include("~/Scripts/Decisions.Controls/Decisions.FormHost.js");
            decScripts.Include("~/scripts/common/preview.js");

            // reporting ui
            decScripts.Include("~/scripts/rvsp/reportPicker/rvsp.ReportsTree.js");

            // editors
            decScripts.Include("~/scripts/editors/Editors.js");
            // Editors.js is included on the line above, ahead of the Active Directory picker
            // content.
            decScripts.Include("~/scripts/ActiveDirectoryPicker/ActiveDirectoryPickerContent.js");

            //portal
            decScripts.Include("~/scripts/portalnavigation/portalnavigation.js");

            decScripts.Include("~/scripts/ColorEditor/ColorConverterHelpers.js");
            decScripts.Include("~/scripts/ColorEditor/ColorStyleHelpers.js");

            decScripts.Include("~/Scripts/common/thumbnail.js");
            decScripts.Include("~/Scripts/common/calendar.js");
            decScripts.Include("~/Scripts/common/datePicker.js");
            decScripts.Include("~/Scripts/common/datetimePicker.js");

            decScripts.Include("~/Scripts/accounting/accounting.js");
            decScripts.Include("~/Scripts/FormControls/numberBox.js");
            decScripts.Include("~/Scripts/common/numberSpinner.js");
            decScripts.Include("~/Scripts/jquery.timepicker.js");
            decScripts.Include("~/Scripts/common/timepicker.js");
            decScripts.Include("~/Scripts/common/radiobuttonlist.js");
            decScripts.Include("~/Scripts/common/simplelist.js");
            decScripts.Include("~/Scripts/common/checkboxlist.js");
            decScripts.Include("~/Scripts/common/autocompletebox.js");
            decScripts.Include("~/Scripts/common/linklist.js");
            decScripts.Include("~/Scripts/common/sortablechecklist.js");
            decScripts.Include("~/Scripts/common/numberbox.js");
            decScripts.Include("~/Scripts/common/dynamicdatagrid.enums.js");
            // The data grid control comes after its enums file, which is included on the line
            // before.
            decScripts.Include("~/Scripts/Decisions.Controls/dynamicdatagrid.js");
            decScripts.Include("~/Scripts/common/togglebutton.js");
            decScripts.Include("~/Scripts/FormControls/documentviewer.js");
            decScripts.Include("~/Scripts/FormControls/multiSelectDropdown.js");
            decScripts.Include("~/Scripts/common/compacttag.js");
            
            //scripts for editors
            decScripts.Include("~/Scripts/common/csveditor.js");
            // The masked-input jQuery plugin must come before maskedtextbox.js, which uses it.
            decScripts.Include("~/scripts/external/masked-input/jquery.maskedinput-1.3.js");
            decScripts.Include("~/Scripts/common/maskedtextbox.js");
            decScripts.Include("~/Scripts/FormControls/imageGallery.js");
            decScripts.Include("~/Scripts/common/zoomImage.js");
            decScripts.Include("~/Scripts/FormControls/slider.js");
            // Desktop validation chain: base processor, then the regular (non-mobile) editor
            // processor, then the global processor and the engine.
            decScripts.Include("~/scripts/propertygrid/pg.baseFormValidationProcessor.js");
            decScripts.Include("~/scripts/propertygrid/pg.editorValidationProcessor.js");
            decScripts.Include("~/scripts/propertygrid/pg.globalValidationProcessor.js");
            decScripts.Include("~/scripts/propertygrid/pg.validationEngine.js");
            decScripts.Include("~/scripts/PropertygridHelper.js");

            //entitybuilder
            decScripts.Include("~/scripts/editors/entitybuilder.js");

            //flipcontainer
            decScripts.Include("~/scripts/common/flipcontainer.js");
            //responsive grid
            decScripts.Include("~/scripts/common/responsivegrid.js");
            // SVG icons, edges and style properties are part of the shared controls block that the
            // list, tree and tab scripts below belong to.
            decScripts.Include("~/scripts/common/svg.icons.js");
            decScripts.Include("~/scripts/common/edges.js");
            decScripts.Include("~/scripts/common/styleprops.js");
            
            decScripts.Include("~/scripts/common/listbox.js");
            decScripts.Include("~/scripts/common/listbox.item.js");
            decScripts.Include("~/scripts/common/listbox.restorableitem.js");
            decScripts.Include("~/scripts/common/favicon.js");
            decScripts.Include("~/scripts/common/searchbox.js");
            decScripts.Include("~/scripts/common/checkbox.js");
            decScripts.Include("~/scripts/common/dptree.js");
            //tabs control
            decScripts.Include("~/scripts/common/dptabs.js");
            decScripts.Include("~/scripts/common/datadeftree.js");
            decScripts.Include("~/scripts/common/generictree.js");
            decScripts.Include("~/scripts/common/popuplayer.js");
            decScripts.Include("~/scripts/common/controls.js");
            decScripts.Include("~/scripts/common/combobox.js");
            decScripts.Include("~/scripts/common/searchdropdown.js");
            decScripts.Include("~/scripts/common/headerpanel.js");
            decScripts.Include("~/scripts/common/card.js");
            decScripts.Include("~/scripts/common/stack.js");
            decScripts.Include("~/scripts/common/split.js");
            // Assignment and approval-chain folders are included by wildcard, so new scripts
            // placed there are picked up without code changes.
            decScripts.Include("~/scripts/assignment/*.js");
            decScripts.Include("~/scripts/approvalchain/*.js");
            //entitypicker
            decScripts.Include("~/scripts/editors/entitypicker.js");
            decScripts.Include("~/scripts/entitypicker/*.js");

            //variable editors
            decScripts.Include("~/Scripts/editors/datadescriptionpath.editor.js");
            decScripts.Include("~/Scripts/editors/datadefinitions.editor.js");
            decScripts.Include("~/Scripts/editors/timespan.editor.js");

            //colorpicker 
            decScripts.Include("~/scripts/ColorEditor/*.js");

            // imagepicker
            decScripts.Include("~/scripts/imagepicker/imageinfoeditor.js");
            // The image picker parts come before imagepicker.js, the last of the four.
            decScripts.Include("~/scripts/imagepicker/imagepicker.forms.js");
            decScripts.Include("~/scripts/imagepicker/imagepicker.imagepreview.js");
            decScripts.Include("~/scripts/imagepicker/imagepicker.js");

            // dialog scripts            
            decScripts.Include("~/scripts/dialog/dialog.js");
            // Dialog variants follow dialog.js, the base they extend.
            decScripts.Include("~/scripts/dialog/dialog.form.js");
            decScripts.Include("~/scripts/dialog/dialog.propertygrid.js");
            decScripts.Include("~/scripts/dialog/dialog.save.js");
            decScripts.Include("~/scripts/dialog/dialog.input.js");
            decScripts.Include("~/scripts/dialog/dialog.message.js");

            // designer scripts
            decScripts.Include("~/scripts/designers/common/contexteditor.js");
            // The tree script comes before the async tree builder, matching the order used in the
            // mobile bundle.
            decScripts.Include("~/scripts/designers/common/tree.js");
            decScripts.Include("~/scripts/designers/asynctreebuilder.js");

            // creation
            decScripts.Include("~/scripts/designers/creation/create.handlers.js");
            // Creation scripts in order: handlers, then the UI, then registration.
            decScripts.Include("~/scripts/designers/creation/create.ui.js");
            decScripts.Include("~/scripts/designers/creation/create.registration.js");

            // richtextinput
            decScripts.Include("~/scripts/richtextinput/richtextinput.js");

            // mergefieldselector
            decScripts.Include("~/scripts/merge/mergeeditor.js");
            // image picker
            decScripts.Include("~/scripts/common/imagepicker.js");

            // Versioning is added after the last include in the list above, and then the bundle is
            // registered.
            decScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(decScripts);

            // The base layout bundle carries jQuery 1.10.2 itself, so it comes before the jQuery
            // plugins and helpers listed after it.
            var layoutScripts = new ScriptBundle("~/bundles/layoutScripts");

            layoutScripts.Include("~/scripts/jquery-1.10.2.js");
            layoutScripts.Include("~/scripts/jquery.cookie.js");
            layoutScripts.Include("~/scripts/jquery.helper.js");
            layoutScripts.Include("~/scripts/Helpers/jquery.helper.js");
            // Modernizr, the Silverlight scripts and the spinner also travel in the layout bundle.
            layoutScripts.Include("~/scripts/modernizr-2.6.2.js");
            layoutScripts.Include("~/scripts/silverdark.js");
            layoutScripts.Include("~/scripts/Silverlight.js");
            layoutScripts.Include("~/scripts/common/spinner.js");
            layoutScripts.Include("~/scripts/pageparts/designerfolderfilter.js");
            layoutScripts.Include("~/scripts/pageparts/appstore.js");
            layoutScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(layoutScripts);

            // The minified jqPlot core is listed before its helper and plugins, which add
            // renderers and features to it.
            var jqPlotsScripts = new ScriptBundle("~/bundles/jqPlotsScripts");
            jqPlotsScripts.Include(
                "~/scripts/jquery.jqplot.min.js",
                "~/scripts/jqPlot.helper.js",
                "~/scripts/jqPlotPlugins/jqplot.categoryAxisRenderer.min.js",
                "~/scripts/jqPlotPlugins/jqplot.pointLabels.min.js",
                "~/scripts/jqPlotPlugins/jqplot.highlighter.min.js"
            );
            jqPlotsScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(jqPlotsScripts);

            // The support libraries are listed before the two Wijmo packages that use them.
            var wijmoScripts = new ScriptBundle("~/bundles/wijmoScripts");

            wijmoScripts.Include(
                "~/scripts/wijmo/jquery.bgiframe.js",
                "~/scripts/wijmo/globalize.min.js",
                "~/scripts/wijmo/jquery.mousewheel.min.js",
                "~/scripts/wijmo/raphael.js",
                "~/scripts/wijmo/jquery.tmpl.min.js",
                "~/scripts/wijmo/jquery.wijmo-open.all.3.20153.84.js",
                "~/scripts/wijmo/jquery.wijmo-pro.all.3.20153.84.js"
                );

           
            // The local Wijmo helper comes last, after both Wijmo packages are present.
            wijmoScripts.Include("~/scripts/Decisions.Wijmo.Helper.js");

            wijmoScripts.Transforms.Add(new FileBundleTransformVersioning());

            bundles.Add(wijmoScripts);
            // The stylesheet for the Wijmo scripts above is registered as its own one-file bundle,
            // without a versioning transform.
            bundles.Add(new StyleBundle("~/bundles/wijmoProAll")
                .Include("~/content/wijmo/jquery.wijmo-pro.all.3.20153.84.min.css"));

            // Later stylesheets override earlier ones for equal specificity, so jquery-ui.css and
            // the jstree3 themes take precedence over the older jQuery UI files listed first.
            var commonStyles = new StyleBundle("~/content/commonStyles");
            commonStyles.Include("~/content/jquery-ui-1.8.16.custom.css");
            commonStyles.Include("~/content/jstree-default.css");
            commonStyles.Include("~/content/jquery.ui.spinner.css");
            commonStyles.Include("~/styles/token-input-facebook.css");
            commonStyles.Include("~/content/jquery.ui.theme.css");
            commonStyles.Include("~/content/jquery.autocomplete.css");
            commonStyles.Include("~/content/jQuery.UI/jquery-ui.css");
            commonStyles.Include("~/content/jstree/jstree3-default.css");
            commonStyles.Include("~/content/jstree/jstree3-designer.css");
            commonStyles.Include("~/content/jstree/jstree3-epick.css");
            commonStyles.Include("~/styles/merge_styles.css");
            commonStyles.Include("~/styles/favicon.css");
            commonStyles.Include("~/styles/entitypicker.css");
            commonStyles.Include("~/styles/entitybuilder.css");
            commonStyles.Include("~/styles/newregistration.css");
            commonStyles.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(commonStyles);

            // Grid styles get no versioning transform, unlike most other bundles.
            var gridStyles = new StyleBundle("~/content/styles/gridStyles");
            gridStyles.Include("~/content/jqGrid/ui.jqgrid.css");
            bundles.Add(gridStyles);

            // Upload styles are kept separate from the main style bundle, so only pages that
            // render this path load them.
            var fileUploadStyles = new StyleBundle("~/bundles/fileUpload");
            fileUploadStyles.Include("~/styles/fileuploader.css");
            fileUploadStyles.Include("~/styles/multifileupload.css");
            fileUploadStyles.Include("~/styles/singlefileupload.css");
            fileUploadStyles.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(fileUploadStyles);

            // Single spinner stylesheet, also registered without a versioning transform.
            var spinnerStyles = new StyleBundle("~/bundles/spinnerBundle");
            spinnerStyles.Include("~/styles/spinner.css");
            bundles.Add(spinnerStyles);

            // Main portal styles. The time picker stylesheet from the Content folder sits in this
            // bundle next to the files from the styles folder.
            var decCss = new StyleBundle("~/bundles/styleDotCss");
            decCss.Include("~/styles/portal.propertygrid.css");
            decCss.Include("~/styles/htmleditorstyle.css");
            decCss.Include("~/styles/portal.css");
            decCss.Include("~/styles/portalcomponents.css");
            decCss.Include("~/styles/csveditor.css");
            decCss.Include("~/styles/imageGallery.css");
            decCss.Include("~/styles/currencybox.css");
            decCss.Include("~/Content/TimePicker/jquery.timepicker.css");
            decCss.Include("~/styles/mappingeditor.css");
            decCss.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(decCss);

            // datatype bundles
            string instancename = ServerConfigurationClient.GetServerConfiguration().DefaultInstanceName;

            // Same layout as in the mobile registration: two data type scripts from the default
            // instance's own folder.
            ScriptBundle dataTypes = new ScriptBundle("~/bundles/DataTypes");
            dataTypes.Include("~/scripts/lib/decisions/" + instancename + "/datatypes.js");
            dataTypes.Include("~/scripts/lib/decisions/" + instancename + "/datatypes._base.js");
            dataTypes.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(dataTypes);

            // A one-file diagram library bundle, kept separate so only pages that render it load
            // it.
            var gojs = new ScriptBundle("~/bundles/gojs");
            gojs.Include("~/scripts/GoJS/go-debug.js");
            gojs.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(gojs);

            // Extra shapes are registered as their own bundle; a page renders it together with
            // ~/bundles/gojs.
            var gojsExtras = new ScriptBundle("~/bundles/gojs-extras");
            gojsExtras.Include("~/scripts/GoJS/go.extra-shapes.js");
            gojsExtras.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(gojsExtras);


            // Dependency browser script with its own bundle path.
            var dependencyBrowser = new ScriptBundle("~/bundles/dependencybrowser");
            dependencyBrowser.Include("~/scripts/designers/dbrowser.js");
            dependencyBrowser.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(dependencyBrowser);

            // This editor bundle and the report field selector bundle each include their own copy
            // of layer.js, SuggestionBox.js and DropDown.js, so either one can be rendered alone.
            var textMergeFieldSelectorEditorScripts = new ScriptBundle("~/bundles/textMergeFieldSelectorEditorScripts");

            textMergeFieldSelectorEditorScripts.Include("~/Scripts/editors/TextMergeFieldSelectorEditor.js");
            textMergeFieldSelectorEditorScripts.Include("~/Scripts/designers/common/layer.js");
            textMergeFieldSelectorEditorScripts.Include("~/Scripts/editors/SuggestionBox.js");
            textMergeFieldSelectorEditorScripts.Include("~/Scripts/editors/DropDown.js");
            textMergeFieldSelectorEditorScripts.Include("~/Scripts/editors/MergeFieldSelector.js");

            textMergeFieldSelectorEditorScripts.Transforms.Add(new FileBundleTransformVersioning());

            bundles.Add(textMergeFieldSelectorEditorScripts);

            // Its own copies of the shared layer, suggestion and dropdown scripts come first, then
            // the selector and its tree data loader.
            var reportFieldSelectorEditorScripts = new ScriptBundle("~/bundles/ReportFieldSelectorEditorScripts");

            reportFieldSelectorEditorScripts.Include("~/Scripts/designers/common/layer.js");
            reportFieldSelectorEditorScripts.Include("~/Scripts/editors/SuggestionBox.js");
            reportFieldSelectorEditorScripts.Include("~/Scripts/editors/DropDown.js");
            reportFieldSelectorEditorScripts.Include("~/Scripts/ReportFieldSelector/ReportFieldSelectorEditor.js");
            reportFieldSelectorEditorScripts.Include("~/Scripts/merge/MergeTreeDataLoader.js");

            reportFieldSelectorEditorScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(reportFieldSelectorEditorScripts);

            // Single-file bundle for the service catalog tree.
            var serviceCatalogTreeScripts = new ScriptBundle("~/bundles/servicecatalogtree");

            serviceCatalogTreeScripts.Include("~/Scripts/serviceCatelog/ServiceCatalogTreeControl.js");

            serviceCatalogTreeScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(serviceCatalogTreeScripts);

            // The caret plugin comes before the at-who plugin that uses it, and the timeline parts
            // come before foldertimeline.js.
            ScriptBundle timelineScripts = new ScriptBundle("~/bundles/foldertimeline");
            timelineScripts.Include(
                "~/Scripts/common/contrastcolor.js",
                "~/Scripts/jquery.caret.js",
                "~/Scripts/jquery.atwho.js",
                "~/Scripts/timeline/ftl.commentbox.js",
                "~/Scripts/timeline/ftl.actions.js",
                "~/Scripts/timeline/ftl.stateheaders.js",
                "~/Scripts/timeline/ftl.filterheader.js",
                "~/Scripts/timeline/foldertimeline.js"
            );
            timelineScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(timelineScripts);


            // tileBundle holds only tilepart.js. tilesBundle below repeats it and adds
            // tilespart.js, so a page renders one of the two.
            ScriptBundle tilePartScripts = new ScriptBundle("~/bundles/tileBundle");
            tilePartScripts.Include(
                "~/Scripts/pageparts/tilepart.js");
            tilePartScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(tilePartScripts);

            ScriptBundle tilesPartScripts = new ScriptBundle("~/bundles/tilesBundle");
            tilesPartScripts.Include(
                "~/Scripts/pageparts/tilepart.js",
                "~/Scripts/pageparts/tilespart.js");
            tilesPartScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(tilesPartScripts);

            // The time picker bundle holds the jQuery time picker and the local Timepicker script
            // that follows it.
            ScriptBundle timePickerBundle = new ScriptBundle("~/bundles/timePickerBundle");
            timePickerBundle.Include("~/Scripts/jquery.timePicker.js");
            decScripts.Include("~/scripts/external/masked-input/jquery.maskedinput-1.3.js");
            timePickerBundle.Include("~/Scripts/Decisions.Timepicker.js");
            timePickerBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(timePickerBundle);

            // The date/time picker script comes before the portal script that uses it.
            ScriptBundle datePickerBundle = new ScriptBundle("~/bundles/datePickerBundle");
            datePickerBundle.Include("~/Scripts/DateTimePicker.js");
            datePickerBundle.Include("~/Scripts/portal.dateAndTimePicker.js");
            datePickerBundle.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(datePickerBundle);

            // A single script under its own bundle path.
            ScriptBundle runAssignmentsSilverPartScripts = new ScriptBundle("~/bundles/runAssignmentsSilverPart");
            runAssignmentsSilverPartScripts.Include(
                "~/Scripts/RunAssignmentsSilverPart/runAssignmentsSilverPart.js");
            runAssignmentsSilverPartScripts.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(runAssignmentsSilverPartScripts);

            // The touch-punch plugin also has a desktop bundle of its own, separate from its copy
            // in the mobile jQuery UI bundle.
            ScriptBundle jqueryUiTouchPunch = new ScriptBundle("~/bundles/jqueryUiTouchPunch");
            jqueryUiTouchPunch.Include("~/Scripts/external/touch-punch/jquery.ui.touch-punch.js");
            jqueryUiTouchPunch.Transforms.Add(new FileBundleTransformVersioning());
            bundles.Add(jqueryUiTouchPunch);

        }

        /// <summary>
        /// Replaces the built-in mobile display mode with one that uses the app's own device test.
        /// The new mode is inserted at index 0, so it is tried before the default mode for every
        /// view lookup.
        /// </summary>
        private static void EvaluateDisplayMode()
        {
            //add mobile display mode
            var displayMode = DisplayModeProvider.Instance.Modes.FirstOrDefault(x => x.DisplayModeId == DisplayModeProvider.MobileDisplayModeId);
            // The built-in mode is removed first, so only one mode with the id "Mobile" remains.
            if (displayMode != null)
            {
                DisplayModeProvider.Instance.Modes.Remove(displayMode);
            }

            // When the condition is true, MVC looks for Name.Mobile.cshtml first and falls back to
            // Name.cshtml if that file does not exist.
            DisplayModeProvider.Instance.Modes.Insert(0, new DefaultDisplayMode(MOBILE_VIEW_NAME)
            {
                ContextCondition = ctx => ZalvoVia.Mvc.Host.Helpers.Helpers.IsMobileOrMobileTablet(ctx.ApplicationInstance.Context)
            });
        }

        private bool IsContentRequest()
        {
            string[] noCacheExtensions = { ".png", ".jpg", ".css", ".js", ".gif", ".bmp", ".axd" };

            bool isContent = false;
            if (HttpContext.Current != null && HttpContext.Current.Request != null)
            {
                string requestPath = HttpContext.Current.Request.Url.AbsoluteUri;
                // LastIndexOf must be greater than 0, so a URI whose only dot is at position 0 is
                // never treated as content.
                if (requestPath.LastIndexOf(".", System.StringComparison.OrdinalIgnoreCase) > 0)
                {
                    string requestExt = requestPath.Substring(requestPath.LastIndexOf('.'), requestPath.Length - requestPath.LastIndexOf('.'));
                    // The extension is lowercased before the lookup, so ".JS" and ".Png" match as
                    // well.
                    if (!string.IsNullOrEmpty(requestExt) && noCacheExtensions.Contains(requestExt.ToLower()))
                    {
                        isContent = true;
                        // Marks the response as cacheable by the browser and any shared cache.
                        Response.Cache.SetCacheability(HttpCacheability.Public);
                        // TimeSpan(7, 0, 0, 0) is seven days, sent as max-age=604800 seconds.
                        Response.Cache.SetMaxAge(new TimeSpan(7, 0, 0, 0));
                    }
                }
            }
            return isContent;
        }

        /// <summary>
        /// ASP.NET raises Session_End only for in-process session state; with other session stores
        /// this cleanup never runs.
        /// </summary>
        protected void Session_End(object sender, EventArgs e)
        {
            // Removes the cached account id for the session that is ending.
            UserSpecificCache.RemoveAccountIdForSession();
        }


        /// <summary>
        /// Runs just before headers are sent on every response. Access to Response.Headers needs
        /// the IIS integrated pipeline.
        /// </summary>
        protected void Application_PreSendRequestHeaders()
        {
            // Strips the Server, ASP.NET version, MVC version and X-Powered-By headers, so
            // responses do not name the server software.
            Response.Headers.Remove("Server");
            Response.Headers.Remove("X-AspNet-Version");
            Response.Headers.Remove("X-AspNetMvc-Version");
            Response.Headers.Remove("X-Powered-By");
        }

    }
}
