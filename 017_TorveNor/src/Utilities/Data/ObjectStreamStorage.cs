/*
 * Provides two ObjectStreamStorage back ends, one over a FileStream and one over a MemoryStream.
 * Each public constructor opens its stream and passes it to Init, and disposes itself if setup
 * throws. For reindexing, the base class calls CreateTempStorage to get an empty storage with a
 * given fragment size, then ExchangeStorage to make that storage the live one. The file version
 * renames its temp file over the original and reopens it; the memory version takes over the temp
 * storage's stream.
 */
using System.IO;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// The file is opened with FileShare.None, so no other handle can open it while this instance
    /// exists.
    /// </summary>
    public sealed class ObjectFileStorage : ObjectStreamStorage 
    {
        public ObjectFileStorage(string filename, IndexLocationTypes indexLoc)
        {
            // The stream is created outside the try, so a failed open throws before there is
            // anything to dispose.
            FileStream stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            try {
                Init(stream, indexLoc);
            } catch {
                // Releases whatever Init had set up before the exception is rethrown to the
                // caller.
                Dispose();
                throw;
            }
        }

        public ObjectFileStorage(string filename, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
        {
            FileStream stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            try {
                Init(stream, indexLoc);
                this.AutoReindex = reindex;
                this.AutoReindexWhenUnpackedPercentageAbove = percentThres;
                this.AutoReindexWhenUnpackedCountAbove = unpackedThres;
            } catch {
                Dispose();
                throw;
            }
        }

        private ObjectFileStorage() 
        {} // To be called from the CreateTempStorage only

        /// <summary>
        /// Temp storage uses FileMode.Create, so a leftover ".tmp" file is truncated, and its index
        /// is always kept in the storage.
        /// </summary>
        private ObjectFileStorage(string filename, int fragmentSize)
        {
            FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            try {
                // Set before Init so the new storage is laid out with this fragment size; the
                // ushort cast wraps values above 65535.
                this.entriesPerFragment = (ushort)fragmentSize;
                this.AutoReindex = AutoReindexTypes.Off;
                Init(stream, IndexLocationTypes.InStorage);
            } catch {
                Dispose();
                throw;
            }
        }

        protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
        {
            string file = ((FileStream)storage).Name;
            // The temp file sits next to the original with ".tmp" appended, e.g. "data.bin"
            // becomes "data.bin.tmp".
            return new ObjectFileStorage(Path.Combine(Path.GetDirectoryName(file), Path.GetFileName(file) + ".tmp"), fragmentSize);
        }
            
        protected override void ExchangeStorage(ObjectStreamStorage newStorage)
        {
            // Both file names are read before the streams are disposed.
            string path = ((FileStream)storage).Name;
            string newFilename = ((FileStream)((ObjectFileStorage)newStorage).storage).Name;
            
            // Both storages must release their handles first, because with FileShare.None the
            // delete and the move would otherwise fail.
            newStorage.Dispose();
            Dispose();
            // The original is deleted before the move because File.Move does not overwrite an
            // existing target.
            File.Delete(path);
            File.Move(newFilename, path);
            // Reopens the renamed file and reinitialises this instance with the index location it
            // already had.
            FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            Init(stream, indexLocationType);
        }
    }

    /// <summary>
    /// In-memory storage; GetBytes exports the contents, and the byte[] constructors load them
    /// back.
    /// </summary>
    public sealed class ObjectMemoryStorage : ObjectStreamStorage 
    {
        public ObjectMemoryStorage(IndexLocationTypes type)
        {
            MemoryStream stream = new MemoryStream();
            try {
                Init(stream, type);
            } catch {
                Dispose();
                throw;
            }
        }

        public ObjectMemoryStorage(IndexLocationTypes type, AutoReindexTypes reindex, int percentThres, int unpackedThres)
        {
            MemoryStream stream = new MemoryStream();
            try {
                Init(stream, type);
                this.AutoReindex = reindex;
                this.AutoReindexWhenUnpackedPercentageAbove = percentThres;
                this.AutoReindexWhenUnpackedCountAbove = unpackedThres;
            } catch {
                Dispose();
                throw;
            }
        }

        public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc)
        {
            MemoryStream stream = new MemoryStream();
            // The stream starts as a copy of buffer, so later writes do not change the caller's
            // array.
            stream.Write(buffer, 0, buffer.Length);
            try {
                Init(stream, indexLoc);
            } catch {
                Dispose();
                throw;
            }
        }

        public ObjectMemoryStorage(byte[] buffer, IndexLocationTypes indexLoc, AutoReindexTypes reindex, int percentThres, int unpackedThres)
        {
            MemoryStream stream = new MemoryStream();
            stream.Write(buffer, 0, buffer.Length);
            try{
                Init(stream, indexLoc);
                this.AutoReindex = reindex;
                this.AutoReindexWhenUnpackedPercentageAbove = percentThres;
                this.AutoReindexWhenUnpackedCountAbove = unpackedThres;
            } catch {
                Dispose();
                throw;
            }
        }

        private ObjectMemoryStorage() 
        {} // To be called from the CreateTempStorage only

        private ObjectMemoryStorage(int fragmentSize)
        {
            MemoryStream stream = new MemoryStream();
            try {
                this.entriesPerFragment = (ushort)fragmentSize;
                this.AutoReindex = AutoReindexTypes.Off;
                Init(stream, IndexLocationTypes.InStorage);
            } catch {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// ToArray returns the whole stream regardless of its current position.
        /// </summary>
        public byte[] GetBytes()
        {
            MemoryStream stream = storage as MemoryStream;
            stream.Flush();
            return stream.ToArray();
        }

        protected override ObjectStreamStorage CreateTempStorage(int fragmentSize)
        {
            return new ObjectMemoryStorage(fragmentSize);
        }
            
        protected override void ExchangeStorage(ObjectStreamStorage newStorage)
        {
            // The temp storage's field is cleared before it is disposed, so newStorage.Dispose
            // cannot reach the stream this instance is about to adopt through Init.
            MemoryStream stream = (newStorage as ObjectMemoryStorage).storage as MemoryStream;
            (newStorage as ObjectMemoryStorage).storage = null;
            
            newStorage.Dispose();
            Dispose();
            Init(stream, indexLocationType);
        }
    }

}
