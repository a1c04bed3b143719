/*
 * Runs the full set of system health checks, caches their combined result for five minutes, and
 * lets callers force a recheck. Each private Check method appends zero or more
 * SystemValidationIssue records to a shared list. The checks cover imports, module versions, data
 * structures, element registrations, type loading, compiled code, clustering, LESS styles, disk
 * space, upgrades and licensing, JavaScript controls, pluggable sources, loaded assemblies and
 * dependencies. Issues added at runtime through AddPersistentIssues are kept in a static list and
 * appended after the computed ones. Changes to that list, or an explicit Update, clear the cache
 * and notify clients that the validation folder changed.
 */
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Form.JavaScriptControls;
using TorveNor.Utilities;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using System;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Design.DataStructure;
using System.IO;
using TorveNor.ServiceLayer.Services.Theme;
using System.Linq;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.Service;

namespace TorveNor.ServiceLayer.Utilities.SystemValidation
{
    /// <summary>
    /// All members are static, so the cache, the persistent list and the display flag are shared
    /// across the whole process.
    /// </summary>
    public class SystemValidationIssues
    {
        /// <summary>
        /// Holds the result of the last full check, built with a five-minute span; a null Value is
        /// what triggers recomputation.
        /// </summary>
        private static TimeBoundVariable<SystemValidationIssue[]> validationIssues = new TimeBoundVariable<SystemValidationIssue[]>(TimeSpan.FromMinutes(5.0));

        public static SystemValidationIssue[] GetValidationIssues(bool forceRecheck = false)
        {
            #region Create Issues System Check
            // Recomputes when forced or when the cache holds nothing, for example after Update
            // cleared it; otherwise the cached array is returned as is.
            if (forceRecheck || validationIssues.Value == null)
            {
                validationIssues.Value = GetValidationIssuesInternal();
            }
            #endregion

            #region Result
            return validationIssues.Value;
            #endregion
        }

        /// <summary>
        /// Per-account record written by RecordShown, created with 12-hour and 1-hour spans.
        /// </summary>
        static TimeBoundCache<string, string> shown = new TimeBoundCache<string, string>(TimeSpan.FromHours(12), TimeSpan.FromHours(1));
        #region Persistent Issues
        /// <summary>
        /// Stays null until the first AddPersistentIssues call; the readers below treat null as an
        /// empty list.
        /// </summary>
        static List<SystemValidationIssue> persistentIssues;


