/*
 * Builds and handles the editor context through which a user installs an app from a configured app
 * store. CreateInstallAppContext looks up the store and module, wraps a new InstallAppContext in a
 * composite context provider, adds a flow-parameter provider for force-copied apps that declare
 * parameters, registers the composite and returns its id. When editing ends, the handler runs the
 * install only if the result is Saved, first copying the entered flow parameters, and in every
 * case unregisters the context and detaches itself. InstallAppContext gathers the new app name and
 * optional type renames, which RenameTypeContext validates and turns into final names.
 */
using Decisions.DesignerRepository.Client;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;


namespace TorveNor.ServiceLayer.Services.DesignerRepository.Client
{
    public static class AppStoreContext
    {
        private static void InstallAppContext_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // A null sender is ignored outright, without any unregistering.
            if(sender == null)
            {
                return;
            }
            if(args.Result == EditCompleteType.Saved)
            {
                // Only a composite holding a ReflectionContextProvider whose target is an
                // InstallAppContext leads to an install; any other shape falls through to cleanup.
                var composite = sender as CompositeContextProvider;
                if (composite != null)
                {
                    var reflectionProvider = composite.GetProviders().FirstOrDefault(p => p is ReflectionContextProvider) as ReflectionContextProvider;
                    if (reflectionProvider != null)
                    {
                        var installAppContext = reflectionProvider.Target as InstallAppContext;
                        if (installAppContext != null)
                        {

                            var dataProvider = composite.GetProviders().FirstOrDefault(p => p is DefinedDataContextProvider) as DefinedDataContextProvider;
                            if (dataProvider != null)
                            {
                                // Entries that are null or have a null value are dropped, so only
                                // filled-in flow parameters reach the install as name/value pairs.
                                installAppContext.FlowParameters = dataProvider.Data.Where(d => d != null && d.Value != null).Select(d => new DataPair(d.Name, d.Value)).ToArray();
                            }

                            // The install starts only after the parameters are copied, because
                            // ProcessInstall passes FlowParameters on.
                            installAppContext.ProcessInstall();
                        }
                    }
                }
            }


            // Cleanup runs for every result, cancelled as well as saved, so each registered
            // install context serves a single edit.
            if (!string.IsNullOrWhiteSpace(sender.ContextID) && ContextProviderRegistration.IsRegistered(sender.ContextID))
            {
                ContextProviderRegistration.UnregisterProvider(sender.ContextID);
            }

            // Removing the handler means a later edit-complete event from the same provider does
            // nothing here.
            sender.AfterEditComplete -= InstallAppContext_AfterEditComplete;

        }
        
