using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Xml.Serialization;
using TorveNor.Design.Form;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.ClientEvents;
using Serilog;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// The concrete implementation of IFormEditService. Supplies the form designer toolbox and the property editor context.
	/// </summary>
	[ExcludeFromFlowStepFactory]
	[RegisterUser]
	[AutoRegisterService("Form Edit Service", typeof(IFormEditService))]
	[RecordReplay]
	[HoldEvents]
	[LogCallStart]
	[LogCallEnd]
	public sealed class FormEditService : AuthenticatedService, IFormEditService  {

		/// <summary>
		/// One factory per element type, created on first use and kept for the life of this
		/// service.
		/// </summary>
		private Dictionary<ServiceLayer.Services.ConfigurationStorage.ElementType, RootFormElementFactory> factories;
		public FormEditService() { 
			factories = new Dictionary<ServiceLayer.Services.ConfigurationStorage.ElementType, RootFormElementFactory>();
		}

		private IFormElementFactory GetFactory(ServiceLayer.Services.ConfigurationStorage.ElementType type) { 
			// The check and the add must run under one lock. Otherwise two callers could both miss
			// the key, and the second Dictionary.Add would throw on the duplicate.
			lock (this) { 
				if(!factories.ContainsKey(type)) { 
					factories.Add(type, new RootFormElementFactory(type));
				}
				return factories[type];
			}
		}


		/// <summary>
		/// Static accessor for the FormEditService instance registered in the ServiceManager.
		/// </summary>
		public static IFormEditService Instance
		{
			get {
				// The lambda only says how to build the service. Which instance comes back is up
				// to ServicesHolder.
				return ServicesHolder.GetService(() =>
				{
					return new FormEditService();
				});
			}
		}
		

		#region GetCategories
		/// <summary>
		/// Returns the toolbox categories below the given nodes, so the client
		/// knows how to display the tree view of the toolbox.
		/// </summary>
		/// <param name="context">the user context of the requesting client</param>
		/// <param name="nodes">The current location in the toolbox tree, or null if the root is desired.</param>
		/// <param name="formDesignerSessionInfoId">the form designer session</param>
		/// <returns></returns>
		public string[] GetToolboxCategories(AbstractUserContext context, string[] nodes, 
            string formDesignerSessionInfoId) {
            FormDesignerInfo info = FormDesignerService.GetFormDesignerInfo(formDesignerSessionInfoId);
            FormSurface surface = info?.Surface;

            // A null nodes array is treated as the toolbox root. A null category list from the
            // factory becomes empty, so the filter below never sees null.
            string[] categories = this.GetFactory(info.ToolboxElementType).GetCategories(nodes ?? new string[0], info.FolderId);
            categories ??= new string[0];
            // PageElement toolboxes are filtered as Form and every other element type as
            // FormControl. Categories are also checked against folder rules.
            return categories.Where(c => ToolboxFilterRuleBehavior.IsAllowed(surface, 
                    info.ToolboxElementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                        ? ToolboxFilterType.Form 
                        : ToolboxFilterType.FormControl, 
                    nodes, c, true))
                .ToArray();
        }

        public string[] GetToolboxCategories(AbstractUserContext context, string[] nodes, string folderId, 
            ServiceLayer.Services.ConfigurationStorage.ElementType elementType) {
            // This overload has no designer session, so the folder and element type come from the
            // caller and the rules run with a null surface.
            string[] categories = this.GetFactory(elementType).GetCategories(nodes ?? new string[0], folderId);
            categories ??= new string[0];
            return categories.Where(c => ToolboxFilterRuleBehavior.IsAllowed(null, 
                    elementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                        ? ToolboxFilterType.Form 
                        : ToolboxFilterType.FormControl, 
                    nodes, c, true))
                .ToArray();
        }
        #endregion

        #region GetStepNames
        /// <summary>
        /// Returns the toolbox items below the given nodes.
        /// </summary>
        /// <param name="context">the user context of the requesting client</param>
        /// <param name="nodes">The current location in the toolbox tree.</param>
        /// <param name="sessionId">the form designer session</param>
        /// <returns></returns>
        public FormToolboxInformation[] GetToolboxInformation(AbstractUserContext context, string[] nodes, string sessionId) {
            var info = FormDesignerService.GetFormDesignerInfo(sessionId);
            FormSurface surface = info?.Surface;
            
            var filterType = info.ToolboxElementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                ? ToolboxFilterType.Form 
                : ToolboxFilterType.FormControl;
            // A null result from the factory becomes an empty array, so callers never get null.
            return this.GetFactory(info.ToolboxElementType).GetStepsInformation(nodes, info.FolderId)?.Where(c =>
                ToolboxFilterRuleBehavior.IsAllowed(surface, filterType, nodes, c.Label, false))
                .Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, sessionId))
                .ToArray()
                ?? new FormToolboxInformation[0];
        }

        public FormToolboxInformation[] GetToolboxInformation(AbstractUserContext context, string[] nodes, string folderId,
            ServiceLayer.Services.ConfigurationStorage.ElementType elementType) {
            var filterType = elementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement
                ? ToolboxFilterType.Form
                : ToolboxFilterType.FormControl;
            return this.GetFactory(elementType).GetStepsInformation(nodes, folderId)?.Where(c =>
                    ToolboxFilterRuleBehavior.IsAllowed(null, filterType, nodes, c.Label, false))
                .Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, null))
                .ToArray()
                ?? new FormToolboxInformation[0];
        }
        #endregion

        #region GetStepProperties
        

        /// <summary>
        /// Searches the toolbox items allowed for the form designer session.
        /// </summary>
        /// <param name="context">context of the user</param>
        /// <param name="searchString">search string</param>
        /// <param name="maxRecords">max number of records to return</param>
        /// <param name="sessionId">the form designer session</param>
        /// <returns>The matching toolbox items.</returns>
        public FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext context, string searchString, int maxRecords, string sessionId) {
            var info = FormDesignerService.GetFormDesignerInfo(sessionId);
            FormSurface surface = info?.Surface;
            
            var filterType = info.ToolboxElementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                ? ToolboxFilterType.Form 
                : ToolboxFilterType.FormControl;
            // Search hits can come from any folder, so each hit is checked against its own
            // Category rather than a tree position. It also has to pass the form behaviour check
            // for this surface.
            return this.GetFactory(info.ToolboxElementType).SearchSteps(searchString, maxRecords, info.FolderId)?.Where(c =>
                ToolboxFilterRuleBehavior.IsAllowed(surface, filterType, c.Category, c.Label, false)
                && ToolboxFilterRuleBehavior.IsAllowedByFormBehavior(surface, c)
            ).Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, sessionId))
                .ToArray()
                ?? new FormToolboxInformation[0];
        }

        public FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext context, string searchString, int maxRecords, string folderId,
            ServiceLayer.Services.ConfigurationStorage.ElementType elementType) {
            var filterType = elementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement
                ? ToolboxFilterType.Form
                : ToolboxFilterType.FormControl;
            // With no designer session there is no surface, so only the category and label rule is
            // applied here.
            return this.GetFactory(elementType).SearchSteps(searchString, maxRecords, folderId)?.Where(c =>
                    ToolboxFilterRuleBehavior.IsAllowed(null, filterType, c.Category, c.Label, false))
                .Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, null))
                .ToArray()
                ?? new FormToolboxInformation[0];
        }
        #endregion

        /// <summary>
        /// Returns the favorite toolbox items allowed for the form designer session, ordered by label.
        /// </summary>
        /// <param name="context">user context</param>
        /// <param name="sessionId">the form designer session</param>
        /// <returns>the favorite toolbox items</returns>
        public FormToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext context, string sessionId) {
            var info = FormDesignerService.GetFormDesignerInfo(sessionId);
            FormSurface surface = info?.Surface;
            
            // Favourites are sorted by label only after filtering, so hidden items do not affect
            // the order.
            return this.GetFactory(info.ToolboxElementType).GetFavoriteSteps()
                .Where(c => ToolboxFilterRuleBehavior.IsAllowed(surface, 
                        info.ToolboxElementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                            ? ToolboxFilterType.Form 
                            : ToolboxFilterType.FormControl, 
                        c.Category, c.Label, false)
                    && ToolboxFilterRuleBehavior.IsAllowedByFormBehavior(surface, c))
                .Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, null))
                .OrderBy(t => t.Label)
                .ToArray();
        }

        /// <summary>
        /// limit is a byte, so at most 255 recents can be requested.
        /// </summary>
        public FormToolboxInformation[] GetToolboxRecentSteps(AbstractUserContext context, string sessionId, byte limit) {
            var info = FormDesignerService.GetFormDesignerInfo(sessionId);
            FormSurface surface = info?.Surface;
            
            List<FormToolboxInformation> retVal = new List<FormToolboxInformation>();
            List<EntityHeaderData> allRecents = new List<EntityHeaderData>();

            // Without an element filter no recents are fetched and the result is empty.
            var recentsFilter = info.GetElementFilterByType();
            if (recentsFilter != null) {
                allRecents.AddRange(RecentPickedEntityService.Instance.GetMyRecentPickedEntitiesLimited(context, new EntityTypeInfo[] {
                        new EntityTypeInfo {
                            // Only recents recorded under the full ElementRegistration type name
                            // are queried.
                            EntityTypeName = $"{typeof(ElementRegistration).FullName}"
                        }
                    },
                    new[] { recentsFilter },
                    limit) ?? new EntityHeaderData[0]);
            }

            // An entry whose stored element is no longer found is skipped, so the result can be
            // shorter than allRecents.
            if (allRecents.Count > 0) {
                for (int a = 0; a < allRecents.Count; a++) {
                    var c = ConfigurationStorageService.GetInternal(context, allRecents[a].Id);
                    if (c != null) {
                        var imgInfos = FormToolboxImageInfo.GetFormControlImageInfo(c.ClassName);
                        // The folder path becomes the category path, e.g. "A/B" gives ["A", "B"].
                        // A path starting with '/' would give an empty first segment.
                        retVal.Add(new FormToolboxInformation(allRecents[a].EntityName, "__RECENT", c.ClassName, allRecents[a].Id) {
                            Category = c.ContainingFolderFullPath.Split('/'),
                            CanBeFavorite = true,
                            IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.FormControl, allRecents[a].Id),
                            FavoriteType = FavoritesManager.GetFavoriteType(FavoriteReferenceType.FormControl, allRecents[a].Id),
                            Image = imgInfos.Item1,
                            HoveredImage = imgInfos.Item2
                        });
                    }
                }
            }

            // Filtering runs after the list is built, so limit caps the recents fetched, not the
            // result. A limit of 10 can return fewer than 10 items when some are filtered out.
            return retVal.Where(c => ToolboxFilterRuleBehavior.IsAllowed(surface, 
                    info.ToolboxElementType == ServiceLayer.Services.ConfigurationStorage.ElementType.PageElement 
                        ? ToolboxFilterType.Form 
                        : ToolboxFilterType.FormControl, 
                    c.Category, c.Label, false)
                && ToolboxFilterRuleBehavior.IsAllowedByFormBehavior(surface, c))
                .Select(ti => FormComponentInstanceInfoHolder.SetInstanceInfo(ti, null))
                .ToArray();
        }

        #region GetEditingObject/SetEditingObject

        /// <summary>
        /// This is a core IEditService implementation. The userContext can safely be ignored. The property or event that
        /// needs to be edited in the client side will be in dataPair.output.
        /// </summary>
        /// <param name="userContext">UserContext. This can be safely ignored (for now)</param>
        /// <param name="dataPair">DataPair, which is used to pass one value from client-side to serverside. In this scenario, the output should have the value
        ///                        of the selected property or event</param>
        /// <returns>A unique context ID. Cannot be null.</returns>
        public string GetEditObjectContext(AbstractUserContext userContext, DataPair dataPair) {
            // Both a missing pair and a missing value are rejected, because the registered
            // provider needs a target object.
            if (dataPair == null) {
                throw new ArgumentException("DataPair is null", "dataPair");
            }
            if (dataPair.OutputValue == null) {
                throw new LoggedException("OutputValue is null");
            }
            // Each call makes a fresh id and registers a separate context. Earlier contexts are
            // not removed by this method.
            string contextId = Guid.NewGuid().ToString();
            if (Design.Properties.ContextProviderRegistration.IsRegistered(contextId)) {
                ContextProviderRegistration.UnregisterProvider(contextId);
            }
            ReflectionContextProvider provider = new ReflectionContextProvider(dataPair.OutputValue);
            // The returned id is the key the client passes back to GetEditedObject.
            return ContextProviderRegistration.RegisterContext(contextId, provider);
        }

        /// <summary>
        /// Gets the starting data for the GridPropertyEditorWindow. The client passes a unique contextId back
        /// to the server and we try to use this ID to retrieve the data from a cache.
        /// </summary>
        /// <param name="userContext">the user session context</param>
        /// <param name="contextProviderRegistrationId">The unique context ctreated by GetEditObjectContext</param>
        /// <returns>If successful, the DataPair that is retrieved from the cache</returns>
        public DataPair GetEditedObject(AbstractUserContext userContext, string contextProviderRegistrationId) {
            // A null or empty id is rejected up front. A well-formed but unknown id returns null
            // instead of throwing.
            if(string.IsNullOrEmpty(contextProviderRegistrationId)) {
                throw new ArgumentException("EditingContextId is null or empty");
            }
            // The 'as' cast makes a provider of another type look the same as an unknown id, and
            // both return null.
            ReflectionContextProvider contextProvider = Design.Properties.ContextProviderRegistration.Get(contextProviderRegistrationId) as ReflectionContextProvider;
            if(contextProvider != null) {
                return new DataPair() {
                    Name = contextProviderRegistrationId, OutputValue = contextProvider.Target
                };
            } else {
                return null;
            }
        }
        #endregion

    }
}
