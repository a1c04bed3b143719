/*
 * Stores values of T as the XML that DataContractSerializer produces and reads them back, using
 * one serializer built for T per instance and a fresh memory stream per call.
 */
using System.IO;
using System.Runtime.Serialization;

namespace CyroTec.Data.DataStore
{
	/// <summary>
	/// Serializer for [DataContract] values, stored as their data-contract XML.
	/// </summary>
	public class DataContractDataStoreSeralizer<T> : IDataStoreSeralizer<T>
	{
		private readonly DataContractSerializer serializer = new DataContractSerializer( typeof(T) );

		public T GetObject( byte[] data )
		{
			using (MemoryStream stream = new MemoryStream( data ))
			{
				return (T)serializer.ReadObject( stream );
			}
		}

		public byte[] GetData( T value )
		{
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.WriteObject( stream, value );
				// ToArray copies every written byte whatever the stream's position.
				return stream.ToArray();
			}
		}
	}

}
