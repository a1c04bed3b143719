/*
 * Single-method hook that a type implements to receive a ReadComplete call.
 */
namespace TorveNor.Design.ConfigurationStorage
{
	public interface IReadComplete
	{
		void ReadComplete();
	}
}
