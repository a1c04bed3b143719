/*
 * Detects whether a module's zip has changed since it was last recorded, using a marker text file
 * in the module's deploy folder. Write stores the zip's length and last write time as two lines.
 * IsDifferent compares those lines with the current zip. Clear deletes the marker, so the next
 * check reports a change.
 */
using TorveNor.Design.Properties;
using System;
using System.IO;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Module
{
    public class ModuleMarker
    {
        public static void Write(string moduleName)
        {
            FileInfo zipInfo = ModulePath.GetZipFile(moduleName);
            File.WriteAllLines(GetMarkerFilePath(moduleName), new string[] { zipInfo.Length.ToString(), zipInfo.LastWriteTime.ToString() });
        }
        public static void Clear(string moduleName)
        {
            string markerPath = GetMarkerFilePath(moduleName);
            if (File.Exists(markerPath))
            {
                File.Delete(markerPath);
            }
        }
        /// <summary>
        /// Reports a change whenever the marker is missing, has fewer than two non-empty lines, or
        /// either stored value differs from the zip.
        /// </summary>
        public static bool IsDifferent(string moduleName)
        {
            FileInfo zipInfo = ModulePath.GetZipFile(moduleName);
            string filePath = GetMarkerFilePath(moduleName);
            if (!File.Exists(GetMarkerFilePath(moduleName))) return true;
            var data = FileUtilities.LoadLockedFile(filePath);
            // The text is split on Environment.NewLine, the same line ending File.WriteAllLines
            // used, and empty lines are dropped.
            string[] fullText = Encoding.UTF8.GetString(data).Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            if (fullText.Length < 2) return true;
            string length = fullText[0];
            string date = fullText[1];
            // Both values are compared as the strings ToString produces. The length is stored in
            // its string form (for example "10240") and the time in the current culture's format,
            // and a mismatch in either one returns true.
            if ((zipInfo.LastWriteTime.ToString() != date || zipInfo.Length.ToString() != length)) return true;
            return false;
        }
        static string GetMarkerFilePath(string moduleName)
        {
            return Path.Combine(ModulePath.GetDeployPath(moduleName), "importInfo.txt");
        }
    }
}
