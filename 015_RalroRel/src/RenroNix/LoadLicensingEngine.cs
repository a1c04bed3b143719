/*
 * Boot step with ordinal 0 that picks the license policy. It looks for Licensing.dll in the base
 * directory, then in bin, and checks that it is signed. If so, it loads it and registers the first
 * exported concrete type that has the expected policy methods. A finally block registers
 * DefaultLicensePolicy whenever the flag shows that no plugin policy was registered, including on
 * Control instances, when the file is missing, and after any exception.
 */
using System;
using System.Reflection;
using Decisions;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.IO;
using System.Linq;

namespace RenroNix
{
    public class LoadLicensingEngine : IBootInitializable, IInstanceAware
    {
        private Log log = new Log("BootInitialization");

        public void Initialize()
        {
            LoadSignedAssembly();
        }

        private void LoadSignedAssembly()
        {
            // Read only by the finally block; set just after a plugin policy is registered.
            bool wasPolicyRegistered = false;
            try
            {
                log.Debug("Checking for license assembly");
                var assemblyPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Licensing.dll");
                if (!File.Exists(assemblyPath))
                    assemblyPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "bin", "Licensing.dll");
                log.Debug("Loading Plugin from path" + assemblyPath);
                // If neither location has the file, nothing is registered here and the finally
                // block sets the default policy.
                if (File.Exists(assemblyPath))
                {
                    log.Debug("Creating verifier and running test.");
                    // The signature is checked before the assembly is loaded into the process.
                    bool isLicenseSigned = new Verifier().IsAssemblySignedByDecisions(assemblyPath);
                    log.Debug("Did license plugin pass? " + isLicenseSigned);
                    if (isLicenseSigned)
                    {
                        log.Debug("Loading the License Plugin");
                        Assembly licensingAssembly = Assembly.LoadFrom(assemblyPath);
                        // On a Control instance the assembly is loaded but no policy from it is registered, so
                        // the finally block sets the default.
                        if (InstanceType == InstanceType.Control)
                        {
                            return;
                        }
                        var licenseTypes = licensingAssembly.GetExportedTypes();
                        foreach (Type eachLicensePolicy in licenseTypes)
                        {
                            // Candidates must be concrete classes with the four methods; the break
                            // keeps only the first match in GetExportedTypes order.
                            if (eachLicensePolicy != null && !eachLicensePolicy.IsInterface && !eachLicensePolicy.IsAbstract && HasLicensePolicyMethods(eachLicensePolicy) )
                            {
                                // CreateInstance needs a public parameterless constructor; if
                                // there is none it throws, and the catch and finally blocks apply.
                                LicensePolicyRegistry.SetLicensePolicy(Activator.CreateInstance(eachLicensePolicy));
                                wasPolicyRegistered = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        log.Warn("An unsigned license plugin exists, ZALVOVEX will start, but most actions will be prevented.");
                        LicensePolicyRegistry.SetLicensePolicy(new UnsignedLicensePolicyLoadedPolicy());
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged as fatal but not rethrown, so boot continues under
                // whatever policy the finally block leaves.
                log.Fatal("An error occured configuring the license plugin", e);
            }
            finally
            {
                if (!wasPolicyRegistered)
                {
                    log.Warn("No policy registered, setting Default License Policy.");
                    LicensePolicyRegistry.SetLicensePolicy(new DefaultLicensePolicy());
                }
            }
        }

        /// <summary>
        /// OnUserLogin(string) and OnModuleInstall(string, string) must match those signatures
        /// exactly; OnStart and IsAllowed are found by name alone. GetMethod sees public methods
        /// only.
        /// </summary>
        private bool HasLicensePolicyMethods(Type eachType)
        {
            return eachType.GetMethod("OnStart") != null &&
                   eachType.GetMethod("OnUserLogin",new Type[]{typeof(string)}) != null &&
                   eachType.GetMethod("OnModuleInstall",new Type[]{typeof(string), typeof(string)}) != null &&
                   eachType.GetMethod("IsAllowed") != null;
        }

        public int Ordinal
        {
            get { return 0; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.User,
                    InitializableHost.Unmanaged,

                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Load Licensing"; }
        }

        /// <summary>
        /// Compared with Control to skip policy registration on Control instances.
        /// </summary>
        public InstanceType InstanceType { get; set; }
    }
}
