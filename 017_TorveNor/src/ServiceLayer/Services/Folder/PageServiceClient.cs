using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.Folder
{
	/// <summary>
	/// Calls the page service of another server of the cluster through its REST API.
	/// </summary>
	public class PageServiceClient : BaseRestService
	{
		/// <summary>
		/// The base URL must already end with the instance name, because every endpoint path is
		/// appended directly after it.
		/// </summary>
		public PageServiceClient(string baseUrlWithInstanceName) : base(baseUrlWithInstanceName)
		{
		}

		/// <summary>
		/// Whether that server holds the page session of the context id. The parameter names are
		/// those of PageService.IsPageSessionInfoOwner.
		/// </summary>
		public bool IsPageSessionInfoOwner(AbstractUserContext userContext, string pageContextId)
		{
			string url = ServiceBaseUrl + "/API/PageService/JS/IsPageSessionInfoOwner";

			var parameters = new List<RestParameter>();
			parameters.Add(new RestParameter("userCotnext", userContext));
			parameters.Add(new RestParameter("pageContextId", pageContextId));

			return RestServiceHelper.Call<bool>(url, parameters.ToArray());
		}
	}
}
