/*
 * Startup step that removes the Export directory under BaseDirectoryConstant.BaseDirectory, with
 * all its contents, when that directory exists.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Tagging;
using System.Net.Mail;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    internal class CleanOldExportDirectory : TorveNor.ServiceLayer.IInitializable
    {
        public void Initialize()
        {
            // Any failure is caught and logged at Info level under the "Export" log, so an
            // undeletable directory never stops initialization.
            try
            {
                if (Directory.Exists(Path.Combine(BaseDirectoryConstant.BaseDirectory, "Export")))
                {
                    FileUtilities.DirectoryDelete(Path.Combine(BaseDirectoryConstant.BaseDirectory, "Export"), true);
                }
            }
            catch (Exception ex)
            { new Log("Export").Info(ex, "Could not delete old export directory"); }
        }
    }
}
