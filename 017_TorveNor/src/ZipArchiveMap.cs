/*
 * Holds zip entries in memory as a map from entry name to uncompressed bytes. A stream or an
 * existing file is read entry by entry into the map through Put. Callers then read or replace
 * entries with Get and Put, and Save writes the whole map out as a new archive. Save without a
 * stream argument needs the FileInfo given to a constructor, and it replaces that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Utilities;
using ICSharpCode.SharpZipLib.Zip;

namespace TorveNor
{
    public class ZipArchiveMap
    {
        private FileInfo info = null;
        
        /// <summary>
        /// Maps each entry name to its content. Names are unique keys, so the last Put for a name
        /// wins, including while an archive is being read.
        /// </summary>
        private Dictionary<string, byte[]> t = new Dictionary<string, byte[]>();

        /// <summary>
        /// Starts empty with no file attached, so only Save(Stream) can be used.
        /// </summary>
        public ZipArchiveMap() { }
        
        /// <summary>
        /// ReadIn closes s after loading, so the caller should not reuse it.
        /// </summary>
        public ZipArchiveMap(Stream s) 
        {
            ReadIn(s); 
        }

        public ZipArchiveMap(FileInfo info): this(info, true)
        {
        }
        
        /// <summary>
        /// When readInExisting is false or the file does not exist yet, the map starts empty, but
        /// Save can still target the file.
        /// </summary>
        public ZipArchiveMap (FileInfo info, bool readInExisting) 
        {
            this.info = info;
            if(File.Exists(info.FullName) & readInExisting)
            {
                // ReadIn closes this stream when it finishes.
                FileStream stream = new System.IO.FileStream(info.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                ReadIn(stream);
            }
        }
        
        /// <summary>
        /// Closes compressedStream in every case, on success or failure. Any read error is rethrown
        /// as a LoggedException that wraps the original.
        /// </summary>
        private void ReadIn(Stream compressedStream)
        {
            try
            {
                ZipInputStream zipInputStream = new ZipInputStream(compressedStream);
                
                ZipEntry theEntry;
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    int size = 2048;
                    byte[] data = new byte[2048];

                    using (var fileMemory = new MemoryStream())
                    {
                        // Bit value 8 in the entry flags means the sizes follow the data, so
                        // CompressedSize may not be known yet. Other entries with no compressed
                        // data are stored as an empty array.
                        if (theEntry.CompressedSize > 0 || (theEntry.Flags & 8) == 8)
                        {
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size <= 0)
                                {
                                    break;
                                }
                                fileMemory.Write(data, 0, size);
                            }
                        }
                        // ToArray still works on a closed MemoryStream, so closing it first loses
                        // no data.
                        fileMemory.Close();

                        Put(theEntry.Name, fileMemory.ToArray());
                    }
                }
                zipInputStream.Close();
            }
            catch (Exception ex)
            {
                throw new LoggedException("Unable to extract Zip File".Translate(), ex);
            }
            finally
            {
                try
                {
                    compressedStream.Close();
                }
                catch { }
            }
        }
        
        /// <summary>
        /// Returns a fresh array of the keys, so later changes to the map do not affect an array
        /// already returned.
        /// </summary>
        public String[] Names
        {
            get
            {
                List<String> data = new List<String>();
                
                foreach (string key in t.Keys)
                {    
                    data.Add(key);
                }
                return data.ToArray();
            }
        }

        /// <summary>
        /// An unknown name gives null instead of throwing.
        /// </summary>
        public byte[] Get(String name)
        {
            if (t.ContainsKey(name))
            {
                return t[name];
            }
            return null;
        }
        
        public void Put(String name, byte[] value)
        {
            t[name] = value;
        }

        /// <summary>
        /// The old file is deleted before the new one is created and written.
        /// </summary>
        public void Save()
        {
            if (info == null)
            {
                throw new LoggedException("Cannot save to file if archive was not created with file ".Translate());
            }
            if (info != null && info.Exists)
            {
                info.Delete();
            }

            FileStream stream = System.IO.File.Create(info.FullName);
            Save(stream);
        }

        /// <summary>
        /// Writes each entry at compression level 6 with its uncompressed size set and Zip64
        /// switched off. Entries come out in the dictionary's enumeration order.
        /// </summary>
        public void Save(Stream stream)
        {

            var zipFile = new ZipOutputStream(stream);
            zipFile.UseZip64 = UseZip64.Off;
            foreach (String name in t.Keys)
            {
                byte[] data = Get(name);

                var newEntry = new ZipEntry(name);
                newEntry.Size = data.Length;
                zipFile.PutNextEntry(newEntry);

                zipFile.SetLevel(6);
                zipFile.Write(data, 0, data.Length);
            }

            zipFile.Finish();
            zipFile.Close();
        }
    }
}
