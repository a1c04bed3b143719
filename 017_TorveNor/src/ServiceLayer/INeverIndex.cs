namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Marks an entity type that is never indexed: the ORM creates no header triggers for it, so
	/// it is not in entity_header_data.
	/// </summary>
	public interface INeverIndex
	{
	}
}
