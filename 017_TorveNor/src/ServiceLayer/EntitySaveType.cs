namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Identifies when a class implementing IEntitySaveListener is to be fired
    /// </summary>
	public enum EntitySaveType
	{
		/// <summary>
		/// Listeners are fired before or after a save or a delete.
		/// </summary>
		BeforeSave,
		AfterSave,
		BeforeDelete,
		AfterDelete
	}
}
