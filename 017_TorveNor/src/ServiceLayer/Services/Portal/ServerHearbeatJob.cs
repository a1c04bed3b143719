/*
 * Runs a recurring server heartbeat. Each run stores this server's check-in time, offline flag and
 * version in its server row and keeps this server's marker file in the file storage location
 * fresh. It also collects cluster configuration problems into the static issues list. Initialize
 * schedules the first run, and every run, whether it succeeds or throws, schedules the next one
 * three minutes later. The issues list is reset at the start of a run and filled only by checks
 * that fail during it, so it reflects the latest run.
 */
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Portal
{
    internal class ServerHearbeatJob : IThreadJob, IInitializable
    {
        /// <summary>
        /// Shared with other code in the assembly; null means the latest run found no problem, and
        /// the list is created on the first issue found.
        /// </summary>
        internal static List<string> issues;

        /// <summary>
        /// Time of this job's previous check-in, starting at construction; server rows newer than
        /// this were written after it.
        /// </summary>
        private DateTime lastCheckTime = DateUtilities.Now();

        public string Id
        {
            get
            {
                return "Server Heartbeat";
            }
        }

        public void Run()
        {
            try
            {
                // Cleared first, so issues found by earlier runs do not remain once they are
                // resolved.
                issues = null;
                var servers = PlatformServer.GetAllServers();

                string ip = TorveNor.Utilities.IPVerifier.GetFirstOrClusterIP();
                var version = ZenriVia.FULL_VERSION;
                LogConstants.SYSTEM.LogDebugFilteredForDuplicates(this, "IP in server heartbeat [{0}]", ip);
                // Without an IP the run ends here and skips the check-in, though the finally block
                // still schedules the next run.
                if (ip == null)
                {
                    return;
                }

                var clusterSettings = ModuleSettingsAccessor<ClusteringSettings>.GetSettings();
                //make sure that if clustering is off, that there's not another server running on the network that's seems to be hitting this one

                if (!clusterSettings.TurnOnClustering)
                {
                    //newer than the newest last check time, and not this machine.
                    var doubleRunningCheck = servers.Where(h => h.LastCheckinTime > lastCheckTime && h.IpAddress != ip).ToArray();
                    // Example: previous check 10:00 and a row from another IP checked in at 10:02;
                    // with clustering off, that row is reported as another server using the same
                    // database.
                    if (doubleRunningCheck.Length > 0)
                    {
                        Array.ForEach(doubleRunningCheck.ToArray(), (a) =>
                        {
                            string issue = "** MULTIPLE SERVERS CONNECTED ** - another server, that is not in current cluster is connected actively to the same database - " + a.IpAddress;
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                            if (issues == null)
                            {
                                issues = new List<string>();
                            }
                            issues.Add(issue);
                        });
                    }
                }

                var me = PlatformServer.GetMe(true);
                // Each server keeps a file named after its server id in the storage location; the
                // cluster checks below look for it to confirm that all servers see the same
                // directory.
                var sharedFilePath = System.IO.Path.Combine(Settings.GetSettings().FileStorageLocation, me.PlatformServerId + ".Connected");
                if (!System.IO.Directory.Exists(Settings.GetSettings().FileStorageLocation))
                {
                    System.IO.Directory.CreateDirectory(Settings.GetSettings().FileStorageLocation);
                }

                if (System.IO.File.Exists(sharedFilePath))
                {
                    LogConstants.SYSTEM.LogDebugFilteredForDuplicates(this, "Checking connected file on file system.");
                    // Rewrites one byte only when the file is older than one day, which keeps its
                    // write time inside the two-day limit the peers check without writing every
                    // three minutes.
                    if (System.IO.File.GetLastWriteTimeUtc(sharedFilePath) < DateTime.UtcNow.Subtract(TimeSpan.FromDays(1)))
                    {
                        using (FileStream fileStream = System.IO.File.OpenWrite(sharedFilePath))
                        {
                            fileStream.WriteByte(byte.MinValue);
                            fileStream.Close();
                        }
                    }
                }
                else
                {
                    using (FileStream fileStream = System.IO.File.Create(sharedFilePath))
                    {
                        fileStream.WriteByte(byte.MinValue);
                        fileStream.Close();
                    }
                }

                // Set after the file step, so the next run's double-running check compares against
                // this check-in.
                lastCheckTime = DateUtilities.Now();

                if (me == null)
                {
                    me = PlatformServer.CreateMe();
                }
                else
                {
                    me.LastCheckinTime = lastCheckTime;
                }

                me.Offline = Settings.GetSettings().Offline;
                me.Version = $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
                (new DynamicORM()).Store(me);

                // Cluster checks run only when clustering and the base URL check are both turned
                // on, and they walk the cached server list.
                if (clusterSettings.TurnOnClustering && clusterSettings.DoBaseURLCheck)
                {
                    var allServers = EntityCache<PlatformServer>.GetCache().AllEntities;
                    string baseURL = null;
                    bool baseURLIssue = false;
                    foreach (var server in allServers.Where(a => a.IsAlive))
                    {
                        // The first alive server's URL becomes the reference; any later alive
                        // server with a different non-null URL sets a flag, which is reported once
                        // after the loop.
                        if (server.IsAlive && baseURL == null)
                        {
                            baseURL = server.BaseUrlToPortal;
                        }
                        if (server.BaseUrlToPortal != null && baseURL != null && !server.BaseUrlToPortal.Equals(baseURL))
                        {
                            baseURLIssue = true;
                        }
                        // A URL containing localhost is reported for each such server as not being
                        // a common address.
                        if (server.BaseUrlToPortal != null && server.BaseUrlToPortal.Contains("localhost"))
                        {
                            string issue = "Servers in cluster must be configured to have a common url.  " + server.IpAddress + "[" + server.Name + "] is set to have address as localhost.";
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                            if (issues == null)
                            {
                                issues = new List<string>();
                            }
                            issues.Add(issue);
                        }
                        // Checks the peer's marker file from this server's view of the storage
                        // location; a missing file, or one not written for two days, is reported
                        // as storage that is not shared.
                        if (!System.IO.File.Exists(System.IO.Path.Combine(Settings.GetSettings().FileStorageLocation, server.PlatformServerId + ".Connected")) 
                            || System.IO.File.GetLastWriteTimeUtc(System.IO.Path.Combine(Settings.GetSettings().FileStorageLocation, server.PlatformServerId + ".Connected")) < DateTime.UtcNow.Subtract(TimeSpan.FromDays(2)))
                        {
                            string issue = "Servers in cluster must be configured to share file reference storage.  " + server.IpAddress + "[" + server.Name + "] is not connected to shared directory.  This is set in settings.xml";
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                            if (issues == null)
                            {
                                issues = new List<string>();
                            }
                            issues.Add(issue);
                        }
                        // Looks at every cached server, alive or not, for a job server.
                        if (!allServers.Any(server => server.IsJobServer))
                        {
                            string issue = "At least one server in cluster must be a Job Server";
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                            if (issues == null)
                            {
                                issues = new List<string>();
                            }
                            issues.Add(issue);
                        }
                        try
                        {
                            var proxy = NotifyClusterHelper.GetPeerCacheServiceProxy(server);
                            // Encrypts a fixed sample text with this server's key and asks the
                            // peer to test it against the plain text; a false answer is reported
                            // as a different key.
                            if (!proxy.Proxy.TestEncryptionKey(EncryptedConverter.GetEncryptedValue("HappyDay", typeof(string)), "HappyDay"))
                            {
                                string issue = "Servers in cluster must have same encryption key.  " + server.IpAddress + "[" + server.Name + "] has a different key.  Keys must be manually deployed to servers.";
                                LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                                if (issues == null)
                                {
                                    issues = new List<string>();
                                }
                                issues.Add(issue);
                            }
                        }
                        catch (Exception exc)
                        {
                            // Any failure to build the proxy or to call the peer is recorded as a
                            // communication issue, and the exception is logged as well.
                            string issue = "Unable to communicate with server:  " + server.IpAddress + "[" + server.Name + "] ";
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                            LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, exc.ToString());
                            if (issues == null)
                            {
                                issues = new List<string>();
                            }
                            issues.Add(issue);
                        }
                    }
                    
                    if (baseURLIssue)
                    {
                        // Lists each alive server's URL, so the whole mismatch can be read in one
                        // message.
                        var serverUrls = allServers.Where(s => s.IsAlive).Select(ss => ss.IpAddress + "[" + ss.Name + "] = " + ss.BaseUrlToPortal).ToArray();
                        string issue = "All servers in cluster must share the same base url to portal.  " + Environment.NewLine + string.Join(Environment.NewLine, serverUrls);
                        LogConstants.SYSTEM.LogErrorFilteredForDuplicates(this, issue);
                        if (issues == null)
                        {
                            issues = new List<string>();
                        }
                        issues.Add(issue);
                    }
                }
            }
            catch (Exception exc)
            {
                // Logged and then rethrown; the finally block still schedules the next run.
                LogConstants.SYSTEM.Info(exc);
                throw;
            }
            finally
            {
                // Reschedules three minutes from now on every exit, so one failing run does not
                // stop the heartbeat.
                ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddMinutes(3), this);
            }
        }

        public void Initialize()
        {
             // The first run comes ten seconds after initialization; each later run is scheduled
             // by Run itself.
             ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddSeconds(10), this);
        }
    }
}