        /// <summary>
        /// Adds only issues whose Id is not already present, and refreshes the cache only when at
        /// least one was new, so re-adding the same Id changes nothing.
        /// </summary>
        public static void AddPersistentIssues(params SystemValidationIssue[] issues)
        {
            #region New List?
            if (persistentIssues == null)
            {
                persistentIssues = new();
            }
            #endregion
            #region For Each
            // Passing no issues still creates the list but triggers no Update.
            if (issues.Any())
            {
                bool added = false;
                foreach (SystemValidationIssue issue in issues)
                {
                    #region Add Issue
                    // Uniqueness is by Id, not by reference: a second issue with an existing Id is
                    // dropped even if its other fields differ.
                    if (persistentIssues.FirstOrDefault(i => i.Id.Equals(issue.Id)) == null)
                    {
                        persistentIssues.Add(issue);
                        added = true;
                    }
                    #endregion
                }
                #region Process If Added

                if (added)
                {
                    Update();
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Removes stored issues whose Id matches any given one, calling Update once if anything
        /// was removed.
        /// </summary>
        public static void RemovePersistentIssues(params SystemValidationIssue[] issues)
        {
            #region Nothing To Remove From
            // Nothing was ever added, so there is nothing to remove or refresh.
            if (persistentIssues == null)
            {
                return;
            }
            #endregion
            #region For Each
            if (issues.Any())
            {
                bool added = false;
                foreach (SystemValidationIssue issue in issues)
                {
                    #region Add Issue
                    // Matching is by Id, so a freshly built issue with the same Id removes the
                    // stored one.
                    SystemValidationIssue toRemove = persistentIssues.FirstOrDefault(i => i.Id.Equals(issue.Id));
                    if (toRemove != null)
                    {
                        persistentIssues.Remove(toRemove);
                        added = true;
                    }
                    #endregion
                }
                #region Process If Added
                if (added)
                {
                    Update();
                }
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Returns null both when no persistent issue was ever added and when the Id is unknown.
        /// </summary>
        internal static SystemValidationIssue GetPersistentIssue(string id)
        {
            return persistentIssues?.FirstOrDefault(issue => issue.Id == id);
        }
        #endregion
        #region Get Validation Issues Private
        /// <summary>
        /// Runs every check in a fixed order into one list, so the returned array groups issues by
        /// check in this order, with persistent issues last. A check that throws stops the run, and
        /// the exception reaches the caller of GetValidationIssues without the cache being
        /// assigned.
        /// </summary>
        private static SystemValidationIssue[] GetValidationIssuesInternal()
        {
            List<SystemValidationIssue> issues = new();
            #region Standard
            CheckImportIssues(issues);
            CheckModuleVersions(issues);
            CheckInvalidDataStructures(issues);
            CheckBrokenElementRegistrations(issues);
            CheckTypeLoading(issues);
            CheckCodeBuckets(issues);
            CheckClustering(issues);
            CheckLessStyles(issues);
            CheckFreeDiskSpace(issues);
            CheckUpgradeVersionDataForIssues(issues);
            CheckJSControls(issues);
            CheckCustomSources(issues);
            CheckGenerateServiceElementRegistrations(issues);
            CheckLoadedServiceDlls(issues);
            CheckDependencyIssues(issues);
            #endregion
            #region CFM
            // Appends the persistent list as is, so the same Id can appear once from a check and
            // again from the persistent list.
            if (persistentIssues?.Any() == true)
            {
                issues.AddRange(persistentIssues);
            }
            #endregion
            #region Result
            return issues.ToArray();
            #endregion
        }

        /// <summary>
        /// Reports each registration with the generate-service flag set; these issues use
        /// ElementRegistrationGenerateServiceIssue as their entity type, which offers the action
        /// that clears the flag.
        /// </summary>
        private static void CheckGenerateServiceElementRegistrations(List<SystemValidationIssue> issues)
        {
            ORM<ElementRegistration> registrationORM = new ORM<ElementRegistration>();
            var registrationsWithGenerateServiceEnabled = registrationORM
                .Fetch(new FieldWhereCondition("should_generate_service", QueryMatchType.Equals, true));
            foreach (ElementRegistration element in registrationsWithGenerateServiceEnabled)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = element.ComponentRegistrationId,
                    EntityType = typeof(ElementRegistrationGenerateServiceIssue),
                    Name = $"Webservice for '{element.EntityName}' will not be generated.",
                    Details = $"Webservice for '{element.EntityName}' will not be generated. External Applications using this service may break.",
                    ValidationItemType = "Generate Service",
                });
            }
        }

        /// <summary>
        /// Each import history row still marked with remaining issues becomes one issue carrying
        /// that row's own Id, name and details.
        /// </summary>
        private static void CheckImportIssues(List<SystemValidationIssue> issues)
        {
            ORM<ImportHistoryData> importHistory = new ORM<ImportHistoryData>();
            ImportHistoryData[] blocked = importHistory.Fetch(new FieldWhereCondition("issues_remaining", QueryMatchType.Equals, true));
            foreach (ImportHistoryData block in blocked)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = block.Id,
                    EntityType = block.GetType(),
                    Name = block.Name,
                    Details = block.Details,
                    ValidationItemType = "Import Issue"
                });
            }
        }

        /// <summary>
        /// Each dependency header decides for itself whether it yields an issue; headers returning
        /// null are skipped.
        /// </summary>
        private static void CheckDependencyIssues(List<SystemValidationIssue> issues)
        {
            ORM<SystemDependencyIssueHeader> orm = new ORM<SystemDependencyIssueHeader>();
            SystemDependencyIssueHeader[] entries = orm.Fetch(false, false);
            foreach (var entry in entries)
            {
                SystemValidationIssue issue = entry.GetSystemValidationIssue();
                if (issue != null)
                {
                    issues.Add(issue);
                }
            }
        }

