using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	///     An interface that is an optional addition to the IORMEntity interface.
	///     This signifies that the platform should not index the content for quick searching. Because
	///     of this the entity can not be found without explicitly targeting it directly by name (via id).
	/// </summary>
	public interface IDoNotIndexEntity
    {

		/// <summary>
		/// A boolean property indicating whether or not the platform should index content.
		/// 
		/// Typically this is used on flows, rules, and data types
		/// </summary>
		/// <value><c>true</c> if [do not index content]; otherwise, <c>false</c>.</value>
		bool DoNotIndexContent { get; set; }

		/// <summary>
		/// Marks the entity to be left out of exports.
		/// </summary>
		bool NeverExport { get; set; }
	}
}
