/*
 * Holds a zip archive in memory as a map from entry name to uncompressed bytes. The constructors
 * either start empty, load from a stream, or bind to a file and optionally load it; ReadIn drains
 * every entry into the map through Put. Callers then read or replace entries with Names, Get and
 * Put, and Save rewrites the whole archive from the map, either to the bound file or to any
 * stream.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor
{
    public class ZipArchiveMap
    {
        private FileInfo info;

        public ZipArchiveMap(FileInfo info)
            : this(info, true)
        {
        }



        /// <summary>
        /// Maps entry name to uncompressed contents. Put overwrites, so a name that appears twice
        /// while reading keeps the bytes of the last entry.
        /// </summary>
        private Dictionary<string, byte[]> t = new Dictionary<string, byte[]>();

        /// <summary>
        /// An archive made here has no bound file, so only Save(Stream) works on it; Save() throws.
        /// </summary>
        public ZipArchiveMap()
        {

        }

        public ZipArchiveMap(System.IO.Stream s)
        {
            ReadIn(s);

        }



        public ZipArchiveMap(FileInfo info, bool readInExisting)
        {
            this.info = info;

            // A missing file, or readInExisting set to false, leaves the map empty but still binds
            // the file for a later Save().
            if (File.Exists(info.FullName) & readInExisting)
            {
                FileStream fileStream = new FileStream(info.FullName, FileMode.Open, FileAccess.Read);

                ReadIn(fileStream);


            }

        }

        private void ReadIn(System.IO.Stream compressedStream)
        {
            try
            {

                ZipInputStream zipInputStream = new ZipInputStream(compressedStream);
                ZipEntry current;

                // Each entry is copied in 2048-byte reads until Read returns 0. When the header
                // reports a compressed size of exactly 0, no read is made and the entry is stored
                // as an empty array.
                while ((current = zipInputStream.GetNextEntry()) != null)
                {
                    int localHeaderOffset = 2048;
                    byte[] localHeaderEntity = new byte[2048];

                    using (System.IO.MemoryStream memStreamResult = new System.IO.MemoryStream())
                    {

                        if (current.CompressedSize != 0L)
                        {
                            while (true)
                            {
                                localHeaderOffset = zipInputStream.Read(localHeaderEntity, 0, localHeaderEntity.Length);

                                if (localHeaderOffset > 0)
                                {
                                    memStreamResult.Write(localHeaderEntity, 0, localHeaderOffset);
                                }
                                else
                                {
                                    break;
                                }

                            }
                        }

                        // MemoryStream.ToArray still returns the written bytes after Close, so
                        // closing before the copy is harmless.
                        memStreamResult.Close();
                        Put(current.Name, memStreamResult.ToArray());
                    }
                }

                zipInputStream.Close();

            }
            catch (Exception exception)
            {
                throw new Exception(Utilities.Translation.Translate("Unable to extract Zip File"), exception);
            }
            finally
            {

                try
                {

                    // The source stream is closed whether reading succeeded or not, so anyone
                    // using the stream constructor gives that stream up. Errors from closing are
                    // swallowed so they cannot hide the outcome of the read.
                    compressedStream.Close();

                }
                catch
                { }
            }

        }




        /// <summary>
        /// Returns a copy of the current keys, so adding entries afterwards does not change an
        /// array already returned.
        /// </summary>
        public string[] Names
        {
            get
            {
                List<string> startingList = new List<string>();

                foreach (string key in t.Keys)
                {
                    startingList.Add(key);
                }

                return startingList.ToArray();

            }
        }



        public byte[] Get(string name)
        {
            if (t.ContainsKey(name))
                return t[name];
            else
                return null;
        }

        public void Put(string name, byte[] value)
        {
            t[name] = value;
        }



        /// <summary>
        /// Deletes any existing file first, so the saved archive holds only what is in the map now
        /// and is never merged with the old file.
        /// </summary>
        public void Save()
        {
            if (info == null)
                throw new Exception(Utilities.Translation.Translate("Cannot save to file if archive was not created with file "));

            if (info.Exists)
            {
                info.Delete();
            }
            FileStream fileStreamOut = File.Create(info.FullName);
            Save(fileStreamOut);





        }
        public void Save(System.IO.Stream stream)
        {


            ZipOutputStream zipOutStream = new ZipOutputStream(stream);
            // Every entry is written at compression level 6 with no Zip64 extensions, in the
            // dictionary's key order.
            zipOutStream.UseZip64 = UseZip64.Off;




            foreach (string name in t.Keys)
            {
                byte[] val = this.Get(name);

                ZipEntry ent = new ZipEntry(name);
                ent.Size = val.Length;

                zipOutStream.PutNextEntry(ent);
                zipOutStream.SetLevel(6);
                zipOutStream.Write(val, 0, val.Length);

            }




            zipOutStream.Finish();
            zipOutStream.Close();

        }







    }
}
