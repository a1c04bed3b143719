namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Entities with a folder ID take part in folder searches.
	/// </summary>
	public interface IFolderOwnedEntity
	{
		/// <summary>
		/// Use this property to set/get the folder an entity belongs to.
		/// If it is set the entity will be included in folder seaches
		/// Types of entiteis that are expected to be in a folder, are anything set to be Item type
		/// </summary>
		string EntityFolderID { get; set; }
	}
}
