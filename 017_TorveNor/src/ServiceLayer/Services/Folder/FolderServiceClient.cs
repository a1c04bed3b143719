/*
 * Client side of the folder service. Every method builds the operation URL from ServiceBaseUrl,
 * packs the user context and its arguments into named RestParameter values, and passes them to
 * RestServiceHelper.Call, which returns the typed result. The methods share no state besides
 * ServiceBaseUrl, so they can be called in any order.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// REST client for the folder service: each method posts its arguments by name to
    /// "/API/FolderService/JS/&lt;Operation&gt;" under ServiceBaseUrl.
    /// </summary>
    public class FolderServiceClient : BaseEntityRestServiceClient<Folder>
    {
        /// <summary>
        /// Without an argument the client targets DefaultServiceBaseUrl, while the other
        /// constructor hands a chosen base URL with instance name to the base class.
        /// </summary>
        public FolderServiceClient() : this(DefaultServiceBaseUrl)
        {
        }

        public FolderServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Looks a folder up by its full path and returns the Folder that Call produces from the
        /// reply.
        /// </summary>
        public Folder GetFolderByPath(AbstractUserContext userContext, string folderPath)
        {
            string url = ServiceBaseUrl + "/API/FolderService/JS/GetFolderByPath";
            List<RestParameter> parameters = new List<RestParameter>();
            // The names are sent exactly as written, so they have to match the argument names the
            // service operation expects, and renaming one here changes the request.
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("folderPath", folderPath));
            return RestServiceHelper.Call<Folder>(url, parameters.ToArray());
        }

        public Folder GetRootFolderByName(AbstractUserContext userContext, string folderName)
        {
            string url = ServiceBaseUrl + "/API/FolderService/JS/GetRootFolderByName";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("folderName", folderName));
            return RestServiceHelper.Call<Folder>(url, parameters.ToArray());
        }

        /// <summary>
        /// Finds the child of parentFolderId called folderName, with the three values sent as
        /// separate named parameters.
        /// </summary>
        public Folder GetFolderByParentIDAndName(AbstractUserContext userContext, string parentFolderId, string folderName)
        {
            string url = ServiceBaseUrl + "/API/FolderService/JS/GetFolderByParentIDAndName";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("parentFolderId", parentFolderId));
            parameters.Add(new RestParameter("folderName", folderName));
            return RestServiceHelper.Call<Folder>(url, parameters.ToArray());
        }

        /// <summary>
        /// Returns only the id of the system folder chosen by the SystemFolder value, as a string
        /// rather than a Folder.
        /// </summary>
        public string GetSystemFolderID(AbstractUserContext userContext, SystemFolder systemFolder)
        {
            string url = ServiceBaseUrl + "/API/FolderService/JS/GetSystemFolderID";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("systemFolder", systemFolder));
            return RestServiceHelper.Call<string>(url, parameters.ToArray());
        }

        /// <summary>
        /// Forwards all five arguments unchanged and returns the string the service replies with.
        /// </summary>
        public string CreateSubFolder(AbstractUserContext userContext, string folderId, string name, string folderBehaviorType, string parentFolderId)
        {
            string url = ServiceBaseUrl + "/API/FolderService/JS/CreateSubFolder";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("folderId", folderId));
            parameters.Add(new RestParameter("name", name));
            parameters.Add(new RestParameter("folderBehaviorType", folderBehaviorType));
            parameters.Add(new RestParameter("parentFolderId", parentFolderId));
            return RestServiceHelper.Call<string>(url, parameters.ToArray());
        }
    }
}
