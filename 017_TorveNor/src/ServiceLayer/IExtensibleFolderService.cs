using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Extensible folder service
    /// 
    /// Use when you need to have a custom folder type service
    /// </summary>
	[ServiceContract]
	public interface IExtensibleFolderService<FD> : IFolderService
		where FD : AbstractEntityExtensionData, new ()
	{
		#region Additional

		/// <summary>
		/// Creates with entity extension data
		/// </summary>
		[OperationContract]
		string Create (AbstractUserContext context, string name, string description, string parentFolderID, FD data);

		/// <summary>
		/// Fetches entity extension data
		/// </summary>
		[OperationContract]
		FD FetchData (AbstractUserContext context, string folderEntityID);

		/// <summary>
		/// Deletes extension data for folder
		/// </summary>
		[OperationContract]
		void DeleteFolderWithData (AbstractUserContext context, string folderEntityID);

		/// <summary>
		/// Persists extension data for folder
		/// </summary>
		[OperationContract]
		void SaveFolderWithData (AbstractUserContext context, string folderEntityID, FD data);

		#endregion
	}
}
