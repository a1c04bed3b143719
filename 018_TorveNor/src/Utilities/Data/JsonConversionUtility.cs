/*
 * Turns primitive values into strings and back, and packs or unpacks zip archives held as byte
 * arrays of FileData. All members are static and share no state, so calls need no order. The
 * integer converters use the current culture's default formatting and parsing, while the
 * floating-point ones use the invariant culture. UnpackFiles and PackFiles are the inverse of each
 * other over FileData name and contents pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TorveNor.Data.DataTypes;
using ICSharpCode.SharpZipLib.Zip;
using System.Globalization;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Helper for unpacking zip filedata
    /// </summary>
    public static class JsonConversionUtility
    {
        #region Primitives
        //32-bit signed
        public static String ConvertFromInt32(Int32 i)
        {
            return i.ToString();
        }

        public static Int32 ConvertToInt32(String s)
        {
            // Like the other integer parsers here, this throws on null, on non-numeric text, or on
            // a value outside the type's range, for example "2147483648" for Int32.
            return Int32.Parse(s);
        }        

        //64-bit signed
        public static String ConvertFromInt64(Int64 i)
        {
            return i.ToString();
        }

        public static Int64 ConvertToInt64(String s)
        {
            return Int64.Parse(s);
        }

        //16-bit signed
        public static String ConvertFromInt16(Int16 i)
        {
            return i.ToString();
        }

        public static Int16 ConvertToInt16(String s)
        {
            return Int16.Parse(s);
        }

        //32-bit floating
        public static String ConvertFromFloat(Single f)
        {
            // Invariant culture keeps the decimal separator a dot, so 1.5f becomes "1.5" even
            // where the current culture would write "1,5", and ConvertToFloat reads it back.
            return f.ToString(CultureInfo.InvariantCulture);
        }

        public static Single ConvertToFloat(String s)
        {
            return Single.Parse(s, CultureInfo.InvariantCulture);
        }

        //64-bit floating
        public static String ConvertFromDouble(Double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        public static Double ConvertToDouble(String s)
        {
            return Double.Parse(s, CultureInfo.InvariantCulture);
        }

        //boolean
        public static String ConvertFromBool(Boolean b)
        {
            // Booleans are stored as the single letters "t" and "f" rather than "True" and
            // "False".
            return b ? "t" : "f";
        }

        public static Boolean ConvertToBool(String s)
        {
            // Only the exact lowercase "t" counts as true; "T", "true", null or an empty string
            // all give false.
            if (s == "t") return true;
            else return false;
        }

        //character
        public static String ConvertFromChar(Char c)
        {
            return c.ToString();
        }

        public static Char ConvertToChar(String s)
        {
            // Only the first character is kept, so "xy" gives 'x'; an empty string throws
            // IndexOutOfRangeException.
            return s[0];
        }

        //unsigned
        public static String ConvertFromUInt32(UInt32 ui)
        {
            return ui.ToString();
        }

        public static UInt32 ConvertToUInt32(String s)
        {
            return UInt32.Parse(s);
        }

        public static String ConvertFromUInt64(UInt64 ui)
        {
            return ui.ToString();
        }

        public static UInt64 ConvertToUInt64(String s)
        {
            return UInt64.Parse(s);
        }

        public static String ConvertFromUInt16(UInt16 ui)
        {
            return ui.ToString();
        }

        public static UInt16 ConvertToUInt16(String s)
        {
            return UInt16.Parse(s);
        }        
        #endregion

        /// <summary>
        /// Unpacks the provided data into an array of file data
        /// </summary>
        /// <param name="contents">The contents.</param>
        /// <returns>The unpacked files.</returns>
        public static FileData[] UnpackFiles(byte[] contents)
        {
            List<FileData> files = new List<FileData>();
            using (MemoryStream ms = new MemoryStream(contents))
            {
                // The archive is read from the in-memory copy of the given bytes, so contents must
                // hold a whole zip file.
                ZipFile zf = new ZipFile(ms);
                foreach(ZipEntry entry in zf)
                {
                    // Directory entries have no data of their own and are skipped, so only real
                    // files appear in the result.
                    if (!entry.IsFile) continue;
                    String entryName = entry.Name;
                    byte[] buffer = new byte[4096];    
                    // The stream yields the entry's decompressed bytes.
                    Stream zipStream = zf.GetInputStream(entry);
                    using (MemoryStream sw = new MemoryStream())
                    {
                        int size;
                        // The entry is copied in 4096-byte chunks until Read returns 0; size tells
                        // how much of the buffer each pass filled.
                        while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            sw.Write(buffer, 0, size);
                        }
                        // The entry name keeps any folder path it has inside the archive.
                        FileData file = new FileData(entryName, sw.ToArray());
                        files.Add(file);
                        sw.Close();
                    }              
                    zipStream.Close();                                     
                }         
                ms.Close();
            }
            // An archive with no file entries gives an empty array, not null.
            return files.ToArray();
        }

        /// <summary>
        /// Packs the files together.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="filesToInclude">The files to include.</param>
        /// <returns></returns>
        public static FileData PackFiles(String name, FileData[] filesToInclude)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                ZipOutputStream outputStream = new ZipOutputStream(ms);
                // Zip64 extensions are turned off, so plain zip headers are written.
                outputStream.UseZip64 = UseZip64.Off;
                foreach (FileData ifd in filesToInclude)
                {
                    outputStream.PutNextEntry(new ZipEntry(ifd.FileName));
                    // Level 6 is a middle setting on the 0 to 9 compression scale, set again
                    // before each entry is written.
                    outputStream.SetLevel(6);
                    outputStream.Write(ifd.Contents, 0, ifd.Contents.Length);
                }
                outputStream.Flush();
                // Closing writes the archive's central directory. MemoryStream.ToArray still
                // returns the bytes after the stream is closed.
                outputStream.Close();
                FileData zipFile = new FileData();
                zipFile.FileName = name;
                zipFile.Contents = ms.ToArray();
                return zipFile;
            }
        }
    }
}
