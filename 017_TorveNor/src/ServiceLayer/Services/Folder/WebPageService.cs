/*
 * Service for web page folder entries: saving, renaming and moving pages up or down in their
 * folder's order. Save and both moves hand the ordering work to ViewPagesHelper. Renaming stores
 * the fetched entity through the ORM. WebPageReference's actions reach MoveUp, MoveDown and
 * SetWebPageName through Instance, which registers a new service in ServicesHolder when none is
 * registered yet.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [AutoRegisterService("WebPageService", typeof(IWebPageService))]
    public class WebPageService : BaseEntityService<WebPageReference>, IWebPageService
    {
        private readonly Log log = new Log("Service Layer");

        #region BaseServiceMethods
        /// <summary>
        /// Replaces the base save: a page must belong to a folder, and it is inserted through
        /// ViewPagesHelper rather than stored directly.
        /// </summary>
        public override void Save(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, WebPageReference entity)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            // Only a null folder id is rejected; an empty string passes this check.
            if (entity.EntityFolderID == null)
                throw new Exception("WebPageReference entity is not contained in any folder. EntityFolderID is null.");

            // We're doing insert order manually, so use the ViewPagesHelper to do it
            ViewPagesHelper.InsertWebPage(entity);
        }

        /// <summary>
        /// Registers a new WebPageService only when no IWebPageService is registered, then reads
        /// back from ServicesHolder. Any service registered earlier for the interface is returned
        /// instead of a new one.
        /// </summary>
        public static IWebPageService Instance
        {
            get
            {
                if (!ServicesHolder.ContainsService(typeof(IWebPageService)))
                {
                    ServicesHolder.RegisterService(typeof(IWebPageService), new WebPageService());
                }

                return ServicesHolder.GetService<IWebPageService>();
            }
        }

        /// <summary>
        /// Copies the base create actions into a new array, giving an empty array when the base
        /// returns null.
        /// </summary>
        public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            List<BaseActionType> results = new List<BaseActionType>();

            var createActions = base.GetCreateMethods(folder, userContext);
            if (createActions != null)
                results.AddRange(createActions);    

            return results.ToArray();
        }

        #endregion
        #region WebPageService Abstract Methods

        

        /// <summary>
        /// Throws ArgumentNullException for a null id, and EntityNotFoundException with the id and
        /// type name set when no page matches. Otherwise the reorder is done by ViewPagesHelper.
        /// </summary>
        public void MoveUp(AbstractUserContext user, string webPageID)
        {
            if (webPageID == null)
                throw new ArgumentNullException("webPageID");

            WebPageReference toBeMoved = orm.Fetch(webPageID, false, false);
            if (toBeMoved == null)
            {
                EntityNotFoundException ex = new EntityNotFoundException(string.Format("WebPageReference '{0}' was not found", webPageID));
                ex.EntityID = webPageID;
                ex.EntityTypeName = typeof(WebPageReference).FullName;

                throw ex;
            }

            ViewPagesHelper.MoveWebPageUp(toBeMoved);
        }

        /// <summary>
        /// Same checks as MoveUp, but ends with MoveWebPageDown.
        /// </summary>
        public void MoveDown(AbstractUserContext user, string webPageID)
        {
            if (webPageID == null)
                throw new ArgumentNullException("webPageID");

            WebPageReference toBeMoved = orm.Fetch(webPageID, false, false);
            if (toBeMoved == null)
            {
                EntityNotFoundException ex = new EntityNotFoundException(string.Format("WebPageReference '{0}' was not found", webPageID));
                ex.EntityID = webPageID;
                ex.EntityTypeName = typeof(WebPageReference).FullName;

                throw ex;
            }

            ViewPagesHelper.MoveWebPageDown(toBeMoved);
        }

        /// <summary>
        /// Unlike the move methods, an empty id is rejected here as well as null, and the new name
        /// must be non-empty.
        /// </summary>
        public void SetWebPageName(AbstractUserContext userContext, string webPageReferenceId, string name)
        {
            if (String.IsNullOrEmpty(webPageReferenceId))
                throw new ArgumentException("webPageReferenceId cannot be null nor empty", "webPageReferenceId");
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException("name cannot be null nor empty", "name");

            WebPageReference webPageReference = orm.Fetch(webPageReferenceId, false, false);
            if (webPageReference == null)
            {
                EntityNotFoundException ex = new EntityNotFoundException(string.Format("WebPageReference '{0}' was not found", webPageReferenceId));
                ex.EntityTypeName = typeof(WebPageReference).FullName;
                ex.EntityID = webPageReferenceId;

                throw ex;
            }

            // Only EntityName changes; the change is logged at debug level before the entity is
            // stored.
            webPageReference.EntityName = name;
            log.Debug(string.Format("updating WebPageReference '{0}'. Setting EntityName = '{1}'", webPageReferenceId, name));
            orm.Store(webPageReference);
        }

        #endregion

        /// <summary>
        /// Empty body, so calling Initialize has no effect.
        /// </summary>
        public void Initialize()
        {
        }
    }
}
