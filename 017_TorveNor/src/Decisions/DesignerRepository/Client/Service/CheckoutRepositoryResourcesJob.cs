/*
 * Downloads a repository module's resources into an import session, using the session's import
 * directory as a work queue of pipe-separated marker files. A worker claims a .toImport marker by
 * renaming it to .importing under a lock, then fetches the file through the repository proxy with
 * one retry. It adds the file to the import session and leaves a .downloaded file holding the
 * display name, or an .error marker plus an .error.details file. The stats and completion methods
 * only count and read these files, and RetryCheckoutRepositoryResources requeues .error markers
 * and runs parallel workers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ImportExport;

namespace Decisions.DesignerRepository.Client.Service
{
    public class CheckoutRepositoryResourcesJob
    {
        /// <summary>
        /// Number of Parallel.For iterations in RetryCheckoutRepositoryResources; each runs a whole
        /// CheckoutRepositoryResources loop, and the runtime decides how many run together.
        /// </summary>
        public const int NO_OF_THREADS = 10;
        public const String TO_IMPORT_EXTENSION = ".toImport";
        public const String IMPORTING_EXTENSION = ".importing";
        public const String DOWNLOADED_EXTENSION = ".downloaded";
        public const String ERROR_EXTENSION = ".error";
        public const String ERROR_DETAILS_EXTENSION = ".details";

        /// <summary>
        /// Separate from the check-in job's lock, so it orders only checkout marker operations; all
        /// of them, across sessions, go through this one object.
        /// </summary>
        static object directoryLockObject = new object();

        /// <summary>
        /// Method that callers can use to get the statics related to an export session
        /// </summary>
        /// <param name="importSessionId"></param>
        /// <returns></returns>
        public static CheckoutRepositoryResourcesStats GetCheckoutStatsForImportSession(String importSessionId)
        {
            
            String currentImportSessionDirectory = ImportExportSteps.GetImportDirectory(importSessionId);
            CheckoutRepositoryResourcesStats repositoryResourceStats = new CheckoutRepositoryResourcesStats();

            lock (directoryLockObject)
            {
                // Imported counts .decobj files in the directory, not the .downloaded markers this
                // class writes.
                repositoryResourceStats.ToImport = Directory.EnumerateFiles(currentImportSessionDirectory, "*.toImport").Count();
                repositoryResourceStats.Imported = Directory.EnumerateFiles(currentImportSessionDirectory, "*.decobj").Count();
                repositoryResourceStats.Error = Directory.EnumerateFiles(currentImportSessionDirectory, "*.error").Count();

                // last 'x' items imported or errors.
                List<ResourceDownloadStatus> downloadStatuses = new List<ResourceDownloadStatus>();
                // The order is downloaded, then errors, then in progress; .downloaded files hold
                // field 3 of the marker, which is shown as the name.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentImportSessionDirectory, "*.downloaded").Select(
                        f => new ResourceDownloadStatus() {
                            Name = File.ReadAllText(f), 
                            Status = "Downloaded"
                        }
                    )
                );
                // .details text is "field3|message", split back into Name and ErrorMessage.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentImportSessionDirectory, "*.details").Select(f => File.ReadAllText(f)).Select(
                        fData => new ResourceDownloadStatus() {
                            Name = fData.Split('|')[0], 
                            Status = "Error", 
                            ErrorMessage = fData.Split('|')[1]
                        }
                    )
                );
                // An .importing file still holds the raw marker, so its field 3 is shown while the
                // download runs.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentImportSessionDirectory, "*.importing").Select(f => File.ReadAllText(f)).Select(
                        fData => new ResourceDownloadStatus()
                        {
                            Name = fData.Split('|')[3],
                            Status = "Downloading..."
                        }
                    )
                );

                repositoryResourceStats.ImportedStatus = downloadStatuses.ToArray();
            }

            return repositoryResourceStats;
        }


        /// <summary>
        /// Same counts as GetCheckoutStatsForImportSession, but the status list holds only error
        /// rows, so no .downloaded or .importing files are read.
        /// </summary>
        public static CheckoutRepositoryResourcesStats GetCheckoutCountsForImportSession(String importSessionId)
        {
            
            String currentImportSessionDirectory = ImportExportSteps.GetImportDirectory(importSessionId);
            CheckoutRepositoryResourcesStats repositoryResourceStats = new CheckoutRepositoryResourcesStats();

            lock (directoryLockObject)
            {
                repositoryResourceStats.ToImport = Directory.EnumerateFiles(currentImportSessionDirectory, "*.toImport").Count();
                repositoryResourceStats.Imported = Directory.EnumerateFiles(currentImportSessionDirectory, "*.decobj").Count();
                repositoryResourceStats.Error = Directory.EnumerateFiles(currentImportSessionDirectory, "*.error").Count();

                // last 'x' items imported or errors.
                List<ResourceDownloadStatus> downloadStatuses = new List<ResourceDownloadStatus>();
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentImportSessionDirectory, "*.details").Select(f => File.ReadAllText(f)).Select(
                        fData => new ResourceDownloadStatus() {
                            Name = fData.Split('|')[0], 
                            Status = "Error", 
                            ErrorMessage = fData.Split('|')[1]
                        }
                    )
                );

                repositoryResourceStats.ImportedStatus = downloadStatuses.ToArray();
            }

            return repositoryResourceStats;
        }

        /// <summary>
        /// Utility method that is used by the client to check if an import session is completed.
        /// 
        /// This is used to trigger the import to archive.
        /// </summary>
        /// <param name="importSessionId"></param>
        /// <returns></returns>
        public static bool IsCheckoutCompleted(String importSessionId)
        {
            bool returnVal = false;
            // Here the directory lookup happens inside the lock; completion means no queued and no
            // in-progress markers, whatever the number of errors.
            lock (directoryLockObject)
            {
                String currentImportSessionDirectory = ImportExportSteps.GetImportDirectory(importSessionId);
                if (!Directory.EnumerateFiles(currentImportSessionDirectory, "*.toImport").Any() && 
                    !Directory.EnumerateFiles(currentImportSessionDirectory, "*.importing").Any())
                {
                    returnVal = true;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Requeues every failed item, then runs NO_OF_THREADS workers and returns after all of
        /// them have finished.
        /// </summary>
        public static void RetryCheckoutRepositoryResources(String importSessionId, String moduleName, String branchName, AbstractRepositoryProxyAccessInfo accessInfo)
        {
            
            String currentImportSessionDirectory = ImportExportSteps.GetImportDirectory(importSessionId);
            lock (directoryLockObject)
            {
                foreach (String checkoutFile in Directory.EnumerateFiles(currentImportSessionDirectory, "*.error")) {
                
                    // "x.error" becomes "x.toImport"; in both error paths below, the .error file
                    // holds marker text, so it parses again, while "x.error.details" stays in
                    // place.
                    String updatedToImportFile = Path.Combine(currentImportSessionDirectory, 
                        Path.GetFileNameWithoutExtension(checkoutFile) + TO_IMPORT_EXTENSION);
                    File.Move(checkoutFile, updatedToImportFile);
                }
            }

            Parallel.For(0, NO_OF_THREADS, (i) =>
            {
                // All workers share the same session, module, branch and access info; the lock
                // keeps them from claiming the same marker.
                CheckoutRepositoryResources(importSessionId, moduleName, branchName, accessInfo);
            });
        }

        public static void CheckoutRepositoryResources(String importSessionId, String moduleName, String branchName, AbstractRepositoryProxyAccessInfo accessInfo)
        {
            String currentImportSessionDirectory = ImportExportSteps.GetImportDirectory(importSessionId);

            Boolean continueExport = true;
            // Runs until a pass finds no .toImport file, or until the import session is reported
            // missing.
            while (continueExport) {

                String currentFileUnderExport = null;
                // Lookup and rename are one locked step, so each marker is claimed by exactly one
                // worker.
                lock (directoryLockObject) {
                    currentFileUnderExport = Directory.EnumerateFiles(currentImportSessionDirectory, "*.toImport").FirstOrDefault();
                    if (!String.IsNullOrEmpty(currentFileUnderExport)) {
                        String newFilename = Path.Combine(currentImportSessionDirectory, Path.GetFileNameWithoutExtension(currentFileUnderExport) + IMPORTING_EXTENSION);
                        File.Move(currentFileUnderExport, newFilename);
                        currentFileUnderExport = newFilename;
                    }
                }

                if (!String.IsNullOrEmpty(currentFileUnderExport)) {
                    // The marker must hold at least four pipe-separated fields: fields 0 to 2 go
                    // to the proxy in the order 1, 0, 2, and field 3 is the display name written
                    // to the status files.
                    string[] fileData = File.ReadAllText(currentFileUnderExport).Split('|');
                    FileData resource = null;

                    try
                    {
                        // On success the marker is deleted at once, before the file is added to
                        // the session.
                        resource = accessInfo.GetProxy().GetModuleFileAsOfRevision(accessInfo.GetUserContext(), moduleName, branchName, fileData[1], fileData[0], fileData[2]);
                        lock (directoryLockObject) {
                            File.Delete(currentFileUnderExport);
                        }
                    }
                    catch
                    {
                        //try a second time
                        try
                        {
                            resource = accessInfo.GetProxy().GetModuleFileAsOfRevision(accessInfo.GetUserContext(), moduleName, branchName, fileData[1], fileData[0], fileData[2]);
                            lock (directoryLockObject) {
                                File.Delete(currentFileUnderExport);
                            }
                        }
                        catch (Exception e)
                        {
                            lock (directoryLockObject) {
                                // rename the importing file to .error
                                String errorFileName = Path.Combine(currentImportSessionDirectory, 
                                    Path.GetFileNameWithoutExtension(currentFileUnderExport) + ERROR_EXTENSION);
                                // The marker keeps its text under .error, so a retry can requeue
                                // it; resource stays null, and the add step below is skipped.
                                File.Move(currentFileUnderExport, errorFileName);
                                File.WriteAllText(errorFileName + ERROR_DETAILS_EXTENSION, string.Format("{0}|{1}",fileData[3], e.Message)); 
                            }
                        }                    
                    }

                    // The marker is already deleted here, so if adding to the session throws, the
                    // item is written back as .error unless the session no longer exists.
                    if (resource != null) {
                        try
                        {
                            ImportExportSteps.AddFileDataToCurrentImportSession(importSessionId, resource);

                            lock (directoryLockObject)
                            {
                                // record the resource as downloaded
                                if (!String.IsNullOrEmpty(currentFileUnderExport)) {
                                    // The .downloaded file holds only the display name, which
                                    // GetCheckoutStatsForImportSession reads back.
                                    File.WriteAllText(Path.Combine(currentImportSessionDirectory,
                                        Path.GetFileNameWithoutExtension(currentFileUnderExport) + DOWNLOADED_EXTENSION), fileData[3]);
                                }
                            }
                        }
                        catch (BusinessRuleException brex)
                        {
                            // this should only happen when the import session doesn't exist or was cancelled.
                            // so just exit this while loop
                            if (brex.Message.Equals("Import Session Id not found"))
                            {
                                // The exception is matched on its exact message text, so any other
                                // wording falls through to the error file below.
                                break;
                            }
                            lock (directoryLockObject)
                            {
                                String errorFileName = Path.Combine(currentImportSessionDirectory,
                                    Path.GetFileNameWithoutExtension(currentFileUnderExport) + ERROR_EXTENSION);
                                // Because the marker was already deleted, the .error file is
                                // rebuilt from the parsed fields joined with '|', the marker
                                // format that a retry expects.
                                File.WriteAllText(errorFileName, String.Join("|", fileData));
                                File.WriteAllText(errorFileName + ERROR_DETAILS_EXTENSION, string.Format("{0}|{1}", fileData[3], brex.Message));
                            }
                        }
                    }
                } else {
                    // Nothing is left to claim; items that other workers are still processing do
                    // not keep this one running.
                    continueExport = false;
                }
            }
        }
    }
}
