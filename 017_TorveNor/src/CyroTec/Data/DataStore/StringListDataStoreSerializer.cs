/*
 * Writes a list of strings as an Int32 count followed, per item, by a bool presence flag and, when
 * present, the length-prefixed string from BinaryWriter; GetObject reads the same layout back in
 * the same order.
 */
using System.Collections.Generic;
using System.IO;

namespace CyroTec.Data.DataStore
{
	/// <summary>
	/// Serializer for lists of strings: the count, then each string (null kept as null).
	/// </summary>
	public class StringListDataStoreSerializer : IDataStoreSeralizer<List<string>>
	{
		public List<string> GetObject( byte[] data )
		{
			using (BinaryReader reader = new BinaryReader( new MemoryStream( data ) ))
			{
				int count = reader.ReadInt32();
				List<string> list = new List<string>( count );
				for (int i = 0; i < count; i++)
				{
					// Example: ["a", null] is written as count 2, true, "a", false and read back
					// as ["a", null].
					list.Add( reader.ReadBoolean() ? reader.ReadString() : null );
				}
				return list;
			}
		}

		public byte[] GetData( List<string> value )
		{
			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter( stream ))
			{
				writer.Write( value.Count );
				foreach (string item in value)
				{
					writer.Write( item != null );
					if (item != null)
						writer.Write( item );
				}
				// Flushing pushes any buffered bytes into the stream before ToArray copies it.
				writer.Flush();
				return stream.ToArray();
			}
		}
	}

}
