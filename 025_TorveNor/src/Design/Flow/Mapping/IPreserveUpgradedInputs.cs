using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping
{
	/// <summary>
	/// Allows a data scenario to get an opportunity to preserve mappings when
	/// an upgrade occurs.
	/// </summary>
	internal interface IPreserveUpgradedInputs : IDataConsumer
	{
		/// <summary>
		/// Given the existing mappings and the new input data, returns the descriptions to carry
		/// over.
		/// </summary>
		IEnumerable<DataDescription> GetPreserveUpgradedDataDescriptionsForInputs(IEnumerable<IInputMapping> mappings, DataDescription[] inputData);
	}
}
