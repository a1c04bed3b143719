/*
 * At initialization, creates an "OpenID" folder under a fixed parent folder ID if it is missing.
 * Separately, writes OpenID authorization request and response text to .xml files. The files go in
 * an OpenID directory beside the platform log file, with one subdirectory per state value. A state
 * that resolves outside that directory is dropped without writing anything.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;

namespace Decisions.OpenId.Service
{
    public class OpenIdInitializer : IInitializable
    {
        public void Initialize()
        {
            // Checking before creating means running initialization again does not add a second
            // OpenID folder under the same parent.
            if (!FolderService.Instance.ExistsFolderByParentIDAndName(new SystemUserContext(), "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", "OpenID"))
                FolderService.Instance.CreateSubFolder(new SystemUserContext(), null, "OpenID", typeof(DefaultFolderBehavior).FullName, "40f1522a-a028-47b9-a1d5-6e58c0a1ee35");
        }
    }

    public class OpenIDLogWriter
    {
        public static void WriteAuthRequest(string state , string message)
        {
            Write(state, "AuthRequest", message);
        }
        public static void WriteAuthResponse(string state, string message)
        {
            Write(state, "AuthResponse", message);
        }
        private static void Write(string folderName, string baseFileName, string fileContents)
        {
            string logFolder = System.IO.Path.GetDirectoryName(TorveNor.Log.LogFilePath);
            string oidLogFolder = System.IO.Path.Combine(logFolder, "OpenID");
            if (!System.IO.Directory.Exists(oidLogFolder))
            {
                System.IO.Directory.CreateDirectory(oidLogFolder);
            }
            string oidLogFolderFull = System.IO.Path.GetFullPath(oidLogFolder);
            // A null state maps to the OpenID folder itself. GetFullPath resolves ".." segments,
            // so a state such as "..\x" yields a path outside oidLogFolderFull.
            string fullLogFolder = System.IO.Path.GetFullPath(System.IO.Path.Combine(oidLogFolderFull, folderName ?? string.Empty));
            // When the resolved path is outside the OpenID folder, the method returns quietly and
            // nothing is logged.
            if (!IsWithinFolder(oidLogFolderFull, fullLogFolder))
            {
                return;
            }
            if (!System.IO.Directory.Exists(fullLogFolder))
            {
                System.IO.Directory.CreateDirectory(fullLogFolder);
            }
            // The file name joins the base name, today's date as yyyy-MM-dd and the current tick
            // count, so writes in different ticks get distinct names.
            string outputFile = System.IO.Path.Combine(fullLogFolder, baseFileName + "_" + DateTime.Today.ToString("yyyy-MM-dd") + "_" + DateUtilities.Now().Ticks.ToString() + ".xml");
            System.IO.File.WriteAllText(outputFile, fileContents);
        }
        private static bool IsWithinFolder(string baseFolder, string candidate)
        {
            string trimmedBase = baseFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            if (string.Equals(candidate.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar), trimmedBase, StringComparison.Ordinal))
                return true;
            // Adding the separator stops a sibling such as "OpenIDx" from matching the base
            // "OpenID". The comparison is ordinal, so a path differing only in case counts as
            // outside.
            return candidate.StartsWith(trimmedBase + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal);
        }
    }
}
