using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Interface for all ORM objects that leverage IORMEntity, and respond to SearchContents updates
	/// </summary>
	public interface ISearchContentEntity : IORMEntity
	{
        /// <summary>
        /// Text indexed for content search.
        /// </summary>
        string SearchContents { get; set; }
	}
}
