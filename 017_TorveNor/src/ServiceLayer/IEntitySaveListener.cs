namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Allows classes to be notified that an entity is about to either be saved or deleted
	/// </summary>
	public interface IEntitySaveListener
	{
		/// <summary>
		/// Processes the notification
		/// </summary>
		void Process (AbstractEntity entity);

	}
}
