using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Base entity service interface
	/// </summary>
	[ServiceContract]
	public interface IBaseEntityService<T> 
		: IBaseEntityActivationService
		, IAuthenticatedService
		where T : AbstractEntity
	{
		/// <summary>
		/// Determines if an entity with the specified id exists
		/// </summary>
		[OperationContract]
		bool Exists (AbstractUserContext userContext, string id);

		/// <summary>
		/// Fetches all entities of that folder
		/// </summary>
		[OperationContract]
        [MethodCompressReply]
        T[] GetByFolderID(AbstractUserContext userContext, string folderID);

		/// <summary>
		/// Fetches all entities with the specified Id's
		/// </summary>
		[OperationContract]
		T[] GetByIDs (AbstractUserContext userContext, string[] ids);

		/// <summary>
		/// Gets an entitiy by ID
		/// </summary>
		[OperationContract]

		T GetByID (AbstractUserContext userContext, string id);

		/// <summary>
		/// Gets all entities
		/// </summary>
		[OperationContract]
		[MethodCompressReply]
		T[] GetAll (AbstractUserContext userContext);

		/// <summary>
		/// Saves the provided entity
		/// </summary>
		[OperationContract]
		void Save (AbstractUserContext userContext, T entity);

		/// <summary>
		/// Deletes the enitity with the specified id
		/// </summary>
		[OperationContract]
		void Delete (AbstractUserContext userContext, string id);

		/// <summary>
		/// Uses search service with specified match type and seach term to find entities 
		/// </summary>
		[OperationContract]
		[MethodCompressReply]
		T[] Search (AbstractUserContext userContext, string searchFor, QueryMatchType matchType);

        /// <summary>
        ///     Saves each of the provided entities, and returns them in the same order as the input with the redefined metadata after save.
        /// </summary>
        [OperationContract]
        T[] SaveList(AbstractUserContext userContext, T[] entities);
	}
}
