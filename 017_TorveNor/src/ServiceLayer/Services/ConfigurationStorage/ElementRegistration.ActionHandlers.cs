/*
 * Holds the instance behaviour of ElementRegistration: the callbacks its entity actions run,
 * helpers for edit actions and paths, and the handling of its configuration data. That data is a
 * serialized object graph kept in a separate ElementConfigurationData record whose ID is
 * componentRegistrationDataId. GetData loads that record and caches its bytes in the data field,
 * SetData writes it, ClearData deletes it, and CreateObject and GetObject deserialize it. Most
 * callbacks follow one round trip: deserialize, change one setting, reserialize, then save through
 * ConfigurationStorageService. Read and Save carry the data, inputs, outputs and preview images
 * through import and export streams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Web;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.Utilities.Service;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    public partial class ElementRegistration : AbstractFolderEntity, IWritable, ICloneableData,
        IExportable, IPortable, IImportable, IComparable<ElementRegistration>, IDoNotIndexEntity, IExportAssembly, IPlatformEntityImageProvider,
        IUpdatableDependencies, IOwnedEntity, ICascadeDeleteEntity, IExportValidation, ISearchContentEntity, TorveNor.Data.ORMapper.IORMEntity, IValidationSource, ICloneEntitiesOnCopy, TorveNor.Design.IIntegrationConfigProvider
    {
        #region Entity Members

        /// <summary>
        /// Action callback that treats answer as an Account ID, copies that account's email into
        /// OwnerEmail and stores this registration; an unknown ID throws before anything changes.
        /// </summary>
        private void SetOwner(AbstractUserContext userContext, string entityID, string answer)
        {
            Account fetchedAccount = new ORM<Account>().Fetch(answer);
            if (fetchedAccount == null)
                throw new LoggedException("Account is not found by Id: " + answer);
            this.OwnerEmail = fetchedAccount.EmailAddress;
            this.Store();
        }
        #endregion

        #region Actions

        /// <summary>
        /// Edit-complete handler for flow parameters. A canceled edit changes nothing. Otherwise
        /// every defined data item with a non-null value becomes a name/value pair. The flow is
        /// loaded, given the parameters and saved back only when at least one pair exists.
        /// </summary>
        private void SaveFlowParameters(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == EditCompleteType.Canceled)
            {
                return;
            }
            // Senders that are not a DefinedDataContextProvider are ignored without error.
            DefinedDataContextProvider provider = sender as DefinedDataContextProvider;
            if (provider != null)
            {
                List<DataPair> pairList = new List<DataPair>();
                foreach (AbstractDefinedData data in provider.Data)
                {
                    if (data.Value != null)
                    {
                        pairList.Add(new DataPair(data.Name, data.Value));
                    }
                }
                if (pairList.Count > 0)
                {
                    TorveNor.Design.Flow.Flow flow = FlowEngine.LoadFlowByID(this.ComponentRegistrationId, false, true, false);
                    flow.SetFlowParameters(pairList.ToArray());
                    // The handler receives no user context, so the save runs under the current
                    // thread's context from UserContextHolder.
                    ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), this, WritableHelper.Write(flow));
                }
            }
        }

        /// <summary>
        /// No-op callback with the string-answer signature, for actions that need a handler but
        /// change nothing.
        /// </summary>
        private void DoNothing(AbstractUserContext usercontext, string entityid, string answer)
        {
        }

        /// <summary>
        /// Publishes this flow to the service catalog: a new item with a fresh sequential GUID is
        /// bound to this flow through FlowServiceCatalogItemHandler and stored. An argument that is
        /// not PublishFlowData does nothing.
        /// </summary>
        private void PublishFlow(AbstractUserContext usercontext, object obj)
        {
            PublishFlowData publishFlowData = obj as PublishFlowData;
            if (publishFlowData != null)
            {
                ServiceCatalogItem item = new ServiceCatalogItem();
                item.ServiceCatalogId = SequentialGuid.NewGuid().ToString();
                item.Handler = new Services.ServiceCatalog.ServiceCatalogItemHandlers.FlowServiceCatalogItemHandler(this.componentRegistrationId);
                item.EntityName = publishFlowData.Name;
                item.ShowOnMobile = publishFlowData.ShowOnMobile;
                // The catalog folder is the first folder under "SERVICE CATALOG FOLDER" whose
                // EntityName equals the requested ServiceCatalogName; if none matches, the item is
                // stored with EntityFolderID left unset.
                Folder.Folder serialRoot = Folder.Folder.GetEntitiesInFolder<Folder.Folder>("SERVICE CATALOG FOLDER").FirstOrDefault((TorveNor.ServiceLayer.Services.Folder.Folder c) => c.EntityName == publishFlowData.ServiceCatalogName);
                if (serialRoot != null)
                {
                    item.EntityFolderID = serialRoot.FolderID;
                }
                item.Store();
            }
        }

        /// <summary>
        /// No-op callback with the object-argument signature.
        /// </summary>
        private void DoNothing(AbstractUserContext usercontext, object obj)
        {
        }

        /// <summary>
        /// The query key is the enum name followed by "Id"; e.g. FlowElement with ID abc gives
        /// "?FlowElementId=abc&amp;action=viewapi", made absolute by PortalHelper.
        /// </summary>
        private string GetViewIntegrationDetailsURL(string componentRegistrationId, ElementType elementType)
        {
            return PortalHelper.GetAbsolutePath($"?{elementType}Id={componentRegistrationId}&action=viewapi");
        }

        /// <summary>
        /// Order callback that writes the order into a freshly created flow or rule, reserializes
        /// it and saves it together with elementOrder. isFlow is tested first, so a registration
        /// flagged as both is treated as a flow. For any other element nothing is saved and
        /// elementOrder is left unchanged.
        /// </summary>
        private void SetOrder(AbstractUserContext usercontext, string entityid, int answer)
        {
            byte[] orderData = null;
            if (isFlow)
            {
                Design.Flow.Flow flow = CreateObject<TorveNor.Design.Flow.Flow>();
                flow.Order = answer;
                orderData = ObjectGraphSerializer.Serialize(flow);             
            }
            else if (isRule)
            {
                Rule rule = CreateObject<TorveNor.Design.Flow.Rule>();
                rule.Order = answer;
                orderData = ObjectGraphSerializer.Serialize(rule);
            }

            if (orderData != null)
            {
                this.elementOrder = answer;
                ConfigurationStorageService.Instance.SaveWithConfigurationData(usercontext, this, orderData);
            }
        }

        /// <summary>
        /// Adds a query pair for each input that GetTypeFromDataDescription cannot resolve and that
        /// is not a list, valued with its default from GetDefault. Every pair starts with "&amp;",
        /// so the result is appended after an existing parameter, and an input set with no such
        /// entries gives an empty string.
        /// </summary>
        private string GetURLParams(TorveNor.Design.Flow.Mapping.DataDescription[] dataDescriptions)
        {
            string urlparam = string.Empty;
            foreach (TorveNor.Design.Flow.Mapping.DataDescription inputParam in dataDescriptions)
            {
                bool found;
                ConfigurationStorageService.GetTypeFromDataDescription(inputParam, out found);
                if (!found && !inputParam.IsList)
                {
                    urlparam += $"&{inputParam.Name}={GetDefault(inputParam.Type)}";
                }
            }
            return urlparam;
        }

        /// <summary>
        /// Gives a boxed default instance for non-nullable value types, e.g. 0 for int and False
        /// for bool. Null, nullable and reference types get the literal string "null", so every
        /// result formats into a URL value.
        /// </summary>
        internal static object GetDefault(Type type)
        {
            if (type != null && !type.IsNullable() && type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return "null";
        }

        /// <summary>
        /// Only QuameVex types are looked up by full name and passed to the overload above, with
        /// the result HTML-encoded; any other DecisionsType yields "null".
        /// </summary>
        private static string GetDefault(TorveNor.Design.Flow.Mapping.DecisionsType type)
        {
            if (type is QuameVex)
            {
                return HttpUtility.HtmlEncode(GetDefault((type as QuameVex).FullName.FindTypeByFullName(true)));
            }
            return "null";
        }

        /// <summary>
        /// Behaviour-type callback for flows. typeItem must be a non-null TypeDisplayItem with a
        /// non-null Type, otherwise ArgumentNullException or ArgumentException is thrown before
        /// anything is loaded. The registration is fetched again by entityid rather than taken from
        /// this instance. A missing entity, or one without configuration data, is skipped without
        /// error.
        /// </summary>
        private void SetFlowBehaviorCallBack(AbstractUserContext usercontext, string entityid, object typeItem)
        {
            if (typeItem == null)
            {
                throw new ArgumentNullException("typeItem");
            }
            if (! (typeItem is TypeDisplayItem))
            {
                throw new ArgumentException("typeItem type must be TypeDisplayItem", "typeItem");
            }
            if (((TypeDisplayItem)typeItem).Type == null)
            {
                throw new ArgumentException("TypeDisplayItem.Type is null", "typeItem");
            }
            // The fetch runs under the current thread's user context, while the save below uses
            // the usercontext argument.
            ElementRegistration fetchedEntity = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), entityid, false);
            if (fetchedEntity != null && fetchedEntity.HasConfiguratonData)
            {
                Design.Flow.Flow flow = ObjectGraphSerializer.Deserialize<Design.Flow.Flow>(fetchedEntity.GetData(false), TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.Inherit);
                if (flow == null)
                {
                    throw new LoggedException("Deserialization returned a null object.");
                }
                flow.SetFlowBehaviorType((typeItem as TypeDisplayItem).Type);
                byte[] data = ObjectGraphSerializer.Serialize(flow);
                ConfigurationStorageService.Instance.SaveWithConfigurationData(usercontext, fetchedEntity, data);
            }
        }

        /// <summary>
        /// Does the same checks and round trip as SetFlowBehaviorCallBack, but for rules. Both the
        /// fetch and the save use the passed userContext, and a null deserialization result is
        /// reported as an ArgumentException on entityID.
        /// </summary>
        private void SetRuleBehaviorCallBack(AbstractUserContext userContext, string entityID, object typeItem)
        {
            if (typeItem == null)
            {
                throw new ArgumentNullException("typeItem");
            }
            TypeDisplayItem displayItem = typeItem as TypeDisplayItem;
            if (displayItem == null)
            {
                throw new ArgumentException("'typeItem' must be TypeDisplayItem", "typeItem");
            }
            if (displayItem.Type == null)
            {
                throw new ArgumentException("TypeDisplayItem.Type is null", "typeItem");
            }
            ElementRegistration fetchedEntity = ConfigurationStorageService.GetInternal(userContext, entityID, false);
            if (fetchedEntity != null && fetchedEntity.HasConfiguratonData)
            {
                Rule rule = ObjectGraphSerializer.Deserialize<Rule>(fetchedEntity.GetData(false), TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.Inherit);
                if (rule == null)
                {
                    throw new ArgumentException("Deserialization returned a null object.", "entityID");
                }
                rule.SetRuleBehaviorType(displayItem.Type);
                byte[] data = ObjectGraphSerializer.Serialize(rule);
                ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, fetchedEntity, data);
            }
        }

        /// <summary>
        /// Revert callback that restores the first registration in the history folder whose Name
        /// equals answer. If none matches, nothing happens; any failure is swallowed inside
        /// RestoreBackup.
        /// </summary>
        private void RevertToVersionByName(AbstractUserContext usercontext, string entityid, string answer)
        {
            foreach (ElementRegistration history in FolderService.Instance.GetByID(usercontext, HistoryFolderID).GetEntitiesOfType<ElementRegistration>())
            {
                if (history.Name == answer)
                {
                    this.RestoreBackup(usercontext,history.ComponentRegistrationId);
                    break;
                }
            }
        }
        #endregion

        /// <summary>
        /// noInput is true when the array is empty or its first item is null. isComplex is true
        /// when any input is a QuameVex whose native type is neither primitive nor string. Only
        /// simple inputs append "name=" pairs joined by "&amp;" to parameters, e.g. inputs a and b
        /// append "a=&amp;b=". A null array leaves all three values as the caller passed them.
        /// </summary>
        private void GetRuleORFlowData(ref bool isComplex, ref bool noInput, ref string parameters, DataDescription[] dataDescriptions)
        {
            if (dataDescriptions != null)
            {
                noInput = dataDescriptions.FirstOrDefault() == null;
                isComplex = dataDescriptions.Any(s =>
                                                 s.Type is QuameVex &&
                                                 (s.Type as QuameVex).ToNativeType() != null &&
                                                 !(s.Type as QuameVex).ToNativeType().IsPrimitive &&
                                                 (s.Type as QuameVex).ToNativeType() != typeof(string));
                if (!isComplex)
                {
                    for (int i = 0; i < dataDescriptions.Length; i++)
                    {
                        DataDescription parameter = dataDescriptions[i];
                        parameters += $"{parameter.Name}=";
                        if (i != dataDescriptions.Length - 1)
                        {
                            parameters += "&";
                        }
                    }
                }
            }
        }

        private void SetElementNameAndDescription(AbstractUserContext userContext, TitleAndDescription titleAndDescription)
        {

        }

        /// <summary>
        /// Splits the folder path on "/" and drops every "System", "Designers" and "Catalog"
        /// segment, then prefixes prepend to the first remaining one. For example,
        /// "System/Designers/Flows/Sales" with "&gt;" gives ["&gt;Flows", "Sales"]. If every
        /// segment is dropped, an empty array is returned and nothing is prefixed.
        /// </summary>
        public string[] GetToolboxPath(string prepend = "")
        {
            string[] paths = this.GetFolder()
                .FolderFullPath.Split('/')
                .Where(s => s != "System" && s != "Designers" && s != "Catalog")
                .ToArray();

            if (paths != null && paths.Length > 0)
            {
                paths[0] = prepend + paths[0];
            }
            return paths;
        }

        /// <summary>
        /// Returns the folder path and element name, each HTML-encoded and joined by "/"; if no
        /// folder is found, only the encoded name is returned. The folder is looked up with a
        /// system user context rather than the caller's.
        /// </summary>
        public string GetFullElementPath()
        {
            Folder.Folder item = new FolderService().GetByID(
                new TorveNor.ServiceLayer.Utilities.SystemUserContext(), this.EntityFolderID);
            if (item != null)
            {
                return $"{HttpUtility.HtmlEncode(item.FullPath)}/{HttpUtility.HtmlEncode(this.Name)}";
            }
            return HttpUtility.HtmlEncode(this.Name);
        }

        /// <summary>
        /// Only a session created from password credentials yields a key. "userID|password" is
        /// encrypted by EncryptionHelper with the probabilistic scheme and DES, then
        /// Base64-encoded. Every other context returns null.
        /// </summary>
        private string GetAuthKey(AbstractUserContext user)
        {
            if (user is SessionUserContext)
            {
                SessionUserContext sessionUser = (SessionUserContext)user;
                if (sessionUser.CreatedFromContext is PasswordCredentialsUserContext)
                {
                    string userName = ((PasswordCredentialsUserContext)sessionUser.CreatedFromContext).UserID;
                    string password = ((PasswordCredentialsUserContext)sessionUser.CreatedFromContext).Password;
                    string authString = String.Format("{0}|{1}", userName, password);

                    EncryptionHelper helper = new EncryptionHelper(EncryptionScheme.Probabilistic);
                    return Convert.ToBase64String(helper.DefaultEncryptString(authString, SymetricalCryptographyTypes.DES));
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for input-data elements and for locked elements. It also returns null when
        /// the caller lacks CanEdit on the folder or cannot use the Components system folder.
        /// </summary>
        internal BaseActionType GetEditAction(AbstractUserContext userContext)
        {
            if ((this.ElementAttribute ?? new ElementType[0]).Contains(ElementType.InputData))
            {
                return null;
            }
            // get the user's permissions
            FolderPermission userPermission = FolderPermission.None;
            // With no folder the permission stays None, so allowEdit is false and no action is
            // returned.
            if(this.EntityFolderID != null)
                userPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(),this.EntityFolderID, userContext.GetAccount().AccountID);
            // if not locked and the user has write permission in folder
            bool allowEdit = !isLocked && (FolderPermission.CanEdit == (FolderPermission.CanEdit & userPermission));
            // check security (must have access to "Components" folder)
            bool hasAccess = FolderSecurityHelper.CanUseFolder(Folder.SystemFolder.Components);

            if (!allowEdit || !hasAccess)
            {
                return null;
            }

            // The type checks run one after another with no else, so when several flags are set
            // the last matching one wins; e.g. isFlow plus isAgentFlow gives EditAgentFlowAction.
            // Among rules, a rule table beats a truth table, which beats a plain rule.
            BaseActionType action = null;
            if (isForm)
                action = new EditFormAction(componentRegistrationId);
            if (isEndForm)
                action = new EditEndFormAction(componentRegistrationId);
            if (isFormBackground)
                action = new EditFormBackgroundAction(componentRegistrationId);
            if (isPage)
                action = new EditPageAction(componentRegistrationId);
            if (isReport)
                action = new EditReportAction(componentRegistrationId);
            if (isFlow)
                action = new EditFlowAction(componentRegistrationId);
            if (isAgentFlow)
                action = new EditAgentFlowAction(componentRegistrationId);
            if (isRule)
            {
                if (isRuleTable)
                    action = new EditRuleTableAction(componentRegistrationId);
                else if (isTruthTable)
                    action = new EditTruthTableAction(componentRegistrationId);
                else
                    action = new EditRuleAction(componentRegistrationId);
            }
            if(isTextMerge)
                action = new EditTextMergeAction(componentRegistrationId);

            // add a unique name so we always know what action this is
            if (action != null && string.IsNullOrWhiteSpace(action.ActionUniqueName))
            {
                action.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(this.ComponentRegistrationId, this.GetType().FullName, action.Name, action.Category, action.SubCategory);
                // set the display type to primary to make it stand out
                action.DisplayType = ActionDisplayType.Primary;
            }

            return action;
        }

        /// <summary>
        /// Any exception from the service is caught and discarded, so callers such as
        /// RevertToVersionByName get no sign of a failed restore.
        /// </summary>
        private void RestoreBackup(AbstractUserContext userContext,string entityId)
        {
            try
            {
                ConfigurationStorageService.Instance.RestoreBackup(userContext, entityId);
            }
            catch (Exception) {
                //ignored
            }
        }

        /// <summary>
        /// The template flag is persisted through the service's Save with the passed user context,
        /// not through Store; MakeTemplate below does the same with true.
        /// </summary>
        private void UnMakeTemplate(AbstractUserContext usercontext, string entityid)
        {
            this.isTemplate = false;
            ConfigurationStorageService.Instance.Save(usercontext, this);
        }

        private void MakeTemplate(AbstractUserContext usercontext, string entityid)
        {
            this.isTemplate = true;
            ConfigurationStorageService.Instance.Save(usercontext, this);
        }

        /// <summary>
        /// Generates an ID first if the registration has none, because the data record's ID is
        /// derived from it as "&lt;ComponentRegistrationId&gt;.Data". The data record is stored
        /// before the registration, so the stored registration refers to a record already written.
        /// </summary>
        public void SetData(byte[] data)
        {
            this.data = data;
            if (string.IsNullOrEmpty(ComponentRegistrationId))
            {
                this.ComponentRegistrationId = SequentialGuid.NewGuid().ToString();
            }
            ElementConfigurationData configurationData = new ElementConfigurationData();
            configurationData.ComponentConfigDataID = this.ComponentRegistrationId + ".Data";
            configurationData.Data = data;
            configurationData.Store();
            componentRegistrationDataId = configurationData.ComponentConfigDataID;
            Store();
        }

        /// <summary>
        /// Returns the cached bytes when present, otherwise loads the record named by
        /// componentRegistrationDataId and caches its bytes. With throwExceptionOnMissing false
        /// every failure returns null; with true, missing data or a failed fetch throws
        /// LoggedException.
        /// </summary>
        public byte[] GetData(bool throwExceptionOnMissing = false)
        {
            if (data != null)
            {
                return data;
            }
            if (!this.HasConfiguratonData)
            {
                if (throwExceptionOnMissing)
                {
                    throw new LoggedException("Configuration [" + this.Name + " ] has no data");
                }
                else
                {
                    return null;
                }
            }
            ElementConfigurationData configurationData = null;
            try
            {
                var orm = new ORM<ElementConfigurationData>();
                configurationData = orm.Fetch(componentRegistrationDataId);
            }
            catch (Exception e)
            {
                // A fetch error is only logged and leaves the data flags untouched, unlike the
                // empty-record case below.
                log.Warn(e, "error fetching configuration data. config id : " + ComponentRegistrationId);
                if (throwExceptionOnMissing)
                {
                    throw new LoggedException("Error fetching configuration data.", e);
                }
                return null;
            }
            if (configurationData == null || configurationData.Data == null)
            {
                if (throwExceptionOnMissing)
                {
                    throw new LoggedException("Configuration has no data");
                }
                else
                {
                    // An absent or empty record resets HasConfiguratonData and the data ID in
                    // memory, so later calls return null at once instead of querying again;
                    // nothing is stored here.
                    HasConfiguratonData = false;
                    componentRegistrationDataId = null;
                    return null;
                }
            }
            data = configurationData.Data;
            return data;
        }

        /// <summary>
        /// Deletes the stored data record only when HasConfiguratonData is set and wraps any delete
        /// failure in LoggedException. Either way it then clears the data ID and the cached bytes.
        /// </summary>
        public void ClearData()
        {
            if (this.HasConfiguratonData)
            {
                try
                {
                    ORM<ElementConfigurationData> ormConfigData = new ORM<ElementConfigurationData>();
                    ormConfigData.Delete(componentRegistrationDataId);
                }
                catch (Exception e)
                {
                    throw new LoggedException("Error removing configuration data.", e);
                }
            }
            componentRegistrationDataId = null;
            this.data = null;
        }

        /// <summary>
        /// Deserializes the configuration data with ReferenceUpdatePolicy.Inherit when there is
        /// some. Otherwise it instantiates ClassName through its parameterless constructor, and a
        /// missing class name or unknown type throws LoggedException. Rules, flows and text merges
        /// are then set up from this registration.
        /// </summary>
        public T CreateObject<T>()
            where T : class
        {
            T result = default(T);
            if (HasConfiguratonData)
            {
                result = ObjectGraphSerializer.Deserialize<T>(GetData(false), TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.Inherit);
            }
            else
            {
                if (ClassName == null)
                {
                    throw new LoggedException(string.Format(
                        "A configuration storage item must either have a type or configuration data. Element Registration ID: {0} Element Name: {1}",
                        ComponentRegistrationId, EntityName));
                }
                Type type = ClassName.FindTypeByFullName(false);
                if (type == null)
                {
                    throw new LoggedException(string.Format("Type '{0}' was not found", ClassName));
                }

                // The cast throws InvalidCastException when ClassName names a type that is not
                // assignable to T.
                result = (T)Activator.CreateInstance(type);
            }
            if (result is Rule)
            {
                Rule r = (Rule)(object)result;
                // IsTruthTable is taken from the TruthTable attribute before RuleEngine.SetupRule
                // runs; a null ElementAttribute counts as no attributes.
                r.IsTruthTable = (this.ElementAttribute ?? new ElementType[0]).Contains(ElementType.TruthTable);
                RuleEngine.SetupRule(r, this);
            }
            if (result is Design.Flow.Flow)
            {
                FlowEngine.SetupFlow(result as Design.Flow.Flow, this);
            }
            if (result is AbstractTextMerge)
            {
                (result as AbstractTextMerge).IsCells = (this.SubElementType == "Cell");
            }

            return result;
        }

        /// <summary>
        /// Unlike CreateObject, this uses ReferenceUpdatePolicy.NoUpdate and does no engine setup
        /// or instantiation by class name. A null result or any deserialization error becomes
        /// InvalidOperationException when throwIfError is true, otherwise default(T). Missing data
        /// throws LoggedException or returns default(T) in the same way.
        /// </summary>
        public T GetObject<T>(bool throwIfError = true)
        {
            if (HasConfiguratonData)
            {
                try
                {
                    T configObject = ObjectGraphSerializer.Deserialize<T>(GetData(false),
                        TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.NoUpdate);
                    if (configObject == null)
                    {
                        throw new LoggedException("Deserialization returned a null object.");
                    }
                    return configObject;
                }
                catch (Exception e)
                {
                    if (throwIfError)
                    {
                        throw new InvalidOperationException("Could not deserialize Element Registration Data.", e);
                    }
                    return default(T);
                }
            }
            if (throwIfError)
            {
                throw new LoggedException("No Configuration Data For Element Registration.");
            }
            return default(T);
        }

        #region Reading

        /// <summary>
        /// Import counterpart of Save: restores inputs, outputs and the data ID. If the stream
        /// carries configuration bytes, they are stored as an ElementConfigurationData record. Any
        /// preview image and thumbnail are kept in fields.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            this.inputs.Items = stream.GetValue<DataDeclaration[]>("inputs");
            this.outputs.Items = stream.GetValue<OutputScenario[]>("outputs");
            if (stream.ContainsValue("configDataId"))
            {
                componentRegistrationDataId = stream.GetValue<string>("configDataId");
            }
            if (stream.ContainsValue("configData") && stream.GetValue<byte[]>("configData") != null)
            {
                ORM<ElementConfigurationData> configOrm = new ORM<ElementConfigurationData>();
                ElementConfigurationData dataToSave = new ElementConfigurationData();
                if (stream.ContainsValue("configDataId"))
                {
                    dataToSave.ComponentConfigDataID = stream.GetValue<string>("configDataId");
                }
                dataToSave.Data = stream.GetValue<byte[]>("configData");
                // If a record already exists under the data ID, its bytes are first copied to a
                // new record under a fresh GUID, remembered in oldComponentConfigDataID. The
                // incoming bytes are then stored under the original ID.
                if (!string.IsNullOrEmpty(ComponentRegistrationDataId))
                {
                    ElementConfigurationData old = configOrm.Fetch(ComponentRegistrationDataId, false);
                    if (old != null)
                    {
                        ElementConfigurationData newConfigDataCopy = new ElementConfigurationData();
                        newConfigDataCopy.ComponentConfigDataID = oldComponentConfigDataID = Guid.NewGuid().ToString();
                        newConfigDataCopy.Data = old.Data;
                        configOrm.Store(newConfigDataCopy);
                    }
                }
                // Without configDataId in the stream, the record is stored under whatever ID a new
                // ElementConfigurationData starts with, and that ID becomes
                // componentRegistrationDataId.
                configOrm.Store(dataToSave);
                componentRegistrationDataId = dataToSave.ComponentConfigDataID;
            }
            if (stream.ContainsValue("preview_image_data"))
            {
                previewReadData = stream.GetValue<byte[]>("preview_image_data");
                // A thumbnail is read only together with a preview image, matching Save, which
                // writes a thumbnail only after an image.
                if (stream.ContainsValue("thumbnail_data"))
                {
                    thumbnailData = stream.GetValue<byte[]>("thumbnail_data");
                }
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Export counterpart of Read: writes inputs, outputs and the data ID, plus the
        /// configuration bytes when ConfigDataExists. The preview image, and only with it the
        /// thumbnail, are fetched from the service under the current thread's user context.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("inputs", Inputs);
            stream.Add("outputs", Outputs);
            stream.Add("configDataId", componentRegistrationDataId);
            if (ConfigDataExists())
            {
                stream.Add("configData", GetData(false));
                stream.Add("configDataId", componentRegistrationDataId);
            }
            if (ComponentRegistrationId != null)
            {
                byte[] imgData = ConfigurationStorageService.Instance.GetPreviewImage(UserContextHolder.GetCurrent(), ComponentRegistrationId);
                if (imgData != null)
                {
                    stream.Add("preview_image_data", imgData);
                    byte[] thumbnailData = ConfigurationStorageService.Instance.GetThumbnail(UserContextHolder.GetCurrent(), ComponentRegistrationId);
                    if (thumbnailData != null)
                    {
                        stream.Add("thumbnail_data", thumbnailData);
                    }
                }
            }
        }

        #endregion
    }
}
