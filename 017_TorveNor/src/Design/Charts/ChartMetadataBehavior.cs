/*
 * Two modes for chart metadata, labels or series; Label is the default value (0).
 */
namespace TorveNor.Design.Charts;

public enum ChartMetadataBehavior
{
	Label,
	Series
}
