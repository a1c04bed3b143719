using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TorveNor.Data.DataTypes;

using ICSharpCode.SharpZipLib.Zip;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Utility class that contains methods to convert from one .NET scalar
    /// to the JSON storage strings.
    /// </summary>    
    public static class JsonConversionUtility
    {
        #region Conversion Methods

        /// <summary>
        /// Converts the 32-bit signed integer, i, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromInt32(Int32 i)
        {
            return i.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 32-bit signed integer.
        /// </summary>
        public static Int32 ConvertToInt32(String s)
        {
            return Int32.Parse(s);
        }

        /// <summary>
        /// Converts the 64-bit signed integer, i, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromInt64(Int64 i)
        {
            return i.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 64-bit signed integer.
        /// </summary>
        public static Int64 ConvertToInt64(String s)
        {
            return Int64.Parse(s);
        }

        /// <summary>
        /// Converts the 16-bit signed integer, i, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromInt16(Int16 i)
        {
            return i.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 16-bit signed integer.
        /// </summary>
        public static Int16 ConvertToInt16(String s)
        {
            return Int16.Parse(s);
        }

        /// <summary>
        /// Converts the single-precision floating point number, f,
        /// to a string for JSON storage.
        /// </summary>
        public static String ConvertFromFloat(Single f)
        {
            // Invariant culture keeps the decimal point as '.', so values written on one locale
            // parse on another.
            return f.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the JSON string, s, to a single-precision floating point number.
        /// </summary>
        public static Single ConvertToFloat(String s)
        {
            return Single.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the double-precision floating point number, d,
        /// to a string for JSON storage.
        /// </summary>
        public static String ConvertFromDouble(Double d)
        {
            return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the JSON string, s, to a double-precision floating point number.
        /// </summary>
        public static Double ConvertToDouble(String s)
        {
            return Double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the boolean value, b, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromBool(Boolean b)
        {
            // Booleans are stored as the single letters "t" and "f".
            return (b ? "t" : "f");
        }

        /// <summary>
        /// Converts the JSON string, s, to a boolean value.
        /// </summary>
        public static Boolean ConvertToBool(String s)
        {
            // Only exactly "t" is true; "T", "true", null and anything else read as false.
            return ((s == "t") ? true : false);
        }

        /// <summary>
        /// Converts the Unicode character, c, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromChar(Char c)
        {
            return c.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a Unicode character.
        /// </summary>
        public static Char ConvertToChar(String s)
        {
            // Takes the first character only; an empty string throws and null throws.
            return s[0];
        }

        /// <summary>
        /// Converts the 32-bit unsigned integer, ui, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromUInt32(UInt32 ui)
        {
            return ui.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 32-bit unsigned integer.
        /// </summary>
        public static UInt32 ConvertToUInt32(String s)
        {
            return UInt32.Parse(s);
        }

        /// <summary>
        /// Converts the 64-bit unsigned integer, ui, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromUInt64(UInt64 ui)
        {
            return ui.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 64-bit unsigned integer.
        /// </summary>
        public static UInt64 ConvertToUInt64(String s)
        {
            return UInt64.Parse(s);
        }

        /// <summary>
        /// Converts the 16-bit unsigned integer, ui, to a string for JSON storage.
        /// </summary>
        public static String ConvertFromUInt16(UInt16 ui)
        {
            return ui.ToString();
        }

        /// <summary>
        /// Converts the JSON string, s, to a 16-bit unsigned integer.
        /// </summary>
        public static UInt16 ConvertToUInt16(String s)
        {
            return UInt16.Parse(s);
        }
        #endregion
        /// <summary>
        /// Reads every file entry of the zip into memory in entry order; folder entries are
        /// skipped.
        /// </summary>
        public static FileData[] UnpackFiles(byte[] contents)
        {
            List<FileData> filesInStore = new List<FileData>();
            using (MemoryStream ms = new MemoryStream(contents))
            {


                var stream = new ZipFile(ms);


                foreach (ZipEntry e in stream)
                {
                    if (e.IsFile)
                    {
                        String entryFileName = e.Name;

                        byte[] buffer = new byte[4096];     // 4K is optimum
                        Stream zipStream = stream.GetInputStream(e);

                        using (MemoryStream ms2 = new MemoryStream())
                        {
                            int size;
                            while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                ms2.Write(buffer, 0, size);
                            }
                            FileData fd = new FileData(entryFileName, ms2.ToArray());
                            filesInStore.Add(fd);
                            ms2.Close();
                        }
                        zipStream.Close();
                    }
                }
                ms.Close();
            }
            return filesInStore.ToArray();
        }
        /// <summary>
        /// Zip64 is off, so the archive uses the classic zip format and its size limits. Each entry
        /// is stored under its FileData name, with compression level 6.
        /// </summary>
        public static FileData PackFiles(string name, FileData[] filesToInclude)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                var zip = new ZipOutputStream(ms);
                zip.UseZip64 = UseZip64.Off;
                foreach (FileData d in filesToInclude)
                {
                    zip.PutNextEntry(new ZipEntry(d.FileName));
                    zip.SetLevel(6);
                    zip.Write(d.Contents, 0, d.Contents.Length);
                }
                zip.Flush();
                zip.Close();

                FileData returnValue = new FileData() { FileName = name, Contents = ms.ToArray() };
                return returnValue;
            }
        }
    }
}
