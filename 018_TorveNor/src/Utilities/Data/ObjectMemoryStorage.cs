/*
 * Stores objects in a MemoryStream, which can start from a copy of an existing byte image, and
 * returns the whole content through GetBytes. Rebuilding writes into a fresh in-memory temporary
 * storage. That storage's stream is then moved into this instance, so the data stays in memory
 * throughout. Every constructor disposes the instance and rethrows if setup fails.
 */
using System.IO;

namespace TorveNor.Utilities.Data
{
	public sealed class ObjectMemoryStorage : ObjectStreamStorage
	{
		public ObjectMemoryStorage(IndexLocationTypes type)
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				Init(stream, type);
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public ObjectMemoryStorage(IndexLocationTypes type, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				Init(stream, type);
				AutoReindex = reindex;
				AutoReindexWhenUnpackedPercentageAbove = percentThres;
				AutoReindexWhenUnpackedCountAbove = unpackedThres;
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc)
		{
			MemoryStream stream = new MemoryStream();
			// The buffer is copied in before the try block, so a null buffer throws from Write and
			// Dispose is not called.
			stream.Write(buffer, 0, buffer.Length);
			try
			{
				Init(stream, indexLoc);
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			MemoryStream stream = new MemoryStream();
			stream.Write(buffer, 0, buffer.Length);
			try
			{
				Init(stream, indexLoc);
				AutoReindex = reindex;
				AutoReindexWhenUnpackedPercentageAbove = percentThres;
				AutoReindexWhenUnpackedCountAbove = unpackedThres;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		private ObjectMemoryStorage()
		{ }

		private ObjectMemoryStorage(int fragmentSize)
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				// This constructor builds the temporary storage used for rebuilding. The fragment
				// size is set before Init, with auto reindex off and the index kept in the
				// storage.
				entriesPerFragment = (ushort)fragmentSize;
				AutoReindex = AutoReindexTypes.Off;
				Init(stream, IndexLocationTypes.InStorage);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		public byte[] GetBytes()
		{
			MemoryStream ms = storage as MemoryStream;
			ms.Flush();
			// ToArray copies the full stream content, whatever the current position is.
			return ms.ToArray();
		}

		protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
		{
			return new ObjectMemoryStorage(fragmentSize);
		}

		protected override void ExchangeStorage(ObjectStreamStorage newStorage)
		{
			// The rebuilt stream is taken from the temporary instance, and its reference there is
			// cleared before that instance is disposed. This instance is disposed next and then
			// reinitialised on that stream, keeping its own index location.
			MemoryStream stream = (newStorage as ObjectMemoryStorage).storage as MemoryStream;
			(newStorage as ObjectMemoryStorage).storage = null;

			newStorage.Dispose();
			Dispose();
			Init(stream, indexLocationType);
		}
	}
}
