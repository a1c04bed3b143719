using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
	/// <summary>
	/// Indicates what you wish to handle among the Step's outputs.
	/// </summary>
    public enum CatchOutcomeType
    {
		/// <summary>
		/// Picks which outcomes a catch step handles: all of them, named paths, named paths with
		/// data, or any outcome carrying data.
		/// </summary>
		All,
		SpecifiedPaths,
		SpecifiedPathAndData,
		ContainingData
    }
}
