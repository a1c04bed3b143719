/*
 * Extends the search filter contract with an in-memory entity check and a change to the select
 * statement.
 */
using TorveNor.Data.ORMapper;

namespace  TorveNor.ServiceLayer.Services.SearchFilters
{
	public interface IEntitySearchOnServerFilter : IEntitySearchFilter
	{
		bool IsAvailableInResults(AbstractEntity entity);
		void Apply(CompositeSelectStatement statement);
		bool ModifiesDatabaseQuery(CompositeSelectStatement statement);
	}
}
