/*
 * Converts primitive values to and from strings, and packs or unpacks sets of named byte arrays as
 * an in-memory zip archive. The converters come in pairs, so ConvertFrom output parses back with
 * the matching ConvertTo. Float and double use the invariant culture, while the integer methods
 * use the current culture's defaults. JsonStorage builds its archive with PackFiles and reads it
 * back with UnpackFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data
{
    public static class JsonConversionUtility
    {
        public static string ConvertFromInt32(Int32 i)
        {
            return i.ToString();
        }

        public static Int32 ConvertToInt32(string s)
        {
            // Parse throws on null, non-numeric or out-of-range text rather than returning a
            // default; the other integer parsers behave the same way.
            return Int32.Parse(s);
        }

        public static string ConvertFromInt64(Int64 i)
        {
            return i.ToString();
        }

        public static Int64 ConvertToInt64(string s)
        {
            return Int64.Parse(s);
        }

        public static string ConvertFromInt16(Int16 i)
        {
            return i.ToString();
        }

        public static Int16 ConvertToInt16(string s)
        {
            return Int16.Parse(s);
        }

        public static string ConvertFromFloat(float f)
        {
            return f.ToString(CultureInfo.InvariantCulture);
        }

        public static float ConvertToFloat(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public static string ConvertFromDouble(double d)
        {
            return d.ToString(CultureInfo.InvariantCulture);
        }

        public static double ConvertToDouble(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        public static string ConvertFromBool(bool b)
        {
            // Booleans are stored as single letters, which ConvertToBool reads back.
            return b ? "t" : "f";
        }

        public static bool ConvertToBool(string s)
        {
            // Only the exact string "t" is true; "f", "T", null or anything else gives false.
            if (s == "t")
                return true;
            return false;
        }

        public static string ConvertFromChar(char c)
        {
            return c.ToString();
        }

        public static char ConvertToChar(string s)
        {
            // Only the first character is read; an empty string throws IndexOutOfRangeException
            // and null throws NullReferenceException.
            return s[0];
        }

        public static string ConvertFromUInt32(UInt32 ui)
        {
            return ui.ToString();
        }

        public static UInt32 ConvertToUInt32(string s)
        {
            return UInt32.Parse(s);
        }

        public static string ConvertFromUInt64(UInt64 ui)
        {
            return ui.ToString();
        }

        public static UInt64 ConvertToUInt64(string s)
        {
            return UInt64.Parse(s);
        }

        public static string ConvertFromUInt16(UInt16 ui)
        {
            return ui.ToString();
        }

        public static UInt16 ConvertToUInt16(string s)
        {
            return UInt16.Parse(s);
        }

        public static FileData[] UnpackFiles(byte[] contents)
        {
            List<FileData> unpackedFiles = new List<FileData>();
            using (MemoryStream outStream = new MemoryStream(contents))
            {
                ZipFile zf = new ZipFile(outStream);
                
                foreach (ZipEntry entry in zf)
			    {
			        // Directory entries carry no content and are skipped.
			        if(!entry.IsFile)
			        {
			            continue; 
			        }
			        // The entry name becomes the FileData name, so lookups by name, such as the
			        // ones in JsonStorage, depend on the exact names that PackFiles wrote.
			        String entryFileName = entry.Name;
			        byte[] buffer = new byte[4096]; // 4K is optimum
			        Stream zipStream = zf.GetInputStream(entry);
			 
			        using (MemoryStream memStream = new MemoryStream())
			        {
			            int size;
			            // Read returns 0 at the end of the entry; until then each chunk of up to
			            // 4096 bytes is appended.
			            while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
			            {
							memStream.Write(buffer, 0, size);
			            }

						FileData fd = new FileData(entryFileName,memStream.ToArray());
			            unpackedFiles.Add(fd);
			            memStream.Close();
			        }
			 
			        zipStream.Close();
			    }
                outStream.Close();
            }
            return unpackedFiles.ToArray();

        }

        public static FileData PackFiles(string name, FileData[] filesToInclude)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Need it to use memory, not temp files
                ZipOutputStream zos = new ZipOutputStream(stream);
                // Zip64 extensions are switched off, so entries are written in the standard zip
                // format.
                zos.UseZip64 = UseZip64.Off;
                foreach (FileData currentFile in filesToInclude)
                {
                    // Each file becomes one entry named after its FileName, and its whole Contents
                    // array is written after PutNextEntry and before the next entry starts.
                    zos.PutNextEntry(new ZipEntry(currentFile.FileName));
                    // Level 6 is the deflate compression level, on a scale from 0 (store only) to
                    // 9 (best).
                    zos.SetLevel(6);
                    zos.Write(currentFile.Contents, 0, currentFile.Contents.Length);
                }
                zos.Flush();
                // Close writes the archive's central directory, so stream.ToArray must come after
                // it to get a complete archive; MemoryStream.ToArray still works after the stream
                // is closed.
                zos.Close();

                // Create the output value
                FileData outFile = new FileData();
                outFile.FileName = name;
                outFile.Contents = stream.ToArray();

                return outFile;
            }
        }
    }
}
