/*
 * Types implementing this read themselves from a ReadStream and save themselves to a WriteStream.
 */
namespace TorveNor.Design.ConfigurationStorage
{
	public interface IWritable
	{
		void Read(ReadStream stream);
		void Save(WriteStream stream);
	}
}
