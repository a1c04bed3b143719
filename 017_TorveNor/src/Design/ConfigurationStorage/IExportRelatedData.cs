/*
 * Pairs a getter that returns related data as bytes with a method that restores it from them.
 */
namespace TorveNor.Design.ConfigurationStorage
{
	public interface IExportRelatedData
	{
		void RestoreRelatedData(byte[] data);
		byte[] GetRelatedData();
	}
}
