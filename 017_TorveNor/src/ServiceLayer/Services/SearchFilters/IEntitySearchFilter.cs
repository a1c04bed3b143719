namespace TorveNor.ServiceLayer.Services.SearchFilters
{
	/// <summary>
	/// Marker for the filters that entity searches and element registrations name by type.
	/// </summary>
	public interface IEntitySearchFilter
	{
	}
}
