/*
 * Single-method hook that a type implements to receive a BeforeWrite call.
 */
namespace TorveNor.Design.ConfigurationStorage
{
	public interface IBeforeWrite
	{
		void BeforeWrite();
	}
}
