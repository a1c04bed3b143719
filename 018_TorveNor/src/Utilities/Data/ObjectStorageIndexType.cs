/*
 * Enum with explicit values; Sorted is declared first, yet NotUsed (0) is the default value.
 */
namespace TorveNor.Utilities.Data
{
	public enum ObjectStorageIndexType
	{
		Sorted = 42,
		NotUsed = 0x00,
		Deleted = 0x01,
		Data = 0x02
	}
}
