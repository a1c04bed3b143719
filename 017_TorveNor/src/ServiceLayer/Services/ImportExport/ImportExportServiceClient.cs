/*
 * Client for the import operations. Each method puts the user context, the exported bytes and any
 * target folder into named parameters and sends them through RestServiceHelper to the operation
 * URL under ServiceBaseUrl.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.ImportExport
{
    /// <summary>
    /// REST client for the import of exported entities: each method posts its arguments by name to
    /// "/API/ImportExportService/JS/&lt;Operation&gt;" under ServiceBaseUrl.
    /// </summary>
    public class ImportExportServiceClient : BaseAuthenticatedRestServiceClient
    {
        public ImportExportServiceClient() : this(DefaultServiceBaseUrl)
        {
        }

        public ImportExportServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
        {
        }

        /// <summary>
        /// Imports the data without naming a target folder and returns nothing to the caller.
        /// </summary>
        public void ImportEntity(AbstractUserContext userContext, byte[] data)
        {
            string url = ServiceBaseUrl + "/API/ImportExportService/JS/ImportEntity";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            // The byte array is passed as it is, under the name the service operation expects.
            parameters.Add(new RestParameter("data", data));
            RestServiceHelper.Call(url, parameters.ToArray());
        }

        /// <summary>
        /// Imports into the folder given by parentFolderID and returns the ImportResult that Call
        /// produces from the reply.
        /// </summary>
        public ImportResult ImportEntityInFolder(AbstractUserContext userContext, byte[] data, string parentFolderID)
        {
            string url = ServiceBaseUrl + "/API/ImportExportService/JS/ImportEntityInFolder";
            List<RestParameter> parameters = new List<RestParameter>();
            parameters.Add(new RestParameter("userContext", userContext));
            parameters.Add(new RestParameter("data", data));
            parameters.Add(new RestParameter("parentFolderID", parentFolderID));
            return RestServiceHelper.Call<ImportResult>(url, parameters.ToArray());
        }
    }
}
