/*
 * Holds the process-wide root paths. The base directory is resolved lazily and cached. The content
 * and binaries roots are recomputed under it on every read, so changing BaseDirectory later also
 * moves both of them.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.AOP;
using System;
using System.IO;

namespace TorveNor.ServiceLayer
{
    public static class BaseDirectoryConstant
    {
        private static string baseDirectory;
        public static string BaseDirectory
        {
            get
            {
                // The check is for blank rather than null, so assigning an empty or whitespace
                // value through the setter makes the next read resolve the directory again.
                if (string.IsNullOrWhiteSpace(baseDirectory))
                {
                    baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                    if (string.IsNullOrWhiteSpace(baseDirectory))
                    {
                        // Used only when the AppDomain reports no base directory.
                        baseDirectory = Directory.GetCurrentDirectory();
                    }
                }
                return baseDirectory;
            }
            set { baseDirectory = value; }
        }
        private static string baseContentDirectory;
        public static string ContentRootDirectory
        {
            get
            {
                // The default subfolder applies until a non-blank override is set. For example, a
                // base of /app gives /app/wwwroot.
                string folder = "wwwroot";
                if(!string.IsNullOrWhiteSpace(baseContentDirectory))
                {
                    folder = baseContentDirectory;
                }
                    
                // If the override is a rooted path, Path.Combine returns it unchanged and ignores
                // BaseDirectory.
                return Path.Combine(BaseDirectory, folder);
            }
            set { baseContentDirectory = value; }
        }
        private static string baseBinariesDirectory;
        public static string BinariesRootDirectory
        {
            get
            {
                // With no override, combining with an empty string returns BaseDirectory itself.
                string folder ="";
                if (!string.IsNullOrWhiteSpace(baseBinariesDirectory))
                {
                    folder = baseBinariesDirectory;
                }

                return Path.Combine(BaseDirectory, folder);
            }
            set { baseBinariesDirectory = value; }
        }
    }
}
