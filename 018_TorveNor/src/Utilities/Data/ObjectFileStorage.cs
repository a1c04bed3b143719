/*
 * Stores objects in a file opened for exclusive read-write access. It also supplies the two
 * rebuild hooks the base class calls: one creates a temporary file beside the original, and the
 * other swaps that file in for the original. Public constructors open the named file, or create it
 * if it is missing. Every constructor disposes the instance and rethrows if setup fails.
 */
using System.IO;

namespace TorveNor.Utilities.Data
{
	public sealed class ObjectFileStorage : ObjectStreamStorage
	{
		public ObjectFileStorage(string filename, IndexLocationTypes indexLoc)
		{
			FileStream fstream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			try
			{
				Init(fstream, indexLoc);
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public ObjectFileStorage(string filename, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
		{
			FileStream fstream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			try
			{
				Init(fstream, indexLoc);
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

		private ObjectFileStorage()
		{ }

		private ObjectFileStorage(string filename, int fragmentSize)
		{
			// FileMode.Create truncates any leftover temporary file, so the rebuild starts empty.
			// Auto reindex is off and the index is kept inside the storage.
			FileStream fstream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
			try
			{
				// The cast to ushort wraps values above 65535, so 70000 becomes 4464.
				entriesPerFragment = (ushort)fragmentSize;
				AutoReindex = AutoReindexTypes.Off;
				Init(fstream, IndexLocationTypes.InStorage);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
		{
			string filename = ((FileStream)storage).Name;
			// The temporary file sits in the same directory with .tmp appended, so data/store.db
			// gives data/store.db.tmp.
			string tempName = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileName(filename) + ".tmp");
			return new ObjectFileStorage(tempName, fragmentSize);
		}

		protected override void ExchangeStorage(ObjectStreamStorage newStorage)
		{
			// Both file names are read before disposal closes the streams that carry them.
			string filename = ((FileStream)storage).Name;
			string tempName = ((FileStream)((ObjectFileStorage)newStorage).storage).Name;

			newStorage.Dispose();
			Dispose();

			// File.Move fails when the target already exists, so the original is deleted first.
			// The file is then reopened under its original name with the same index location.
			System.IO.File.Delete(filename);
			System.IO.File.Move(tempName, filename);
			FileStream fstream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			Init(fstream, indexLocationType);
		}
	}
}
