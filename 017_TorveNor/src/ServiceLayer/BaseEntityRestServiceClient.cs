/*
 * Client-side proxy that turns each entity-service operation for entity type T into an
 * authenticated REST call. Every method builds its URL from ServiceBaseUrl, "/API/", ServiceName,
 * "/JS/" and the operation name, wraps its arguments as named RestParameter values, and passes
 * both to RestServiceHelper.Call. The typed overloads of Call return the deserialized reply; the
 * untyped one is used where the operation returns nothing. The class keeps no state of its own,
 * and overriding ServiceName redirects every operation at once.
 */
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer
{
    public partial class BaseEntityRestServiceClient<T>:
    BaseAuthenticatedRestServiceClient,
    IBaseEntityService<T>,
    IBaseEntityActivationService
    where T : AbstractEntity
    {
        /// <summary>
        /// The URL is handed unchanged to the authenticated base client, which supplies
        /// ServiceBaseUrl for every URL built below.
        /// </summary>
        public BaseEntityRestServiceClient(string baseUrlWithInstanceName):
        base(baseUrlWithInstanceName)
        {

        }

        /// <summary>
        /// The service the calls go to, "/API/{ServiceName}/JS/{Method}": by the platform's naming,
        /// the entity's type name followed by "Service" (FolderService, AccountService...).
        /// </summary>
        protected virtual string ServiceName
        {
            get { return typeof(T).Name + "Service"; }
        }

        /// <summary>
        /// Asks the server whether an entity with this id exists. For example, if ServiceName is
        /// "AccountService", the call goes to ServiceBaseUrl + "/API/AccountService/JS/Exists" with
        /// the parameters userContext and id.
        /// </summary>
        public bool Exists(AbstractUserContext userContext, string id)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/Exists";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("id", id));
            return RestServiceHelper.Call<bool>(url, parameters.ToArray());
        }

        /// <summary>
        /// Returns the entities of type T that the server lists for one folder, deserialized as an
        /// array.
        /// </summary>
        public T[] GetByFolderID(AbstractUserContext userContext, string folderID)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/GetByFolderID";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("folderID", folderID));
            return RestServiceHelper.Call<T[]>(url, parameters.ToArray());
        }

        /// <summary>
        /// Fetches several entities in one round trip; the whole ids array is sent as a single
        /// parameter.
        /// </summary>
        public T[] GetByIDs(AbstractUserContext userContext, string[] ids)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/GetByIDs";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("ids", ids));
            return RestServiceHelper.Call<T[]>(url, parameters.ToArray());
        }

        /// <summary>
        /// Single-entity fetch. The reply is deserialized straight into T.
        /// </summary>
        public T GetByID(AbstractUserContext userContext, string id)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/GetByID";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("id", id));
            return RestServiceHelper.Call<T>(url, parameters.ToArray());
        }

        public T[] GetAll(AbstractUserContext userContext)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/GetAll";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            return RestServiceHelper.Call<T[]>(url, parameters.ToArray());
        }

        /// <summary>
        /// Sends the entity under the parameter name "entity" and uses the untyped Call, so nothing
        /// from the reply reaches the caller.
        /// </summary>
        public void Save(AbstractUserContext userContext, T entity)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/Save";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("entity", entity));
            RestServiceHelper.Call(url, parameters.ToArray());
        }

        /// <summary>
        /// Deletion by id only; like Save, no result is returned to the caller.
        /// </summary>
        public void Delete(AbstractUserContext userContext, string id)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/Delete";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("id", id));
            RestServiceHelper.Call(url, parameters.ToArray());
        }

        /// <summary>
        /// The match type is sent next to the search text, so the caller controls how the server
        /// compares searchFor.
        /// </summary>
        public T[] Search(AbstractUserContext userContext, string searchFor, QueryMatchType matchType)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/Search";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("searchFor", searchFor));
            parameters.Add(new RestParameter("matchType", matchType));
            return RestServiceHelper.Call<T[]>(url, parameters.ToArray());
        }

        /// <summary>
        /// Unlike Save, this returns the array the server sends back after storing the list.
        /// </summary>
        public T[] SaveList(AbstractUserContext userContext, T[] entities)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/SaveList";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("entities", entities));
            return RestServiceHelper.Call<T[]>(url, parameters.ToArray());
        }

        /// <summary>
        /// The folder is sent before the user context here, the reverse of the other methods. The
        /// reply is read as action descriptions rather than entities.
        /// </summary>
        public BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            string url = ServiceBaseUrl + "/API/" + ServiceName + "/JS/GetCreateMethods";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("folder", folder));
            parameters.Add(new RestParameter("userContext", userContext));
            return RestServiceHelper.Call<BaseActionType[]>(url, parameters.ToArray());
        }
    }
}
