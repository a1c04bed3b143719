/*
 * Hook that takes an object value and returns a processed object during cache filling.
 */
namespace TorveNor.Data.Caching.Interface
{
	public interface ICacheFillProcessor
	{
		object ProcessValue(object value);
	}
}