        /// <summary>
        /// Flags modules whose installed version differs from the platform version in major, minor
        /// or build; the fourth part is not compared, so a version that differs only there is not
        /// reported.
        /// </summary>
        private static void CheckModuleVersions(List<SystemValidationIssue> issues)
        {
            var moduleORM = new ORM<ModuleInstallation>();
            var installations = moduleORM.Fetch(false, false);
            foreach (var installation in installations)
            {
                var thisVersion = new Version("7.8.0.68420"); 
                // Empty or unparsable version strings produce no issue.
                if (!string.IsNullOrEmpty(installation.Version))
                {
                    Version parsedVersion = null;
                    if (Version.TryParse(installation.Version, out parsedVersion))
                    {
                        var versionError = $"Module version {installation.Version} is different than current Zenrivia {"7.8.0.68420"}";
                        if (thisVersion.Major != parsedVersion.Major ||
                            thisVersion.Minor != parsedVersion.Minor ||
                            thisVersion.Build != parsedVersion.Build
                            )
                        {
                            issues.Add(new SystemValidationIssue
                            {
                                Id = installation.EntityId,
                                EntityType = typeof(Services.Folder.Folder),
                                Name = installation.ModuleName,
                                Details = versionError,
                                ValidationItemType = "Module Upgrade Issue"
                            });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the assembly loading problems gathered by AssemblyParser; a null collection adds
        /// nothing.
        /// </summary>
        private static void CheckLoadedServiceDlls(List<SystemValidationIssue> issues)
        {
            issues.AddRange(AssemblyParser.AssemblyLoadingIssues ?? new List<SystemValidationIssue>());
        }

        /// <summary>
        /// Each pair carries a type full name and a second value used both as the Id and as the
        /// source of the display name; a null second value gives an empty Name.
        /// </summary>
        private static void CheckInvalidDataStructures(List<SystemValidationIssue> issues)
        {
            var invalidTypes = DataStructureService.GetInvalidDataStructures();
            foreach (var pair in invalidTypes)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = pair.Item2,
                    EntityType = TypeUtilities.FindTypeByFullName(pair.Item1),
                    Name = pair.Item2 != null ? TypeUtilities.GetTypeName(pair.Item2) : "",
                    Details = "Invalid Data Type",
                    ValidationItemType = "Data Structure"
                });
            }
        }

        /// <summary>
        /// Registrations flagged with breaking issues are listed under a type label built from each
        /// registration's short name.
        /// </summary>
        private static void CheckBrokenElementRegistrations(List<SystemValidationIssue> issues)
        {
            ORM<ElementRegistration> registrationORM = new ORM<ElementRegistration>();
            var badRegistrations = registrationORM
                .Fetch(new FieldWhereCondition("has_breaking_issues", QueryMatchType.Equals, true));
            foreach (ElementRegistration element in badRegistrations)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = element.ComponentRegistrationId,
                    EntityType = typeof(ElementRegistration),
                    Name = element.EntityName,
                    Details = $"Breaking Issues",
                    ValidationItemType = $"Designer Item - {element.GetEntityShortName()}",
                });
            }
        }

        private static void CheckTypeLoading(List<SystemValidationIssue> issues)
        {
            // Iterates an array copy of loadErrors, so the loop works on a fixed set of entries;
            // each entry's messages are joined one per line.
            var pairs = TypeUtilities.loadErrors.ToArray();
            foreach (var pair in pairs)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = pair.Key,
                    Name = pair.Key,
                    Details = string.Join(Environment.NewLine, pair.Value),
                    ValidationItemType = "Type Load"
                });
            }
        }

        /// <summary>
        /// Compile errors and load errors are reported under two fixed Ids, so each appears at most
        /// once.
        /// </summary>
        private static void CheckCodeBuckets(List<SystemValidationIssue> issues)
        {
            if (!string.IsNullOrEmpty(CodeBucketHelper.CompileErrors))
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "CODE_BUCKET_COMPILE",
                    Name = "Compile Errors",
                    Details = CodeBucketHelper.CompileErrors,
                    ValidationItemType = "Compile Issues"
                });
            }
            if (!string.IsNullOrEmpty(CodeBucketHelper.LoadError))
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "CODE_BUCKET_LOAD",
                    Name = "Compiled Code Load",
                    Details = CodeBucketHelper.LoadError,
                    ValidationItemType = "Compiled Code Load Issues"
                });
            }
        }

        private static void CheckClustering(List<SystemValidationIssue> issues)
        {

            // One counter spans both loops so Ids stay unique: two heartbeat issues become Cluster
            // Issue 0 and Cluster Issue 1, and a following server error becomes Cluster Issue 2.
            int i = 0;
            // Duplicate heartbeat messages are collapsed before numbering.
            var start = ServerHearbeatJob.issues?.Distinct();
            if (start != null)
            {
                foreach (var issue in start)
                {
                    issues.Add(new SystemValidationIssue
                    {
                        Id = "Cluster Issue " + i.ToString(),
                        Name = "Cluster Issue: " + issue,
                        Details = issue,
                        ValidationItemType = "Cluster Issues"
                    });
                    i++;
                }
            }
            // Any server with a non-empty Error text adds an issue named after its IP.
            foreach (var server in CacheMessagingInfrastructure.AllServers)
            {
                if (!string.IsNullOrEmpty(server.Error))
                {
                    issues.Add(new SystemValidationIssue
                    {
                        Id = "Cluster Issue " + i.ToString(),
                        Name = "Cluster Error: " + server.Ip,
                        Details = server.Error,
                        ValidationItemType = "Cluster Issues"
                    });
                    i++;

                }
            }
        }

        private static void CheckLessStyles(List<SystemValidationIssue> issues)
        {
            // Any file ending in .conflict in the LESS directory raises a single issue, however
            // many such files exist.
            if (Directory.EnumerateFiles(ThemeService.LessFileDirectory).Any(f => f.EndsWith(".conflict")))
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "Less Style Conflict",
                    Name = "Less Style Conflict",
                    Details = "Your Less File Modifications in Conflict. Please review the .conflict files located in " + ThemeService.LessFileDirectory + ". Delete these files once the issues have been resolved",
                    ValidationItemType = "Less Style Conflict Issues"
                });
            }
            // The backup directory counts as an issue for as long as it exists.
            if (Directory.Exists(LessFileUtilities.LessResourceBackupDirectory))
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "Less Directory Updated",
                    Name = "Less Directory Updated",
                    Details = "Your LESS File Directory has been updated. Please review the custom or modified LESS files located in " + LessFileUtilities.LessResourceBackupDirectory + ". Delete entire directory once the issues have been resolved",
                    ValidationItemType = "Less Directory Update Issues"
                });
            }
        }

        private static void CheckFreeDiskSpace(List<SystemValidationIssue> issues)
        {
            var available = GetAvailableFreeBytesOnDisk();
            // A value of -1 means no matching ready drive was found or reading failed; the
            // low-space test is skipped in that case.
            if (available == -1)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "Unable to Read Disk Space",
                    Name = "Unable to Read Disk Space",
                    Details = "Unable to determine available disk space",
                    ValidationItemType = "Disk Issues"
                });
                return;
            }
            // The threshold is 1024 * 1024 * 1024 = 1,073,741,824 bytes, so 900 MB free raises Low
            // Disk Space.
            if (available < 1024 * 1024 * 1024)
            {
                issues.Add(new SystemValidationIssue
                {
                    Id = "Low Disk Space",
                    Name = "Low Disk Space",
                    Details = "Disk has less than 1 gigabyte of free space remaining",
                    ValidationItemType = "Disk Issues"
                });
            }
        }



        /// <summary>
        /// Creates every discovered ISystemValidationSource through its parameterless constructor
        /// and adds the issues it returns.
        /// </summary>
        private static void CheckCustomSources(List<SystemValidationIssue> issues)
        {
            foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(ISystemValidationSource), true, false)
                ?? new Type[0])
            {
                // Failures are caught per type, so a broken source becomes its own issue and the
                // remaining sources still run.
                try
                {
                    ISystemValidationSource source = Activator.CreateInstance(type) as ISystemValidationSource;

                    // A created object that is not a source is turned into an exception, so it
                    // reaches the same reporting path.
                    if (source == null)
                    {
                        throw new InvalidCastException("'" + type.FullName + "' is not convertible to ISystemValidationSource.");
                    }

                    // A source that returns null contributes nothing.
                    issues.AddRange(source.GetIssues() ?? new SystemValidationIssue[0]);
                }
                catch (Exception ex)
                {
                    // The Id is derived from the type's full name, giving one error issue per
                    // failing source.
                    issues.Add(new SystemValidationIssue
                    {
                        Id = $"Source::{type.FullName}",
                        Name = ex.Message,
                        Details = ex.ToString(),
                        ValidationItemType = "System Validation Sources"
                    });
                }
            }
        }

        private static void CheckUpgradeVersionDataForIssues(List<SystemValidationIssue> issues)
        {
            var orm = new ORM<ZenriViaStorage>();
            var versionStorages = orm.Fetch(false, false);

            // Returning on an empty result also guards the versionStorages[0] access further down.
            if (versionStorages == null || versionStorages.Length == 0)
            {
                return;
            }

            // Only unresolved entries that carry upgrade issue text are reported.
            foreach (var version in versionStorages.Where(
                         x => String.IsNullOrEmpty(x.ResolvedBy) && !String.IsNullOrEmpty(x.UpgradeIssue)
                     ))
            {
                issues.Add(new SystemValidationIssue()
                {
                    Id = version.id,
                    Name = $"{version.VersionLabel} {version.UpgradeIssue}",
                    Details = version.UpgradeIssue,
                    ValidationItemType = "Database Migration Issue",
                    EntityType = typeof(ZenriViaStorage)
                });
            }

            // The license check runs when there is more than one version record or the single
            // record is older than seven days; for example, one record dated three days ago skips
            // it.
            if (versionStorages.Length > 1 || DateTime.Now.AddDays(-7) > versionStorages[0].VersionDate)
            {
                if (AutoLicenseCheckThreadJob.LicenseExpiredOrAboutTo())
                {
                    issues.Add(new SystemValidationIssue()
                    {
                        Id = "License Expiration Warning",
                        Name = "License Expiration Warning",
                        Details = "License is Expiring Soon, Contact Support",
                        ValidationItemType = "License"
                    });

                }
            }

        }

        private static void CheckJSControls(List<SystemValidationIssue> issues)
        {
            // Looks up every JavaScript data control registration as the system user.
            ElementRegistration[] elementsOfType = ConfigurationStorageService.Instance.FindConfigurations(new SystemUserContext(), new[] { ElementType.JavaScriptDataControl });
            if (elementsOfType == null || elementsOfType.Length == 0)
            {
                return;
            }

            foreach (var element in elementsOfType)
            {
                // Controls without a stored file, or with an empty one, are skipped.
                byte[] file = JSControlUtils.GetJsFile(element.ComponentRegistrationId);
                if (file == null || file.Length == 0)
                {
                    continue;
                }

                string fileAsString = System.Text.Encoding.UTF8.GetString(file);

                // The file text is scanned for either of two prototype method definitions; a match
                // marks the control as needing an upgrade.
                if (fileAsString.Contains("prototype.getHiddenFieldValue") || fileAsString.Contains("prototype.consumeData"))
                {

                    issues.Add(new SystemValidationIssue
                    {
                        Id = element.ComponentRegistrationId,
                        Name = $"{element.Name} is not compatible with the current version.",
                        Details = $"{element.Name} is not compatible with the current version. Review Documentation on how to upgrade.",
                        ValidationItemType = "JavaScript Control"
                    });
                }
            }
        }

        /// <summary>
        /// Returns the free bytes on the drive holding the current directory, or -1 when no drive
        /// matches or an exception was logged.
        /// </summary>
        static long GetAvailableFreeBytesOnDisk()
        {
            try
            {
                // On Windows the root looks like C:\, which matches DriveInfo.Name for the same
                // drive.
                string driveLetter = Path.GetPathRoot(Environment.CurrentDirectory);
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in allDrives)
                {
                    // Drives that are not ready are skipped, because reading their free space
                    // would fail.
                    if (drive.IsReady && drive.Name == driveLetter)
                    {
                        return drive.AvailableFreeSpace;
                    }
                }
            }
            catch (Exception ex)
            {
                LogConstants.SYSTEM.Error(ex, "There was an issue getting the available free bytes on disk.");
            }
            return -1;
        }

        #endregion
        #region Checks
        /// <summary>
        /// We have showed the validation warning to the current user.
        /// </summary>
        /// <param name="accountId"></param>
        public static void RecordShown(string accountId)
        {
            // The entry is keyed and valued by the account id, so recording the same account again
            // overwrites its entry.
            shown[accountId] = accountId;
        }
        /// <summary>
        /// Returns true if we should not show the user the message.
        /// </summary>
        /// <returns></returns>
        public static bool DoNotShowAgain(string accountId)
        {
            // The answer comes from the process-wide flag set by TurnOffShowValidation and is the
            // same for every account.
            if (doNotShow)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Starts false and is set to true only by TurnOffShowValidation; as a static field it
        /// lasts for the lifetime of the process.
        /// </summary>
        static bool doNotShow = false;
        /// <summary>
        /// Call to stop displaying the "validation issue" bar.
        /// </summary>
        public static void TurnOffShowValidation()
        {
            doNotShow = true;
        }
        /// <summary>
        /// Call thsi function to force a validation recheck.
        /// </summary>
        public static void Update()
        {
            // Clearing the cache makes the next GetValidationIssues call rerun all checks.
            validationIssues.Value = null;
            // Clients are told both that the validation folder changed and that validation
            // changed, so open views can refresh.
            ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderChangedMessage(Constants.SYSTEM_VALIDATION_FOLDER_ID));
            ClientEventsService.SendEvent(SystemValidationMessage.SystemValidationChangedEventId, new SystemValidationMessage());
        }
        #endregion
    }
}
