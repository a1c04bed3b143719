using System.IO;

namespace TorveNor.Utilities.Data
{
	/// <summary>
	///	Implements an indexed file storage using an actual file
	/// </summary>
	public sealed class ObjectFileStorage : ObjectStreamStorage
	{
		private const string TEMP_FILE_EXTENSION = ".tmp";

		/// <summary>
		///	Initialize the database using a file by providing a file name and where to store the index
		/// </summary>
		/// <param name="filename">Name of the file</param>
		/// <param name="indexLoc">Specifies whether to put the index in memory or on the file</param>
		public ObjectFileStorage(string filename, IndexLocationTypes indexLoc)
		{
			// The file is opened with FileShare.None, so a second storage on the same file fails
			// here until this one is disposed.
			FileStream storage = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			try 
			{
				Init(storage, indexLoc);
			}
			catch 
			{
				// Closes the stream opened above so a bad header does not leave the file locked.
				Dispose();
				throw;
			}
		}

		/// <summary>
		///	Initialize the database using a file by providing a file name and where to store the index
		/// </summary>
		/// <param name="filename">Name of the file</param>
		/// <param name="indexLoc">Specifies whether to put the index in memory or on the file</param>
		/// <param name="reindex">Specifies the automatic reindexing strategy to be used</param>
		/// <param name="percentThres">Used in conjunction with AutoReindexTypes to specify the level of unsorted entries in the index to trigger the reindexing</param>
		/// <param name="unpackedThres">Specifies the total number of unsorted entries in the file to trigger the reindexing</param>
		public ObjectFileStorage(string filename, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			FileStream storage = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			try 
			{
				Init(storage, indexLoc);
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
		private ObjectFileStorage(){}
		private ObjectFileStorage(string filename, int fragmentSize)
		{
			// FileMode.Create truncates any temp file left from an earlier pack, so Init always
			// starts from an empty stream and writes a fresh header.
			FileStream storage = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
			try 
			{
				// Must be set before Init, because Init writes entriesPerFragment into the new
				// header.
				this.entriesPerFragment = (ushort) fragmentSize;
				// Reindexing is turned off because DoPack fills this storage and must not trigger
				// a nested pack.
				this.AutoReindex = AutoReindexTypes.Off;
				Init(storage, IndexLocationTypes.InStorage);
			}
			catch 
			{
				Dispose();
				throw;
			}
		}

		protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
		{	
			string fileName = ((System.IO.FileStream)this.storage).Name;
			// The temp file sits next to the original, so the later File.Move stays in the same
			// directory; for example "data.ofs" packs into "data.ofs.tmp".
			string newFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileName(fileName) + TEMP_FILE_EXTENSION);
			return new ObjectFileStorage(newFileName,fragmentSize);
		}

		/// <summary>
		/// Order matters: both streams must be closed before the delete and move, because each
		/// holds its file with FileShare.None.
		/// </summary>
		protected override void ExchangeStorage(ObjectStreamStorage newStorage)
		{
			string origFileName = ((System.IO.FileStream)this.storage).Name;
			string newFileName = ((System.IO.FileStream)((ObjectFileStorage)newStorage).storage).Name;
			// dispose the newStorage.. it will also release the file lock.
			newStorage.Dispose();
			// release the file lock.
			this.Dispose();
			// delete the original file
			File.Delete(origFileName);
			// move the new file to the original file
			File.Move(newFileName, origFileName);
			// recreate the file stream
			System.IO.FileStream storage = new FileStream(origFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			// Reloads the header and index from the moved file, using the original index location.
			Init(storage, this.indexLocationType);
		}
	}
}
