using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
	/// This interface is implemented by the IListRuleStep classes.
	/// </summary>
	public interface IListRuleStep : IRuleStep
	{
		/// <summary>
		/// Data description for one element of the list.
		/// </summary>
		DataDescription ElementData { get; }
	}
}
