/*
 * Chart metadata is either Dynamic or UserDefined; Dynamic is the default value (0).
 */
namespace TorveNor.Design.Charts;

public enum ChartMetadataType
{
	Dynamic,
	UserDefined
}
