using System;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Execution
{
	/// <summary>
	/// Implement this interface on an Exception type to provide a richly-configured identity to the UI layer.
	/// </summary>
	public interface IDescribedException
	{
		/// <summary>
		/// Type and id identify the related entity, while the name and description are display
		/// text.
		/// </summary>
		Type GetEntityType();
		String GetEntityId();
		string GetRichName();
		string GetRichDescription();
	}
}
