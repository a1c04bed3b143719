/*
 * Creates the service DLL, code-bucket assemblies and code-bucket directories named in the current
 * instance settings when they are missing, and leaves existing ones untouched. They are handled in
 * that order. The first one that can't be created stops the step with a wrapped exception, and any
 * created before it are kept.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.IO;

namespace RenroNix
{
    /// <summary>
    /// Creates Code and Services directories
    /// </summary>
    public class EnsureInstanceDirectories : IBootInitializable, IInstanceAware
    {
        TorveNor.Log log = new TorveNor.Log("BootInitialization");
        public void Initialize()
        {
            // Paths are read from Settings.InstanceSettings at call time, so settings replaced by
            // an earlier step supply the paths.
            string[] dirs = {
                                Settings.InstanceSettings.ServiceDlls,
                                Settings.InstanceSettings.CodeBucketsAssembliesDirectory,
                                Settings.InstanceSettings.CodeBucketsDirectory
                            };

            foreach (var d in dirs)
            {
                if (!Directory.Exists(d))
                {
                    log.Debug("lib directory '{0}' doesn't exists. Creating it...", d);
                    try
                    {
                        // CreateDirectory also makes missing parent directories; a null or invalid
                        // path throws and is wrapped below.
                        Directory.CreateDirectory(d);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, string.Format("error creating lib directory '{0}'", d));
                        throw new Exception(string.Format("error creating lib directory '{0}'", d), ex);
                    }
                }
            }
        }

        public int Ordinal
        {
            get { return 700; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]{
                    InitializableHost.User,
                    InitializableHost.Control, InitializableHost.Unmanaged };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.SystemBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Ensure Instance Directories";
            }
        }

        /// <summary>
        /// Required by IInstanceAware; Initialize never reads it.
        /// </summary>
        public TorveNor.ServiceLayer.Utilities.InstanceType InstanceType { get; set; }
    }
}