        internal static string CreateInstallAppContext(string appStoreId, string appName, string targetFolderId)
        {

            // The store is looked up by id among the configurations in the application storage
            // folder; an unknown id throws a LoggedException.
            var appStore = AppStoreHelper.GetAppStoreConfigurations().FirstOrDefault(appstore => appstore.Id == appStoreId);
            if(appStore == null)
            {
                throw new LoggedException("AppStore configuration is not found by Id: " + appStoreId);
            }

            // Modules come from the in-memory AppStorage cache; while that cache is still null,
            // GetFromAppstore queues a refresh and returns an empty array, so this lookup throws
            // until the refresh has completed.
            var app = AppStorage.GetFromAppstore(appStore).FirstOrDefault(m => m.ModuleName == appName);

            if(app == null)
            {
                throw new LoggedException("No module found with name '" + appName + "' in appstore '" + appStore.EntityName + "'");
            }

            CompositeContextProvider composite = new CompositeContextProvider();
            // The handler is attached before registration, so the edit-complete event of this
            // composite reaches InstallAppContext_AfterEditComplete.
            composite.AfterEditComplete += InstallAppContext_AfterEditComplete;

            ReflectionContextProvider contextProvider = new ReflectionContextProvider(new InstallAppContext(appStoreId, appName, targetFolderId));
         
            composite.AddProvider("Install Settings", contextProvider);
            // The Flow Parameters provider exists only for force-copied apps that declare
            // parameters; otherwise the handler finds no data provider and FlowParameters stays
            // null.
            if (app.ForceCopy && app.FlowParameters.IsNotEmpty())
            {
                DefinedDataContextProvider flowParams = new DefinedDataContextProvider(app.FlowParameters);
                composite.AddProvider("Flow Parameters", flowParams);
            }

            // The registration id is returned to the caller; the handler later unregisters the
            // provider by its ContextID.
            string id = ContextProviderRegistration.RegisterContext(composite);
            return id;
        }
    }
    /// <summary>
    /// Categories 0 and 1 define the Settings and Advanced Settings groups that the property
    /// attributes below refer to.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Settings")]
    [CategoryClassification(1, "Advanced Settings")]
    public class InstallAppContext : IValidationSource
    {


        /// <summary>
        /// The constructor repeats the store and module lookup, with the same LoggedExceptions,
        /// because it also needs the module's types and supported version.
        /// </summary>
        public InstallAppContext(string appStoreId, string appName, string targetFolderId)
        {
            this.appStoreId = appStoreId;
            this.appName = appName;
            this.targetFolderId = targetFolderId;

            var appStore = AppStoreHelper.GetAppStoreConfigurations().FirstOrDefault(appstore => appstore.Id == appStoreId);
            if (appStore == null)
            {
                throw new LoggedException("AppStore configuration is not found by Id: " + appStoreId);
            }
            var app = AppStorage.GetFromAppstore(appStore).FirstOrDefault(m => m.ModuleName == appName);

            if (app == null)
            {
                throw new LoggedException("No module found with name '" + appName + "' in appstore '" + appStore.EntityName + "'");
            }

            // copy actual types to rename typeinfo
            if (app.ForceCopy && !string.IsNullOrEmpty(app.RootFolderId) && app.Types.IsNotEmpty())
            {
                // Each type starts mapped to itself, so NewName equals OldName and, with
                // AutoRename defaulting to true, resolves to the app-prefixed name; apps that fail
                // any of the three conditions leave RenameTypes null.
                RenameTypes = app.Types.Select(t => new RenameTypeContext(t, t)).ToArray();
            }

            // Kept for GetValidationIssues, which compares it with the running platform version.
            supportedOnVersion = app.AppSupportedOnVersion;
        }

        private string appStoreId;
        private string appName;

        private string targetFolderId;

        [PropertyClassification(new string[]
        {
            "Settings"
        }, "New App Name", 0)]
        [RequiredProperty("Name is required")]
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        string name;


        [PropertyClassification(new string[]
        {
            "Settings"
        }, "Show Advanced Settings", 1)]
        public bool ShowAdvanced
        {
            get { return showAdvanced; }
            set
            {
                showAdvanced = value;
            }
        }
        bool showAdvanced;

        /// <summary>
        /// Rename Types sits in Advanced Settings, and BooleanPropertyHidden binds its visibility
        /// to ShowAdvanced.
        /// </summary>
        [PropertyClassification(new string[]
        {
            "Advanced Settings"
        }, "Rename Types", 0)]
        [LinkArrayEditor]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public RenameTypeContext[] RenameTypes { get; set; }


        /// <summary>
        /// Builds the map passed to the installer from each old type name to its final name. For
        /// app name Sales and an auto-renamed type Types.Order, the entry is Types.Order to
        /// Sales.Types.Order; a repeated OldName keeps the last entry's value, and a null
        /// RenameTypes gives an empty map.
        /// </summary>
        private Dictionary<string, string> GetRenameTypesMap()
        {
            var map = new Dictionary<string, string>();
            if (this.RenameTypes != null)
            {
                foreach (var r in RenameTypes)
                {
                    map[r.OldName] = r.GetNameForApp(this.Name);
                }
            }

            return map;
        }


        /// <summary>
        /// Hidden from the editor; the edit-complete handler fills it from the Flow Parameters
        /// provider.
        /// </summary>
        [PropertyHidden()]
        public DataPair[] FlowParameters { get; set; }

        /// <summary>
        /// Passes store id, module name, target folder, new app name, rename map and flow
        /// parameters to AppInstallation.StartInstallApp; within this class it is called only from
        /// the edit-complete handler after a save.
        /// </summary>
        internal void ProcessInstall()
        {
            AppInstallation.StartInstallApp(this.appStoreId, this.appName, this.targetFolderId, this.Name, GetRenameTypesMap(), this.FlowParameters);
        }

        private string supportedOnVersion;
        /// <summary>
        /// An empty or unparseable supported version yields no issue. If it parses and
        /// ZenriVia.VERSION_AS_VERSION is lower, for example 7.5 against a required 8.0, a warning
        /// is attached to the Name property.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!string.IsNullOrEmpty(supportedOnVersion))
            {
                Version appVersion = null;
                if (Version.TryParse(supportedOnVersion, out appVersion))
                {
                    var foundationVersion = ZenriVia.VERSION_AS_VERSION;
                    if (foundationVersion < appVersion)
                    {
                        issues.Add(new ValidationIssue(this, "App is not supported for current installed version.", "App is not supported for current installed version.", BreakLevel.Warning, "Name"));
                    }
                }
            }
            return issues.ToArray();
        }
    }


    [ValidationRules]
    public class RenameTypeContext : IValidationSource
    {
        /// <summary>
        /// Both names start equal when the entry is created from the app's type list.
        /// </summary>
        public RenameTypeContext(string oldName, string newName)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        [ReadonlyEditor]
        [PropertyClassification(new string[]
        {
            "Type Rename"
        }, "Type", 0)]
        public string OldName
        {
            get { return oldName; }
            set
            {
                oldName = value;
            }
        }
        string oldName;

        [PropertyClassification(new string[]
        {
            "Type Rename"
        }, "Auto Prefix App Name", 1)]
        public bool AutoRename
        {
            get { return autoRename; }
            set
            {
                autoRename = value;
            }
        }
        /// <summary>
        /// AutoRename defaults to true, so new entries take the app-prefixed name unless the user
        /// turns it off.
        /// </summary>
        bool autoRename = true;

        [PropertyClassification(new string[]
        {
            "Type Rename"
        }, "New Name", 2)]
        [BooleanPropertyHidden("AutoRename")]
        public string NewName
        {
            get { return newName; }
            set
            {
                newName = value;
            }
        }
        string newName;

        /// <summary>
        /// Checks run only when AutoRename is off. A blank NewName gives one issue; otherwise
        /// several fatal issues can be reported together, so My Type fails at least the dot rule
        /// and the space rule.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (!AutoRename)
            {
                if (string.IsNullOrWhiteSpace(NewName))
                {
                    issues.Add(new ValidationIssue(this, "Must be specified", "", BreakLevel.Fatal, "NewName"));
                }
                else
                {
                    if (OldName == this.newName)
                    {
                        issues.Add(new ValidationIssue(this, "Type name must be different", "", BreakLevel.Fatal, "NewName"));
                    }
                    if (!NewName.Contains("."))
                    {
                        issues.Add(new ValidationIssue(this, "Must have both namespace and typename.  ie:  MyTypes.NewType", "", BreakLevel.Fatal, "NewName"));
                    }
                    if (NewName.Contains(" "))
                    {
                        issues.Add(new ValidationIssue(this, "Type name cannot contain a space", "", BreakLevel.Fatal, "NewName"));
                    }

                    // Dots are removed first so namespace separators are not treated as invalid;
                    // the name passes only if stripping invalid variable-name characters leaves it
                    // unchanged.
                    var newNameWithoutDots = this.newName.Replace(".", "");
                    if (!StringUtils.StripInvalidCharactersFromVariableName(newNameWithoutDots).Equals(newNameWithoutDots))
                    {
                        issues.Add(new ValidationIssue(this, "Type name has invalid characters in it", "", BreakLevel.Fatal, "NewName"));
                    }
                }

            }

            return issues.ToArray();
        }

        /// <summary>
        ///  This will return the new name ... whether auto generated or specified by user.
        /// </summary>
        /// <param name="appName"></param>
        /// <returns></returns>
        internal string GetNameForApp(string appName)
        {
            // The app-prefixed name is used when AutoRename is on, or when NewName is blank or
            // still equal to OldName, so an unchanged entry never keeps its old name.
            if (AutoRename || string.IsNullOrWhiteSpace(NewName) || NewName == OldName)
            {
                return AppStoreHelper.RenameTypeForApp(appName, this.OldName);
            }

            return NewName;
        }

        public override string ToString()
        {
            // The label depends only on the two names, not on AutoRename: differing non-empty
            // names show as old to new, anything else as auto prefix.
            if (this.OldName != this.NewName && !string.IsNullOrEmpty(this.NewName))
            {
                return $"{this.OldName} to {this.NewName}";
            }
            return $"{this.OldName} (auto prefix)";
        }
    }

    /// <summary>
    /// Static Helper class. 
    /// </summary>
    internal class AppStoreHelper
    {
        // HOW TO GET AN APP:
        /*
         * 1. Load Stores from the application storage folder. 
         * 2. for each Store, in a thread, get the module list via GetModulesForAppStore
         * 
         */

        internal static AppStoreConfiguration[] GetAppStoreConfigurations()
        {

            // The folder is read under a system user context disposed at the end of the block, so
            // the lookup runs as the system user rather than as the caller.
            using (DisposableUserContext context = new DisposableUserContext(new SystemUserContext()))
            {
                var appStoreFolder = FolderService.Instance.GetByID(context, ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID);
                if (appStoreFolder == null)
                {
                    // A missing application storage folder throws FolderNotFoundException rather
                    // than returning an empty list.
                    throw new FolderNotFoundException() { FolderID = ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID };
                }
                return appStoreFolder.GetFolderObjects<AppStoreConfiguration>();

            }
        }

        internal static string RenameTypeForApp(string appName, string typeName)
        {
            // Plain concatenation: app Sales and type Types.Order give Sales.Types.Order, with no
            // check for an existing prefix.
            return appName + "." + typeName;
        }

        private static Log log = new Log(typeof(AppStoreHelper));
    }
}
