/*
 * Creates page records that point at a page configuration kept by ConfigurationStorageService, and
 * keeps a process-wide cache of page sessions that carry navigation parameters. Private pages get
 * a new configuration in the page's own folder, marked Hidden. Public pages get theirs in a
 * separate configuration-storage folder and raise a page-created notification.
 * CreatePageForPlatforms links an existing configuration. A page session is stored by
 * CreatePageContext, filled by the SetPageParameter methods and read by the GetPageParameter
 * methods. Those lookups fall back along the base-context chain, the client event session and the
 * folder behavior's view data. Context-info registration and chart part data sit alongside, built
 * on ContextProviderRegistration, form surfaces and ChartService.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Charts;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

#endregion

namespace TorveNor.ServiceLayer.Services.Folder
{

	#region

	#endregion

	/// <summary>
	/// Manages the creation and deletion of Page objects. Provides CRUD as well as querying capabilities.
	/// </summary>
	[AutoRegisterService("PageService", typeof(IPageService))]
	public class PageService : BaseEntityService<PageData>, IPageService, IInitializable
	{
		private static Log log = new Log("Page");
		/// <summary>
		/// Static and shared by every caller in the process, keyed by page context id.
		/// CreatePageContext and GetPageParameters add entries; ClearPageContext and the two
		/// UnRegister methods remove them.
		/// </summary>
		private static SyncDictionary<string, PageSession> pageSessionCache = new SyncDictionary<string, PageSession>();

		/// <summary>
		/// Fetches the instance of PageService
		/// </summary>
		public static IPageService Instance
		{
			// Registers a new PageService only when ServicesHolder has no IPageService yet, then
			// returns whatever is registered. If another implementation was registered first, that
			// one is returned.
			get
			{
				if (!ServicesHolder.ContainsService(typeof(IPageService)))
				{
					ServicesHolder.RegisterService(typeof (IPageService), new PageService());
				}
				return ServicesHolder.GetService<IPageService>();
			}
		}

		#region Page

		/// <summary>
		/// A null template id sends the private path down the blank-configuration branch.
		/// </summary>
		public string CreatePrivatePage(AbstractUserContext user, string folderID, string name, int order)
		{
			return CreatePrivatePage(user, folderID, name, order, null);
		}

		public string CreatePrivatePageFromTemplate(AbstractUserContext user, string folderID, string name, int order, string templateId)
		{
			return CreatePrivatePage(user, folderID, name, order, templateId);
		}

		public string CreatePrivatePageForPlatforms(AbstractUserContext user, string folderId, string name, int order, string templateId, string[] platforms)
		{
			return CreatePrivatePage(user, folderId, name, order, templateId, platforms);
		}

		/// <summary>
		/// Validates the arguments, then creates the configuration in the same folder as the page.
		/// It marks that configuration's registration Hidden before storing the PageData, and
		/// returns the configuration id rather than the PageData's own id.
		/// </summary>
		private static string CreatePrivatePage(AbstractUserContext user, string folderID, string name,
			int order, string templateId, string[] platforms = null)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (folderID == null)
				throw new ArgumentNullException("folderID");

			// Held as DynamicORM because the same instance later fetches and stores an
			// ElementRegistration by type, not only Folder rows.
			DynamicORM dORM = new ORM<Folder>();
			if (!dORM.Exists(folderID))
				throw new LoggedException("folder " + folderID + " does not exist");

			log.Debug("creating private Page. folderID : {0}, order : {1}", folderID, order);

			//Begin by creating a new configuration
			log.Debug("creating Page Configuration");
			string configurationID;
			// Null and empty template ids are both treated as "no template".
			if (string.IsNullOrEmpty(templateId))
			{
				configurationID = ConfigurationStorageService.Instance.CreatePage(user, folderID, name);
				if (string.IsNullOrEmpty(configurationID))
				{
					throw new LoggedException("returned id from CreatePage api cannot be null nor empty");
				}
			}
			else
			{
				configurationID = ConfigurationStorageService.Instance.CreatePageFromTemplate(user, folderID, name, templateId);
				if (string.IsNullOrEmpty(configurationID))
				{
					throw new LoggedException("returned id from CreatePage api cannot be null nor empty");
				}
			}

			log.Debug("hidding page configuration entity");
			var configuration = 
				dORM.Fetch(typeof (ElementRegistration), configurationID, false) as ElementRegistration;
			if (configuration == null)
			{
				throw new LoggedException(string.Format("page configuration was not created. id : {0}", configurationID));
			}
			// The configuration is stored as Hidden before the page is written. If page.Store
			// later throws, the configuration already created stays in place, hidden.
			configuration.Hidden = true;
			dORM.Store(configuration);

			PageData page = null;
			log.Debug("creating & saving Page");
			
			try
			{
				page = new PageData();
				page.EntityFolderID = folderID;
				// Uses the fetched registration's ComponentRegistrationId, so the page points at
				// the registration actually found.
				page.ConfigurationStorageID = configuration.ComponentRegistrationId;
				page.Order = order;
				page.EntityName = name;

				log.Debug("inserting Page");
				page.Store();
			}
			catch (Exception err)
			{
				// Any storage failure surfaces as a LoggedException with the original error as its
				// inner exception.
				throw new LoggedException("error creating & saving Page", err);
			}
			
			if (page == null)
				return null;

			return page.ConfigurationStorageID;
		}
		
		/// <summary>
		/// Creates a new page from scratch and then adds it to a given folder
		/// </summary>
		public string CreatePublicPageForPlatforms(AbstractUserContext user, string folderID, string configurationStorageFolderID, string name, int order, string templateId, string[] platforms)
		{
			return CreatePublicPage(user, folderID, configurationStorageFolderID, name, order, templateId, platforms);
		}

		/// <summary>
		/// Creates a new page from scratch and then adds it to a given folder
		/// </summary>
		public string CreatePublicPage(AbstractUserContext user, string folderID, string configurationStorageFolderID, string name, int order)
		{
			return CreatePublicPage(user, folderID, configurationStorageFolderID, name, order, null);
		}

		public string CreatePublicPageFromTemplate(AbstractUserContext user,string folderID, string configurationStorageFolderID, string name, int order, string templateId)
		{
			return CreatePublicPage(user, folderID, configurationStorageFolderID, name, order, templateId);
		}

		/// <summary>
		/// Both folderID and configurationStorageFolderID must exist as Folder rows. The
		/// configuration goes into the second folder and is not marked Hidden. The PageData goes
		/// into the first folder.
		/// </summary>
		private static string CreatePublicPage(AbstractUserContext user, string folderID, string configurationStorageFolderID, string name,
			int order, string templateId, string[] platforms = null)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			if (folderID == null)
				throw new ArgumentNullException("folderID");
			if (configurationStorageFolderID == null)
				throw new ArgumentNullException("configurationStorageFolderID");

			ORM<Folder> dORM = new ORM<Folder>();
			if (!dORM.Exists(folderID))
				throw new LoggedException("folder " + folderID + " does not exist");

			if (!dORM.Exists(configurationStorageFolderID))
				throw new LoggedException("folder " + configurationStorageFolderID + " does not exist");
			
			// Both folder ids and the order are logged with each public creation.
			log.Debug("creating public Page. folderID : {0}, configurationStorageFolderID : {1}, order : {2}", folderID, configurationStorageFolderID, order);
			//Begin by creating a new configuration
			log.Debug("creating Page Configuration");
			String configurationID;
			if (String.IsNullOrEmpty(templateId))
			{
				configurationID = ConfigurationStorageService.Instance.CreatePage(user, configurationStorageFolderID, name);
				if (string.IsNullOrEmpty(configurationID))
				{
					throw new LoggedException("returned id from CreatePage api cannot be null nor empty");
				}
			}
			else
			{
				configurationID = ConfigurationStorageService.Instance.CreatePageFromTemplate(user, configurationStorageFolderID, name,
					templateId);
				if (string.IsNullOrEmpty(configurationID))
				{
					throw new LoggedException("returned id from CreatePageFromTemplate api cannot be null nor empty");
				}
			}
			log.Debug("creating & saving Page");
			PageData page = null;
			try
			{
				page = new PageData();
				page.EntityFolderID = folderID;
				// Unlike the private path, this uses the id returned by
				// ConfigurationStorageService directly, without re-fetching the registration.
				page.ConfigurationStorageID = configurationID;
				page.Order = order;
				page.EntityName = name;

				log.Debug("inserting Page");
				page.Store();
			}
			catch (Exception err)
			{
				throw new LoggedException("error creating & saving Page", err);
			}

			//Sending notification of page creation
			NewRegistrationFactories.SendPageCreatedNotification(user, page.EntityName, folderID, configurationID);
			if (page == null)
				return null;

			return page.ConfigurationStorageID;
		}

		/// <summary>
		/// Creates a new page from an existing configuration and then adds it to a given folder
		/// </summary>
		public void CreatePage(AbstractUserContext user, string folderID, string name, string configurationStorageID, int order)
		{
			// Passes null platforms, so both creation entry points share one implementation.
			CreatePageForPlatforms(user, folderID, name, configurationStorageID, order, null);
		}

		/// <summary>
		/// Creates a new page from an existing configuration and then adds it to a given folder
		/// </summary>
		public void CreatePageForPlatforms(AbstractUserContext user, string folderID, string name, string configurationStorageID, int order, string[] platforms)
		{
			// No new configuration is created here. The given id must already exist as an
			// ElementRegistration. There is no check for another page already pointing at it, so
			// each call stores a new PageData.
			if (name == null)
				throw new ArgumentNullException("name");
			if (folderID == null)
				throw new ArgumentNullException("folderID");
			if (configurationStorageID == null)
				throw new ArgumentNullException("configurationStorageID");

			ORM<Folder> folderORM = new ORM<Folder>();
			if (!folderORM.Exists(folderID))
				throw new LoggedException("folder " + folderID + " does not exist");

			ORM<ElementRegistration> configurationORM = new ORM<ElementRegistration>();
			if (!configurationORM.Exists(configurationStorageID))
				throw new LoggedException("configuration storage " + configurationStorageID + " does not exist");
			
			log.Debug("creating Page from existing Configuration. folderID : {0}, configurationStorageID : {1}", folderID, configurationStorageID);
			log.Debug("creating & saving Page");
			try
			{
				PageData page = new PageData();
				page.EntityFolderID = folderID;
				page.ConfigurationStorageID = configurationStorageID;
				page.EntityName = name;
				page.Order = order;

				log.Debug("inserting Page");
				page.Store();
			}
			catch (Exception err)
			{
				throw new LoggedException("error creating & saving Page", err);
			}
		}
		
		///<summary>
		/// save the entity
		///</summary>
		public override void Save(AbstractUserContext userContext, PageData entity)
		{
			// The generic save path is refused for pages. This class writes pages only through its
			// create methods, SetPageName and CreatePageCopy.
			throw new NotSupportedException();
		}
		#endregion

		/// <summary>
		/// Starts from the base class actions. When the deployment lock setting is on, only those
		/// are returned. Otherwise studio-portal users also get three add-page actions and an
		/// add-page-report action, all under the "Page/Dashboard" subcategory.
		/// </summary>
		public override BaseActionType[] GetCreateMethods(TorveNor.ServiceLayer.Services.Folder.Folder folder, AbstractUserContext userContext)
		{
			var retVal = new List<BaseActionType>();

			var subActions = base.GetCreateMethods(folder, userContext);
			if (subActions != null)
			{
				retVal.AddRange(subActions);
			}
			// Checked before the studio-portal test, so the lock hides the page actions even for
			// studio users.
			if(Settings.GetSettings().DeploymentLockEnabled)
			{
				return retVal.ToArray();
			}
			if (userContext.StudioPortal)
			{
				retVal.Add(new AddEntityAction(typeof(WebPageData), "Add Embedded Web Page", null, "Manage", "Add Page To Folder")
				{
				   RefreshScope = ActionRefreshScope.OwningFolder,
				   ActionAddsType = typeof(WebPageData),
				   SubCategory = "Page/Dashboard"
				});	    
				retVal.Add(new AddEntityAction(typeof(FlowPageData), "Add Flow (Form) Page", null, "Manage", "Add Page To Folder")
				{
				   RefreshScope = ActionRefreshScope.OwningFolder,
				   ActionAddsType = typeof(FlowPageData),
				   SubCategory = "Page/Dashboard"
				});
				retVal.Add(new AddEntityAction(typeof(PageData), "Add Page/Dashboard", null, "Manage", "Add Page To Folder")
				{
				   RefreshScope = ActionRefreshScope.OwningFolder,
				   ActionAddsType = typeof(PageData),
				   SubCategory = "Page/Dashboard"
				});
				// The edit dialog starts with a PageReport prefilled with the current folder id.
				// Pressing OK calls SetPageReport with the edited object.
				retVal.Add(new EditObjectAction(
					typeof(PageReport),
					"Add Page Report",
					"",
					"Manage", 
					"Page Report", 
					new PageReport(){EntityFolderID = folder.FolderID}, 
					null, 
					SetPageReport ){OkActionName = "ADD PAGE REPORT", 
								SubCategory = "Page/Dashboard",
								CancelActionName = null
				});
			}

			return retVal.ToArray();
		}

		/// <summary>
		/// Casts the edited object to PageReport and stores it through a fresh DynamicORM. Any
		/// other object type raises InvalidCastException.
		/// </summary>
		void SetPageReport(AbstractUserContext usercontext, object obj)
		{
			DynamicORM dorm = new DynamicORM();
			dorm.Store((PageReport)obj);
		}

		#region PageSessionInfo
		/// <summary>
		/// Registers the context info for the element builder
		/// </summary>
		/// <returns>The ID of the page info context which is registered</returns>
		public string RegisterPageContextInfo(AbstractUserContext userContext, String folderId, bool isPublicPage)
		{
			String contextId = Guid.NewGuid().ToString();
			if (pageSessionCache.ContainsKey(contextId))
			{
				PageSession pageSession;
				pageSessionCache.TryRemove(contextId, out pageSession);
			}
			
			ReflectionContextProvider contextProvider = new ReflectionContextProvider(new PageContextInfo(contextId, folderId, isPublicPage));
			return ContextProviderRegistration.RegisterContext(contextId, contextProvider);
		}

		/// <summary>
		/// Removes the context with the specified Id
		/// </summary>
		public void UnRegisterPageContextInfo(AbstractUserContext userContext, String pageInfoContextId)
		{
			// Only the page-session cache entry with this id is removed. The registration held by
			// ContextProviderRegistration is left as is.
			if (pageSessionCache.ContainsKey(pageInfoContextId))
			{
				PageSession pageSession;
				pageSessionCache.TryRemove(pageInfoContextId, out pageSession);
			}
		}
		
		/// <summary>
		/// Fetches the element context info which was registered with this key
		/// </summary>
		public PageContextInfo GetPageInfoFromContext(AbstractUserContext userContext, String contextId)
		{
			// Throws when no provider is registered under the id or the provider is not a
			// ReflectionContextProvider. Returns null when its target is not a PageContextInfo.
			ReflectionContextProvider contextProvider = 
				ContextProviderRegistration.Get(contextId) as ReflectionContextProvider;
			if (contextProvider == null)
			{
				throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
			}
			return contextProvider.Target as PageContextInfo;
		}

		public string CreatePageFromContext(AbstractUserContext userContext, string contextId)
		{
			var context = GetPageInfoFromContext(userContext, contextId);

			// A null here means the registered target is some other type, so page creation is
			// refused.
			if (context == null)
			{
				throw new LoggedException("Context provides not an ElementContextInfo type");
			}

			return context.CreatePage();
		}

		public string RegisterDisplayPageContextInfo(AbstractUserContext userContext, string folderId)
		{
			// Same registration steps as RegisterPageContextInfo, with a DisplayPageContextInfo as
			// the provider target.
			String contextId = Guid.NewGuid().ToString();
			if (pageSessionCache.ContainsKey(contextId))
			{
				PageSession pageSession;
				pageSessionCache.TryRemove(contextId, out pageSession);
			}

			var contextProvider = new ReflectionContextProvider(new DisplayPageContextInfo(contextId,folderId));
			return ContextProviderRegistration.RegisterContext(contextId, contextProvider);
		}

		public void UnRegisterDisplayPageContextInfo(AbstractUserContext userContext, string contextId)
		{
			if (pageSessionCache.ContainsKey(contextId))
			{
				PageSession pageSession;
				pageSessionCache.TryRemove(contextId, out pageSession);
			}
		}

		public void DisplayExisitingPageFromContext(AbstractUserContext userContext, string contextId)
		{
			// Resolves the provider the same way as GetPageInfoFromContext, but expects a
			// DisplayPageContextInfo target.
			var context = GetDisplayPageInfoFromContext(contextId);

			if (context == null)
			{
				throw new LoggedException("Context provides not an PageDataContextInfo type");
			}

			context.DisplayExistingPage();
		}

		private DisplayPageContextInfo GetDisplayPageInfoFromContext(string contextId)
		{
			ReflectionContextProvider contextProvider =
				ContextProviderRegistration.Get(contextId) as ReflectionContextProvider;
			if (contextProvider == null)
			{
				throw new LoggedException("Reflection Context provider not found with Id: " + contextId);
			}
			return contextProvider.Target as DisplayPageContextInfo;
		}
		#endregion

        public void SetPageName(AbstractUserContext userContext, string pageDataId, string name)
        {
            // Both the id and the new name must be non-empty. Only EntityName changes on the
            // stored PageData.
            if (String.IsNullOrEmpty(pageDataId))
            {
                throw new ArgumentException("pageDataId cannot be null nor empty", "pageDataId");
            }
            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null nor empty", "name");
            }

            var data = orm.Fetch(pageDataId);
            if (data == null)
            {
                // The exception carries the PageData type name and the missing id so callers can
                // tell which entity was absent.
                throw new EntityNotFoundException(String.Format("PageData '{0}' was not found",pageDataId))
                {
                    EntityTypeName = typeof (PageData).FullName,
                    EntityID = pageDataId
                };
            }

            data.EntityName = name;

            log.Debug(String.Format("updating PageData '{0}'. Setting EntityName = '{1}'", pageDataId,name));
            orm.Store(data);
        }

		/// <summary>
		/// Nothing to set up: the static session cache is created by its field initializer.
		/// </summary>
		public void Initialize()
		{
		}

		/// <summary>
		/// Copies the source page's configuration as the system user, not the caller. Then it
		/// stores a new PageData with order 0 in the source page's folder that points at the copy.
		/// </summary>
		public void CreatePageCopy(AbstractUserContext userContext, string pageDataID, string newPageName)
		{
			if (String.IsNullOrEmpty(pageDataID))
			{
				throw new ArgumentException("pageDataId cannot be null nor empty", "pageDataId");
			}
			if (String.IsNullOrEmpty(newPageName))
			{
				throw new ArgumentException("new name cannot be null nor empty", "newPageName");
			}

			PageData data = orm.Fetch(pageDataID);
			if (data == null)
			{
				throw new EntityNotFoundException(String.Format("PageData '{0}' was not found", pageDataID))
				{
					EntityTypeName = typeof(PageData).FullName,
					EntityID = pageDataID
				};
			}

			log.Debug("creating Page Configuration Copy");
			String configurationID = ConfigurationStorageService.Instance.CreatePageCopy(new SystemUserContext(), data.ConfigurationStorageID, newPageName, null);
			if (string.IsNullOrEmpty(configurationID))
			{
				throw new LoggedException("returned id from CreatePageCopy api cannot be null nor empty");
			}

			log.Debug("hidding page configuration entity");
			var configuration =
				orm.Fetch(typeof(ElementRegistration), configurationID, false) as ElementRegistration;
			if (configuration == null)
			{
				throw new LoggedException(string.Format("page configuration was not created. id : {0}", configurationID));
			}
			// The copied configuration is hidden only when it landed in the same folder as the
			// source page. It is stored either way.
			if (configuration.EntityFolderID == data.EntityFolderID)
			{
				configuration.Hidden = true;
			}
			((DynamicORM)orm).Store(configuration);

			log.Debug("creating Page copy");

			try
			{
				PageData page = new PageData();
				page.EntityFolderID = data.EntityFolderID;
				page.ConfigurationStorageID = configuration.ComponentRegistrationId;
				page.Order = 0;
				page.EntityName = newPageName;

				log.Debug("inserting Page");
				page.Store();
			}
			catch (Exception err)
			{
				throw new LoggedException("error creating Page copy", err);
			}
		}

		/// <summary>
		/// Returns string[] as {"Silverlight","HTML","HTML Mobile","HTML Tablet"}
		/// </summary>
		internal static string[] GetAllPlatforms()
		{
			return new string[] { "Silverlight", "HTML", "HTML Mobile", "HTML Tablet" };
		}

		#region Page Context
		/// <summary>
		/// */usercontext is just for API signature reasons and is not being used at the moment*/
		/// </summary>
		/// <returns>Returns pageContextId</returns>
		public string CreatePageContext(AbstractUserContext userContext, string contextId, string folderId, string baseContextId, string url)
		{
			// The client event session supplies the session id and user id recorded on the new
			// page session.
			ClientEventSession ces = ClientEventsService.GetClientEventSessionInternal(null, null, true, true);
			
			// A blank contextId is replaced by "PC_" followed by a new GUID string; a non-blank
			// one is used as given.
			if(string.IsNullOrWhiteSpace(contextId))
				contextId = "PC_" + Guid.NewGuid();

			// BaseContextId links this session to a parent session whose parameters act as
			// fallbacks in the lookups below.
			PageSession pc = new PageSession
			{
				BaseContextId = baseContextId,
				ClientEventContext = ces.ClientEventsSessionId,
				FolderId = folderId,
				Url = url,
				UserId = ces.UserId
			};
			pageSessionCache.Add(contextId, pc);

			return contextId; 
		}

		/// <summary>
		/// Sets a parameter on the the page context
		/// </summary>
		public void SetPageParameter(AbstractUserContext userContext, string pageContextId, DataPair parm)
		{
			// Blank names are rejected rather than skipped, unlike SetPageParameters.
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");
			if (parm == null)
				throw new ArgumentNullException("parm");
			if (string.IsNullOrWhiteSpace(parm.Name))
				throw new ArgumentNullException("parm.Name");

			PageSession context = GetPageSession(pageContextId);
			if (context == null)
				throw new InvalidOperationException(string.Format("Page Context not found.  id: '{0}'", pageContextId));

			// Overwrites any value already stored under the same name. No client event is sent
			// from this method.
			context.Parameters[parm.Name] = parm.OutputValue;
		}

		/// <summary>
		/// Sets multiple parameters on the PageContext
		/// </summary>
		public void SetPageParameters(AbstractUserContext userContext, string pageContextId, DataPair[] parms)
		{
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");
			if (parms == null)
				throw new ArgumentNullException("parms");

			PageSession context = GetPageSession(pageContextId);
			if (context == null)
				throw new InvalidOperationException(string.Format("Page Context not found. id: '{0}'", pageContextId));

			foreach (DataPair dp in parms)
			{
				// Null entries and entries with blank names are skipped silently.
				if (dp == null || string.IsNullOrWhiteSpace(dp.Name))
					continue;

				context.Parameters[dp.Name] = dp.OutputValue;
			}

			// The event carries the full parms array, including any entries skipped above. It goes
			// to children of the caller's client event session.
			ClientEventsService.SendEventToChildren(
				userContext.GetAccount().AccountID,
				userContext.ClientEventSessionId,
				"NavigationParametersChanged",
				new NavigationParametersChanged
				{
					Parameters = parms
				},
				false);
		}

		/// <summary>
		/// Pulls the parameter data from the folder properties as well.
		/// </summary>
		internal static DataPair[] GetAdditionalFolderDataForPage(string pageContextId)
		{
			// The folder is read with UserContextHolder.GetCurrent(), not a passed user context.
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");

			PageSession context = GetPageSession(pageContextId);
			if (context == null)
				throw new InvalidOperationException(string.Format("Page Context not found. {{ id: '{0}' }}", pageContextId));
			
			// Stays empty when the session has no folder id, the folder is not found, or it has no
			// behavior. Otherwise it is whatever the behavior returns.
			var retVal = new DataPair[0];

			if (!String.IsNullOrEmpty(context.FolderId))
			{
				Folder folder = EntityServiceHelper.GetByID<Folder>(FolderService.Instance, UserContextHolder.GetCurrent(), context.FolderId);

				if (folder != null)
				{

					IFolderBehavior behavior = folder.GetFolderBehavior();

					if (behavior != null)
					{
						retVal = behavior.GetAdditionalFolderViewData(folder);

					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Gets a parameter value from the page context
		/// </summary>
		public DataPair GetPageParameter(AbstractUserContext userContext, string pageContextId, string key)
		{
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");
			if (string.IsNullOrWhiteSpace(key))
				throw new ArgumentNullException("key");

			ClientEventSession ces = ClientEventsService.GetClientEventSessionInternal(null, null, true, true);

			PageSession context = GetPageSession(pageContextId);
			if (context == null)
				throw new InvalidOperationException(string.Format("Page Context not found. {{ id: '{0}' }}", pageContextId));

			// Names are matched with ordinal, case-sensitive string equality; the first match
			// wins.
			DataPair retVal = context.Parameters.ToDataPairArray().FirstOrDefault(dp =>
				dp != null && dp.Name == key);
            
            if (retVal == null)
            {
                if (!string.IsNullOrWhiteSpace(context.BaseContextId))
                {
                    retVal = GetPageParameter(userContext, context.BaseContextId, key);
                }
                else if(ces.HasContextValue(key))
                {
                    retVal = new DataPair { Name = key, OutputValue = ces.GetContextValue(key) };
                }
            }

			// folder data (lowest priority)
			if (retVal == null && !string.IsNullOrWhiteSpace(context.FolderId))
			{
				Folder folder = EntityServiceHelper.GetByID<Folder>(FolderService.Instance, userContext, context.FolderId);

				if (folder != null)
				{
					IFolderBehavior behavior = folder.GetFolderBehavior();

					if (behavior != null)
					{
						var pd = behavior.GetAdditionalFolderViewData(folder);

						if (pd != null && pd.Length > 0)
						{
							retVal = pd.FirstOrDefault(d =>
								d != null && d.Name == key);
						}

					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Fetches multiple values from the ParameterContext
		/// </summary>
		public DataPair[] GetPageParameters(AbstractUserContext userContext, string pageContextId, string[] filterKeys)
		{
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");


			filterKeys = (filterKeys ?? new string[0]).Where(k => !string.IsNullOrWhiteSpace(k)).Distinct().ToArray();

			ClientEventSession ces = ClientEventsService.GetClientEventSessionInternal(null, null, true, true);

			PageSession context = GetPageSession(pageContextId);
			// Unlike the other parameter methods, an unknown id does not throw. An empty session
			// is created under that id, registered with the client event session and cached.
			if (context == null)
			{
				context = new PageSession();
				ces.RegisterEntity(pageContextId, context);
				pageSessionCache.Add(pageContextId, context);
			}
			
			if (filterKeys.Length == 0)
				return context.Parameters.ToDataPairArray();
			
			List<DataPair> retVal = new List<DataPair>();
			foreach (string key in filterKeys)
			{
				DataPair val = GetPageParameter(userContext, pageContextId, key);
				if (val != null)
				{
					retVal.Add(val);
				}
			}

			return retVal.ToArray();
		}

		/// <summary>
		/// Reads the stored configuration as the current user from UserContextHolder, never a
		/// designer session. Returns the ComponentId of each ChartPart the surface enumerates.
		/// </summary>
		public static string[] GetChartPartIdsOnPage(string pageId)
		{
            return FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), pageId), pageId, false)
                .EnumerateChildren<Welnotec.Components.Page.Charts.ChartPart>()
                .Select(chart => chart.ComponentId).ToArray();
		}

		public Dictionary<string, object> GetInitialPartsData(AbstractUserContext userContext, String pageId, String folderId, String designerSessionId = "")
		{
			FormSurface surface = null;
			// With no designer session, the saved configuration is read; otherwise the surface
			// being edited in that designer session is used.
			if (String.IsNullOrEmpty(designerSessionId))
			{
                surface = FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(userContext, pageId), pageId, false);
			}
			else
			{
				surface = FormDesignerService.GetFormDesignerInfo(designerSessionId).Surface;
			}
			var data = new Dictionary<string, object>();
			// The Select runs only because ToArray forces it; each pass adds one chart model to
			// data. Dictionary.Add throws ArgumentException if two chart parts share a
			// ComponentId.
			surface.EnumerateChildren<Welnotec.Components.Page.Charts.ChartPart>().Select(part => 
				{
				data.Add(part.ComponentId, 
					ChartService.Instance.GetFullModelInternal(userContext, pageId, part,
					folderId, null, designerSessionId));
					    return part;
				}).ToArray();

			return data;
		}

        public Dictionary<string, object> GetPartData(AbstractUserContext userContext, string pageId, string[] partIds, DataPair[] personalization, string designerSessionId = "")
        {
            // Same surface choice as GetInitialPartsData: saved configuration or live designer
            // surface.
            var surface = String.IsNullOrEmpty(designerSessionId)
                ? FormSurfaceHelpers.ReadSurface(ConfigurationStorageService.Instance.GetConfigurationData(userContext, pageId), pageId, false)
                : FormDesignerService.GetFormDesignerInfo(designerSessionId).Surface;
            var foundCharts = surface.FilterChildren(child =>
                partIds.Contains(child.ComponentId));
            var data = new Dictionary<string, object>();
            // Keys personalization by Name, so duplicate names make ToDictionary throw, and a null
            // array throws as well.
            var personalizationDictionary = personalization.ToDictionary(t => t.Name);
            foreach (var chart in foundCharts.OfType<Welnotec.Components.Page.Charts.ChartPart>())
            {
                DataPair personalizationPair = null;
                personalizationDictionary.TryGetValue(chart.ComponentId, out personalizationPair);
                // A personalization entry applies when its name equals the chart's ComponentId and
                // its OutputValue is a DataPair[]. Otherwise null is passed. The surface's own
                // FolderId is used.
                data[chart.ComponentId] = ChartService.Instance.GetFullModelInternal(userContext, pageId, chart,
                    surface.FolderId, personalizationPair?.OutputValue as DataPair[], designerSessionId);
            }
            return data;
        }

		public void ClearPageContext(AbstractUserContext userContext, string pageContextId)
		{
		    // An id not in the cache does nothing. Otherwise the session is removed and the form
		    // sessions tied to this page context id are cleared.
		    if (pageSessionCache.ContainsKey(pageContextId))
			{
				pageSessionCache.TryRemove(pageContextId, out var pageSession);
				FormService.ClearFormSessionByPageContextId(pageContextId);
			}
		}

        /// <summary>
        /// Gets a page session from the cache if it is there, otherwise returns null
        /// </summary>
        public static PageSession GetPageSession(string pageContextId)
        {
            // Blank ids throw. A missing entry returns null, which the callers above turn into
            // their own exceptions.
            if (String.IsNullOrWhiteSpace(pageContextId)) throw new ArgumentNullException("pageContextId");

            PageSession retVal = null;
            pageSessionCache.TryGetValue(pageContextId, out retVal);

            return retVal;
        }

		internal static PageSession GetPageSessionFromCache(string pageContextId)
		{
			// Recreates the cache if the field is null. Unlike GetPageSession, the id is not
			// checked for blank values.
			if (pageSessionCache == null)
				pageSessionCache = new SyncDictionary<string, PageSession>();

			PageSession retval;
			pageSessionCache.TryGetValue(pageContextId, out retval);
			return retval;
		}

        /// <summary>
        /// Internal method for getting a page context & calling each of the folder behaviors and
        /// combining the values.
        /// </summary>
        internal static DataPair[] GetAllPageParameters(string pageContextId)
		{
			// Builds the list from this session's parameters followed by those of each base
			// session up the chain. Names may therefore repeat, with the nearest session first.
			// Example: A {x=1} with base B {x=2, y=3} gives [x=1, x=2, y=3]. Client event and
			// folder data are not included.
			if (string.IsNullOrWhiteSpace(pageContextId))
				throw new ArgumentNullException("pageContextId");

			PageSession ces = GetPageSession(pageContextId);
			if (ces == null)
				throw new InvalidOperationException(string.Format("Page Context not found. {{ id: '{0}' }}", pageContextId));

            List<DataPair> retVal = new List<DataPair>();
            
            retVal.AddRange(ces.Parameters.ToDataPairArray());

		    if (!string.IsNullOrWhiteSpace(ces.BaseContextId))
		    {
                retVal.AddRange(GetAllPageParameters(ces.BaseContextId));
		    }

            return retVal.ToArray();
		}

		internal static DataPair GetPageParameterByClientEventSession(string key)
		{
			// Returns a pair only when the current client event session holds a context value for
			// the key, otherwise null.
			ClientEventSession ces = ClientEventsService.GetClientEventSessionInternal(null, null, true, true);
			if (ces.HasContextValue(key))
			{
				return new DataPair { Name = key, OutputValue = ces.GetContextValue(key) };
			}

			return null;
		}

		/// <summary>
		/// True whenever a session with this id is in this process's cache; the session's UserId is
		/// not compared with the caller.
		/// </summary>
		public bool IsPageSessionInfoOwner(AbstractUserContext userCotnext, string pageContextId)
		{
			PageSession retVal = GetPageSessionFromCache(pageContextId);

			return retVal != null;
		}
		#endregion

	}
}
