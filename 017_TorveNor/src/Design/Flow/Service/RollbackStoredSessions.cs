/*
 * Lazily creates a single static DataStore of byte arrays in the instance file storage folder.
 * RollbackHandler uses it to keep the latest snapshot of each edit session.
 */
using CyroTec.Data.DataStore;
using static TorveNor.ServiceLayer.Settings;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Service
{
    public class RollbackStoredSessions
    {
        static DataStore<byte[]> sessions;
        internal static DataStore<byte[]> StoredSessions {
            get {
                if(sessions == null)
                {
                    try {
                        // The storage folder is created first if it does not exist yet.
                        if(!Directory.Exists(InstanceSettings.InstanceFileStorage))
                        {
                            Directory.CreateDirectory(InstanceSettings.InstanceFileStorage);
                        }
                        sessions = new DataStore<byte[]>(Path.Combine(InstanceSettings.InstanceFileStorage, "EditSessions.data"), TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(10));
                    }
                    catch(Exception e)
                    {
                        // On failure the error goes to the console and null is returned, so the
                        // next access tries again and callers must handle null.
                        Console.WriteLine(e);
                    }
                }
                return sessions;
            }
        }
    }
}
