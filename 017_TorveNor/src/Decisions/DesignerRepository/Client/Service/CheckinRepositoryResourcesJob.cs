/*
 * Checks entities in to a designer repository, using a session's export directory as a work queue
 * of small marker files. Each marker holds pipe-separated entity fields. A CheckinResources worker
 * claims a marker by renaming it from .toCheckIn to .checkingin under a shared lock. It then
 * exports and uploads the entity and leaves either a .checkedIn file holding the name or an .error
 * file plus an .error.details file. The status methods only count and read these files,
 * RetryCheckinRepositoryResources turns .error files back into .toCheckIn and runs parallel
 * workers, and CommitCheckin or CancelCheckin finish the revision through the proxy for a session
 * found in DesignerRepositoryClientService.checkinSessions.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Decisions.DesignerRepository.Client.Service
{
    /// <summary>
    /// Holds no state apart from its two static fields, so workers from different sessions share
    /// the same lock and the same ORM instance.
    /// </summary>
    public class CheckinRepositoryResourcesJob
    {
        /// <summary>
        /// Number of Parallel.For iterations started by RetryCheckinRepositoryResources; each
        /// iteration runs a full CheckinResources loop, and the runtime decides how many run at the
        /// same time.
        /// </summary>
        public const int NO_OF_THREADS = 9;
        /// <summary>
        /// The glob patterns in this class are written as literals ("*.toCheckIn", "*.checkingin",
        /// "*.checkedIn", "*.error", "*.details") and not built from these constants, so changing
        /// an extension here means changing the matching patterns too.
        /// </summary>
        public const String TO_CHECKIN_EXTENSION = ".toCheckIn";
        public const String CHECKINGIN_EXTENSION = ".checkingin";
        public const String CHECKEDIN_EXTENSION= ".checkedIn";
        public const String ERROR_EXTENSION = ".error";
        public const String ERROR_DETAILS_EXTENSION = ".details";
        /// <summary>
        /// One DynamicORM shared by all worker threads of all sessions; here it only fetches the
        /// entity named in a marker.
        /// </summary>
        static DynamicORM orm = new DynamicORM();
        /// <summary>
        /// Single static lock for every rename, delete, write and enumeration of marker files,
        /// across all sessions; claiming a marker and reading counts both depend on it, so two
        /// workers never claim the same file.
        /// </summary>
        static object directoryLockObject = new object();

        /// <summary>
        /// Checkin each of the resources using 9 threads
        /// </summary>
        /// <param name="localUserContext"></param>
        /// <param name="repositoryUserContext"></param>
        /// <param name="currentExportDirectory"></param>
        /// <param name="revisionId"></param>
        /// <param name="moduleName"></param>
        /// <param name="forceCheckin"></param>
        public static void CheckinResources(AbstractUserContext localUserContext, AbstractUserContext repositoryUserContext,
                    String currentExportDirectory, String revisionId, String moduleName, bool forceCheckin)
        {
            // Paired with the UnRegister at the end of the method, which runs once the loop has
            // drained the queue.
            UserContextHolder.Register(localUserContext);
            
            // The loop ends only when a pass finds no .toCheckIn file; markers already claimed by
            // other workers as .checkingin do not keep this worker running.
            Boolean continueSync = true;
            while (continueSync)
            {

                String currentFileUnderSync = null;
                // Finding and renaming happen in one locked step, so no other worker can claim the
                // same file between the lookup and the move.
                lock (directoryLockObject)
                {
                    currentFileUnderSync = Directory.EnumerateFiles(currentExportDirectory, "*.toCheckIn").FirstOrDefault();
                    if (!String.IsNullOrEmpty(currentFileUnderSync))
                    {
                        // Example: "42.toCheckIn" becomes "42.checkingin"; only the last extension
                        // is replaced, so the base name carries through every later state of the
                        // item.
                        String newFilename = Path.Combine(currentExportDirectory, Path.GetFileNameWithoutExtension(currentFileUnderSync) + CHECKINGIN_EXTENSION);
                        File.Move(currentFileUnderSync, newFilename);
                        currentFileUnderSync = newFilename;
                    }
                }

                if (!String.IsNullOrEmpty(currentFileUnderSync))
                {
                    // The marker text must hold at least five pipe-separated fields or the
                    // indexing below throws; in the file, field 2 is the name and field 3 the type
                    // name.
                    String[] fileData = File.ReadAllText(currentFileUnderSync).Split('|');
                    String entityId = fileData[0];
                    String entityTypeName = fileData[1];
                    String typeName = fileData[3];
                    String name = fileData[2];
                    String description = fileData[4];

                    // If the entity or the exported file is null, the marker is renamed to
                    // .error with a .details entry, so the session can still complete.
                    IORMEntity entity = orm.Fetch(TypeUtilities.FindTypeByFullName(entityTypeName, true),
                        entityId, false, false);

                    if (entity != null)
                    {
                        // Writes the entity into the export directory; a null result leaves the
                        // marker in place, and the File.Exists check further down turns it into an
                        // error entry.
                        FileInfo decObjFile = EntitySerializer.ExportOneEntity(entity, currentExportDirectory, moduleName, false, false, null, null);
                        if (decObjFile != null)
                        {
                            try
                            {
                                // now try to update the database as well, keep in mind the information that the entity base has to provide
                                // also - get the preview data and pass it over if it exists
                                FileData decObjData = FileData.ReadFileData(decObjFile.FullName);
                                // The preview is a separate document whose ID is the entity ID
                                // plus ".preview", e.g. "42" gives "42.preview"; when there is
                                // none, previewData stays null and the upload goes ahead without
                                // it.
                                Document documentData = EntityServiceHelper.GetByID<Document>(
                                    DocumentService.Instance, new SystemUserContext(), entityId + ".preview", false);
                                FileData previewData =  documentData == null ? null :  documentData.Data.GetFileData();

                                // Both proxy calls take the same arguments; only the session's
                                // forceCheckin flag decides which one runs.
                                if (forceCheckin) {
                                    DesignerRepositoryClientService.Proxy.ForceUpdateModuleFile(repositoryUserContext, revisionId, typeName, entityTypeName, entityId, name, description, decObjData, previewData);
                                } else {
                                    DesignerRepositoryClientService.Proxy.UpdateModuleFile(repositoryUserContext, revisionId, typeName, entityTypeName, entityId, name, description, decObjData, previewData);
                                }
                            }
                            catch (Exception e)
                            {
                                // The exported file, not the marker, becomes the .error file, and
                                // its content is overwritten with the marker fields joined back
                                // with '|', so a later retry can rename it to .toCheckIn and parse
                                // it as a marker again.
                                lock (directoryLockObject)
                                {
                                    // rename the decobj file to .error
                                    String errorFileName = Path.Combine(currentExportDirectory,
                                        Path.GetFileNameWithoutExtension(decObjFile.FullName) + ERROR_EXTENSION);
                                    File.Move(decObjFile.FullName, errorFileName);
                                    File.WriteAllText(errorFileName, String.Join("|", fileData));
                                    // Details are written as "typeName|message", the format
                                    // GetCheckinStatsForImportSession splits back into Name and
                                    // ErrorMessage.
                                    File.WriteAllText(errorFileName + ERROR_DETAILS_EXTENSION, string.Format("{0}|{1}", fileData[3], e.Message));
                                }
                            }

                            // Reached after the try and after the catch alike; the marker is
                            // deleted and a .checkedIn file is written holding the entity name,
                            // which the status method reads back as the display name.
                            lock (directoryLockObject)
                            {
                                File.Delete(currentFileUnderSync);
                                File.WriteAllText(Path.Combine(currentExportDirectory,
                                    Path.GetFileNameWithoutExtension(currentFileUnderSync) + CHECKEDIN_EXTENSION), name);
                            }

                        }
                    }

                    // The marker still exists only when the entity was not found or not exported,
                    // since the other paths deleted it above.
                    if (File.Exists(currentFileUnderSync))
                    {
                        lock (directoryLockObject)
                        {
                            String errorFileName = Path.Combine(currentExportDirectory,
                                Path.GetFileNameWithoutExtension(currentFileUnderSync) + ERROR_EXTENSION);
                            // The marker keeps its original text under the .error extension, so a
                            // retry can requeue it unchanged; the details record the type name and
                            // a fixed message.
                            File.Move(currentFileUnderSync, errorFileName);
                            File.WriteAllText(errorFileName + ERROR_DETAILS_EXTENSION, string.Format("{0}|{1}", typeName, "Entity could not be exported"));
                        }
                    }

                }
                else
                {
                    // No unclaimed marker is left, so this worker stops.
                    continueSync = false;
                }
            }

            UserContextHolder.UnRegister(localUserContext, true);
        }


        /// <summary>
        /// Utility method that is used by the client to check if an export session is completed.
        /// This is used to trigger the export to archive.
        /// </summary>
        /// <param name="checkinSessionId"></param>
        /// <returns></returns>
        public static bool IsCheckinCompleted(String checkinSessionId)
        {
            // An unknown session ID counts as completed, so a caller polling an ID that is not
            // registered gets true at once.
            if (!DesignerRepositoryClientService.checkinSessions.ContainsKey(checkinSessionId)) {
                return true;
            }

            var sessionData = DesignerRepositoryClientService.checkinSessions[checkinSessionId];

            bool returnVal = false;
            lock (directoryLockObject)
            {
                // Completion means nothing queued and nothing in progress; .checkedIn and .error
                // files do not block it, so a session with failed items still reports completed.
                if (!Directory.EnumerateFiles(sessionData.exportDirectory, "*.toCheckIn").Any() && 
                    !Directory.EnumerateFiles(sessionData.exportDirectory, "*.checkingin").Any())
                {
                    returnVal = true;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Method that callers can use to get the statics related to an export session
        /// </summary>
        /// <param name="checkinSessionId"></param>
        /// <returns>
        /// The exporting stats for a session
        /// </returns>
        public static CheckinRepositoryResourcesStats GetCheckinStatsForImportSession(String checkinSessionId)
        {

            // check to see if it is an active export session
            CheckinRepositoryResourcesStats repositoryResourceStats = new CheckinRepositoryResourcesStats();
            // An unknown session gives a stats object with zero counts and a null CheckinStatus
            // array.
            if (!DesignerRepositoryClientService.checkinSessions.ContainsKey(checkinSessionId)) {
                return repositoryResourceStats;
            }

            String currentCheckinDirectory = DesignerRepositoryClientService.checkinSessions[checkinSessionId].exportDirectory;
            lock (directoryLockObject)
            {
                repositoryResourceStats.CheckingIn = Directory.EnumerateFiles(currentCheckinDirectory, "*.checkingin").Count();
                repositoryResourceStats.ToCheckin = Directory.EnumerateFiles(currentCheckinDirectory, "*.toCheckIn").Count();
                repositoryResourceStats.CheckedIn = Directory.EnumerateFiles(currentCheckinDirectory, "*.checkedIn").Count();
                repositoryResourceStats.Error = Directory.EnumerateFiles(currentCheckinDirectory, "*.error").Count();
                // TotalCount is the sum of the four states; e.g. 2 checking in, 5 queued, 10
                // checked in and 1 error give 18.
                repositoryResourceStats.TotalCount = repositoryResourceStats.CheckingIn +
                                                     repositoryResourceStats.ToCheckin + repositoryResourceStats.CheckedIn + repositoryResourceStats.Error;

                // last 'x' items imported or errors.
                List<ResourceDownloadStatus> downloadStatuses = new List<ResourceDownloadStatus>();
                // The list is built in a fixed order: checked-in items, then errors, then items in
                // progress; it is not sorted by time.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentCheckinDirectory, "*.checkedIn").Select(
                        f => new ResourceDownloadStatus() {
                            Name = File.ReadAllText(f), 
                            Status = "Checked In"
                        }
                    )
                );
                // Each .details file holds "typeName|message", so Name here is the type name of
                // the failed item, not the entity name.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentCheckinDirectory, "*.details").Select(f => File.ReadAllText(f)).Select(
                        fData => new ResourceDownloadStatus() {
                            Name = fData.Split('|')[0], 
                            Status = "Error", 
                            ErrorMessage = fData.Split('|')[1]
                        }
                    )
                );
                // A .checkingin file still holds the raw marker text, so field 3, the type name,
                // is shown while the item is processed.
                downloadStatuses.AddRange(
                    Directory.EnumerateFiles(currentCheckinDirectory, "*.checkingin").Select(f => File.ReadAllText(f)).Select(
                        fData => new ResourceDownloadStatus()
                        {
                            Name = fData.Split('|')[3],
                            Status = "Processing..."
                        }
                    )
                );

                repositoryResourceStats.CheckinStatus = downloadStatuses.ToArray();
            }

            return repositoryResourceStats;
        }

        /// <summary>
        /// Requeues every failed item of a session and drains the queue again with NO_OF_THREADS
        /// parallel workers; an unknown session ID does nothing.
        /// </summary>
        public static void RetryCheckinRepositoryResources(AbstractUserContext localUserContext, AbstractUserContext repositoryUserContext, 
            String checkinSessionId)
        {
            
            if (!DesignerRepositoryClientService.checkinSessions.ContainsKey(checkinSessionId)) {
                return;
            }

            UserContextHolder.Register(localUserContext);

            CheckinSession sessionData = DesignerRepositoryClientService.checkinSessions[checkinSessionId];
            String currentCheckinDirectory = sessionData.exportDirectory;
            // Renaming "x.error" to "x.toCheckIn" works because both kinds of error file hold
            // marker text, either the original marker or the rejoined fields; the matching
            // "x.error.details" files are left in place.
            lock (directoryLockObject)
            {
                foreach (String checkinFile in Directory.EnumerateFiles(currentCheckinDirectory, "*.error"))
                {
                    String updatedCheckinFile = Path.Combine(currentCheckinDirectory, 
                        Path.GetFileNameWithoutExtension(checkinFile) + TO_CHECKIN_EXTENSION);
                    File.Move(checkinFile, updatedCheckinFile);
                }

            }

            // Parallel.For returns only after every iteration has finished, so the local context
            // is unregistered after all workers are done; each worker exits once it finds no
            // .toCheckIn file.
            Parallel.For(0, NO_OF_THREADS, (i) =>
            {
                // Each iteration registers its own SystemUserContext around the work, in addition
                // to the local context that CheckinResources registers itself.
                SystemUserContext repositoryContext = new SystemUserContext();

                UserContextHolder.Register(repositoryContext);
                try
                {
                    CheckinResources(localUserContext, repositoryUserContext, currentCheckinDirectory, sessionData.revisionId, sessionData.moduleName, sessionData.forceCheckin);
                }
                finally
                {
                    UserContextHolder.UnRegister(repositoryContext, true);
                }
            });

            UserContextHolder.UnRegister(localUserContext, true);
        }

        /// <summary>
        /// Convenience method
        /// Commits the checked in information an export session
        /// </summary>
        /// <param name="checkinSessionId"></param>
        public static CheckinResultStats CommitCheckin(AbstractUserContext userContext, String checkinSessionId)
        {
            // An unknown session returns only an error message, with no revision or statistics.
            if (!DesignerRepositoryClientService.checkinSessions.ContainsKey(checkinSessionId))
            {
                return new CheckinResultStats() { Errors = new String[] { "Unknown checkin session ID" } };
            }

            // call the regular proxy
            CheckinSession sessionData = DesignerRepositoryClientService.checkinSessions[checkinSessionId];

            AbstractUserContext repositoryUserContext = DesignerRepositoryClientService.GetRepositoryUserContext(userContext);
            CheckinTypeStats statistics = new CheckinTypeStats()
            {
                TypeStats = new CheckinTypeStatistic[] { }
            };

            Dictionary<String, CheckinTypeStatistic> stats = new Dictionary<String, CheckinTypeStatistic>();
            try
            {

                // Commit runs before any local record changes; if it throws, the exception leaves
                // the method and no ModuleResource is updated.
                DesignerRepositoryClientService.Proxy.Commit(repositoryUserContext, sessionData.revisionId);

                // All resources touched in this commit get the same upload time.
                ORM<ModuleResource> moduleOrm = new ORM<ModuleResource>();
                DateTime uploadTime = DateUtilities.FastNow();
                foreach (ResourceCheckinInfo info in sessionData.infos)
                {
                    // Matches on both entity ID and module name and takes the first hit; infos
                    // with no stored resource are skipped and not counted.
                    ModuleResource resource = moduleOrm.Fetch(new WhereCondition[] {
                        new FieldWhereCondition("entity_id", QueryMatchType.Equals, info.Id),
                        new FieldWhereCondition("module_name", QueryMatchType.Equals, sessionData.moduleName) }, false, false).FirstOrDefault();

                    if (resource != null)
                    {
                        // mostly an update, but do it a little differently in case things get more complicated.
                        if (info.IsNew || info.IsUpdated)
                        {
                            resource.RevisionId = sessionData.revisionId;
                            resource.LastDateUpload = uploadTime;

                            if (stats.ContainsKey(info.TypeName))
                            {
                                stats[info.TypeName].Count = stats[info.TypeName].Count + 1;
                            }
                            else
                            {
                                stats.Add(info.TypeName, new CheckinTypeStatistic() { TypeName = info.TypeName, Count = 1 });
                            }

                            statistics.Total = statistics.Total + 1;
                        }
                        else if (info.IsDeleted)
                        {
                            // Deleted items call Delete on the resource and continue, skipping the
                            // store below.
                            resource.Delete();
                            continue;
                        }

                        // always update the resource column
                        if (String.IsNullOrEmpty(resource.EntityName))
                        {
                            resource.EntityName = info.Name;
                        }

                        // Only the three named columns are written, so the resource's other fields
                        // are left as stored.
                        moduleOrm.Store(resource, false, false, new string[] { "revision_id", "last_date_upload", "entity_name" });

                    }
                }

                // One log entry is written per commit, stamped with the committing user's email.
                RepositoryActionsLog log = new RepositoryActionsLog {
                    ModuleName = sessionData.moduleName, 
                    BranchName = sessionData.branchName,
                    RevisionId = sessionData.revisionId,
                    Message = sessionData.notes,
                    Date = DateUtilities.FastNow(),
                    Action = "Checkin",
                    UserEmail = userContext.GetAccount().EmailAddress
                };
                log.Store();
                DesignerRepositoryClientService.StoreModuleInfo(log);
            }
            finally
            {
                // The finally runs on both paths; on the normal path it copies the per-type counts
                // into the returned statistics.
                statistics.TypeStats = stats.Values.ToArray();
            }

            // Errors come from the session's errors list, not from this method, so a successful
            // commit can still return errors.
            return new CheckinResultStats()
            {
                Errors = sessionData.errors.ToArray(),
                RevisionId = sessionData.revisionId,
                Statistics = statistics
            };
        }

        /// <summary>
        /// Convenience method
        /// Cancels the checkin of an export session
        /// </summary>
        /// <param name="checkinSessionId"></param>
        public static CheckinResult CancelCheckin(AbstractUserContext userContext, String checkinSessionId)
        {
            if (!DesignerRepositoryClientService.checkinSessions.ContainsKey(checkinSessionId)) {
                return new CheckinResult() { Errors = new String[] { "Unknown checkin session ID" } };
            }

            // call the regular proxy
            CheckinSession sessionData = DesignerRepositoryClientService.checkinSessions[checkinSessionId];

            AbstractUserContext repositoryUserContext = DesignerRepositoryClientService.GetRepositoryUserContext(userContext);
            // The proxy cancels the revision; the export directory and the session entry are not
            // touched here.
            DesignerRepositoryClientService.Proxy.Cancel(repositoryUserContext, sessionData.revisionId);

            // The result always carries "User canceled checkin" as its error when Cancel returns;
            // an exception from Cancel propagates instead.
            return new CheckinResult() { Errors = new String[] { "User canceled checkin" } };
        }
    }
}
