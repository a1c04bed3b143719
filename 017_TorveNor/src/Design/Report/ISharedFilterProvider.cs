/*
 * Provider that exposes its shared filters as an array of strings.
 */
namespace TorveNor.Design.Report
{
	public interface ISharedFilterProvider
	{
		string[] SharedFilters { get; }
	}
}
