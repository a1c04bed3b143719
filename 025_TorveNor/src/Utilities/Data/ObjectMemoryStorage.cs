using System.IO;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	///	Implements a indexed file storage using an in memory buffer
	/// </summary>
	public sealed class ObjectMemoryStorage : ObjectStreamStorage
	{
		/// <summary>
		///	Initialize the in-memory file storage
		/// </summary>
		/// <param name="type">The type of indexing to use</param>
		public ObjectMemoryStorage(IndexLocationTypes type)
		{
			// MemoryStream can read, write and seek, which Init requires.
			MemoryStream storage = new MemoryStream();
			try 
			{
				Init(storage, type);
			}
			catch 
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		///	Initialize the in-memory file storage
		/// </summary>
		/// <param name="type">The type of indexing to use</param>
		/// <param name="reindex">Specifies the automatic reindexing strategy to be used</param>
		/// <param name="percentThres">Used in conjunction with AutoReindexTypes to specify the level of unsorted entries in the index</param>
		/// <param name="unpackedThres">Specifies the total number of unsorted entries in the file</param>
		public ObjectMemoryStorage(IndexLocationTypes type, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			MemoryStream storage = new MemoryStream();
			try 
			{
				Init(storage, type);
				this.AutoReindex = reindex;
				this.AutoReindexWhenUnpackedPercentageAbove = percentThres;
				this.AutoReindexWhenUnpackedCountAbove = unpackedThres;
			}
			catch 
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		///	This constructor should be used to recreate a storage from a known object
		/// </summary>
		/// <param name="buffer">The contents of the storage</param>
		/// <param name="indexLoc">The location of the index</param>
		public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc)
		{
			MemoryStream storage = new MemoryStream();
			// Writing leaves Position at the end of the buffer; Init seeks back to zero before
			// reading the header.
			storage.Write(buffer, 0, buffer.Length);
			try
			{
				Init(storage, indexLoc);
			}
			catch 
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		///	This constructor should be used to recreate a storage from a known object
		/// </summary>
		/// <param name="buffer">The contents of the storage</param>
		/// <param name="indexLoc">The location of the index</param>
		/// <param name="reindex">Specifies the automatic reindexing strategy to be used</param>
		/// <param name="percentThres">Used in conjunction with AutoReindexTypes to specify the level of unsorted entries in the index</param>
		/// <param name="unpackedThres">Specifies the total number of unsorted entries in the file</param>
		public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			MemoryStream storage = new MemoryStream();
			storage.Write(buffer, 0, buffer.Length);
			
            try
            {
                Init(storage, indexLoc);
                this.AutoReindex = reindex;
                this.AutoReindexWhenUnpackedPercentageAbove = percentThres;
                this.AutoReindexWhenUnpackedCountAbove = unpackedThres;
            }
            catch
            {
                this.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Keeps callers from creating a storage that Init never set up.
        /// </summary>
        private ObjectMemoryStorage() { }

        /// <summary>
        /// Only CreateTempStorage uses this, to build the pack target with the same fragment size
        /// and reindexing off.
        /// </summary>
        private ObjectMemoryStorage(int fragmentSize)        
		{
			MemoryStream storage = new MemoryStream();
			try 
			{
				// Set before Init so the new header stores this fragment size.
				this.entriesPerFragment = (ushort) fragmentSize;
				this.AutoReindex = AutoReindexTypes.Off;
				Init(storage, IndexLocationTypes.InStorage);
			}
			catch 
			{
				Dispose();
				throw;
			}
		}    

		/// <summary>
		///	This method can be used to retrieve the content of the storage into a simple byte array.
		///	The contents of this buffer can be used with ObjectMemoryStorage's constructor to recreate
		///	the storage.
		/// </summary>
		public byte[] GetBytes()
		{
			// Only valid while storage is a MemoryStream; ToArray copies the whole stream whatever
			// its Position.
			MemoryStream ms = this.storage as MemoryStream;
            ms.Flush();
            return ms.ToArray();
		}
		
		protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
		{
			return new ObjectMemoryStorage(fragmentSize);
		}

		protected override void ExchangeStorage(ObjectStreamStorage newStorage)
		{
			// The stream is taken from the temp storage and its field is set to null, so that
			// disposing the temp storage does not close the stream that this storage keeps.
			MemoryStream ms = ((ObjectMemoryStorage)newStorage).storage as MemoryStream;
			((ObjectMemoryStorage)newStorage).storage = null;
			newStorage.Dispose();
			// Closes the old buffer; Init then rebinds reader, writer and index to the packed
			// stream.
			this.Dispose();
			Init(ms, indexLocationType);
		}
	}
}
