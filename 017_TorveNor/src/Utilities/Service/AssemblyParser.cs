/*
 * Wraps a single .NET assembly for a service host. A caller first loads it by path with LoadFrom
 * or LoadFile, or from raw bytes with Load; the result is stored in _assembly. Parse,
 * GetKnownTypeList, GetKnownTypes and CheckORMEntities then all read that field. Both path loaders
 * refuse any file whose name matches a file in the application base directory, and can swap the
 * path for the one from ModuleImporter.GetLoadFileName before loading. Parse turns each service
 * type's named interfaces into ServiceRegistration records, and deriving from MarshalByRefObject
 * lets an instance be used across application domain boundaries.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using RenroNix.Modules;

namespace TorveNor.Utilities.Service
{
    /// <summary>
    /// This is the interface to load and parse assembly for installing ServiceHost services.
    /// </summary>
    [Serializable]
    public class AssemblyParser : MarshalByRefObject
    {
        [NonSerialized] private static Log log = new Log("Server");

        /// <summary>
        /// Null until a load succeeds; set only by the three load methods and read by Parse,
        /// GetKnownTypeList, CheckORMEntities and the Assembly property.
        /// </summary>
        [NonSerialized]
        private Assembly _assembly;

        /// <summary>
        /// Static, so one list is shared by every parser; each LoadFile call that hits
        /// BadImageFormatException appends one issue, and nothing in this class removes entries.
        /// </summary>
        internal static readonly List<SystemValidationIssue> AssemblyLoadingIssues = new List<SystemValidationIssue>();

        /// <summary>
        /// Loads the assembly from the specified file path.
        /// </summary>
        /// <param name="assemblyPath">The path to the file that contains the manifest of the assembly.</param>
        /// <param name="shadowLoad">Whether or not we should shadow load the DLL</param>
        public void LoadFrom(string assemblyPath, bool shadowLoad = false)
        {
            // Only null is rejected here; an empty path still runs the conflict check and then
            // fails inside Assembly.LoadFrom, surfacing as a wrapped LoggedException.
            if(assemblyPath == null)
            {
                throw new ArgumentException("assemblyPath argument cannot be null", nameof(assemblyPath));
            }
            // The conflict check uses the caller's path before any shadow-load substitution, so it
            // tests the module's own file name rather than the substituted one.
            if (DoesAssemblyConflictWithDecisionsAssemblies(assemblyPath))
                throw new LoggedException("Cannot start because of a conflicting dll: " + assemblyPath);

            if (shadowLoad)
            {
                // DEC-8114: Shadow Load the assembly
                assemblyPath = ModuleImporter.GetLoadFileName(assemblyPath);
            }

            log.Debug("Loading assembly {0}/{1}", assemblyPath);
            try
            {
                // Any failure here, including a file that is not a valid image, is wrapped and
                // thrown; unlike LoadFile, nothing is added to AssemblyLoadingIssues.
                _assembly = Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception e)
            {
                throw new LoggedException("Error loading assembly " + assemblyPath, e);
            }
        }

        /// <summary>
        /// Loads the assembly from the specified file path.
        /// </summary>
        /// <param name="assemblyPath">The path to the file that contains the manifest of the assembly.</param>
        /// <param name="shadowLoad">Whether or not we should shadow load the DLL</param>
        public void LoadFile(string assemblyPath, bool shadowLoad = false)
        {
            if (assemblyPath == null)
            {
                throw new ArgumentException("assemblyPath argument cannot be null", nameof(assemblyPath));
            }
            // Check for conflicting dlls
            if(DoesAssemblyConflictWithDecisionsAssemblies(assemblyPath))
                throw new LoggedException("Cannot start because of a conflicting dll: " + assemblyPath);

            if (shadowLoad)
            {
                // DEC-8114: Shadow Load the assembly
                assemblyPath = ModuleImporter.GetLoadFileName(assemblyPath);
            }

            // Assembly.LoadFile needs an absolute path, so a path starting with "." is resolved
            // against BaseDirectoryConstant.BaseDirectory instead of the process working
            // directory, e.g. ".\Modules\A.dll" becomes BaseDirectory\Modules\A.dll; relative
            // paths without a leading dot pass through unchanged.
            if (assemblyPath.StartsWith("."))
            {
                assemblyPath = Path.GetFullPath(
                    new Uri(Path.Combine(
                        BaseDirectoryConstant.BaseDirectory, 
                        assemblyPath
                    )).LocalPath
                );
            }

            log.Debug("Loading assembly {0}", assemblyPath);
            try
            {
                _assembly = Assembly.LoadFile(assemblyPath);
            }
            catch (BadImageFormatException badImageFormat)
            {
                // dll can not be loaded
                AssemblyLoadingIssues.Add(new SystemValidationIssue()
                {
                    Id = Guid.NewGuid().ToString(),
                    ValidationItemType = "Service Dll Issue",
                    Details = "Assembly '" + assemblyPath + "' could not be loaded as its not a valid .net dll.",
                    Name = Path.GetFileName(assemblyPath) + " failed to load.",
                    EntityType = typeof (SystemValidationIssue)
                });
            }
            catch (Exception e)
            {
                // Only failures other than a bad image reach here. A BadImageFormatException is
                // recorded as a validation issue named after the file, and the method returns
                // normally with _assembly not set, so callers must check the Assembly property
                // before parsing.
                throw new LoggedException("Error loading assembly " + assemblyPath, e);
            }
        }

        /// <summary>
        /// Returns true when any file directly in the application base directory has the same file
        /// name as assemblyPath, compared case-insensitively and ignoring the directory part. For
        /// example, "C:\mods\Foo.DLL" conflicts with BaseDirectory\foo.dll. Subdirectories are not
        /// searched.
        /// </summary>
        internal static bool DoesAssemblyConflictWithDecisionsAssemblies(string assemblyPath)
        {
            var filename = Path.GetFileName(assemblyPath);
            log.Debug("Testing {0} to see if it is a conflicting assembly.", filename);
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var files = Directory.GetFiles(baseDirectory);
            if(files != null)
            {
                foreach (var file in files)
                {
                    if(Path.GetFileName(file).Equals(filename, StringComparison.OrdinalIgnoreCase))
                    {
                        // Only logs; both path loaders turn a true result into a LoggedException.
                        log.Info($"You cannot load the assembly named {filename} because this assembly is already being used.");
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the assembly from the compiled DLL form
        /// </summary>
        /// <param name="assemblyContent"></param>
        public void Load(byte[] assemblyContent)
        {
            // Raw content skips the conflict check and shadow loading, and an assembly loaded from
            // bytes has an empty Location.
            if (assemblyContent == null)
            {
                throw new ArgumentException("assemblyContent argument cannot be null", nameof(assemblyContent));
            }
            log.Debug("Loading assembly from raw content");
            try
            {
                _assembly = Assembly.Load(assemblyContent);
            }
            catch (Exception e)
            {
                throw new LoggedException("Error loading assembly from byte", e);
            }
        }

        /// <summary>
        /// Refreshes data rules first, and a failure there is only logged as a warning. Then a
        /// fresh DynamicORM runs CheckType on each concrete class that derives from BaseORMEntity
        /// and carries ORMEntityAttribute, counting inherited attributes. The first type that fails
        /// stops the scan; expects an assembly to be loaded.
        /// </summary>
        public void CheckORMEntities()
        {
            try
            {
                DataRulesLoader.Refresh();
            }
            catch (Exception ex)
            {
                log.Warn("Error refreshing data rules");
            }

            DynamicORM tmpORM = new DynamicORM();
            try
            {
                List<Type> entityTypes = new List<Type>();

                log.Debug("Checking ORM entities for " + _assembly.FullName);
                foreach (Type t in TypeUtilities.GetAllTypes(_assembly, true))
                {
                    log.Debug("Attempting to Check Type: " + t.FullName + " in Assembly: " + _assembly.FullName);
                    if (t.IsClass && !t.IsAbstract && typeof(BaseORMEntity).IsAssignableFrom(t) &&
                        t.GetCustomAttributes(typeof(ORMEntityAttribute), true).Length > 0)
                    {
                        try
                        {
                            log.Debug("Checking ORM entity for Type: " + t.FullName + " ");

                            tmpORM.CheckType(t, true);

                            if (typeof(AbstractEntityExtensionData).IsAssignableFrom(t))
                            {
                                entityTypes.Add(t);
                            }

                            if (typeof(AbstractFolderEntity).IsAssignableFrom(t))
                            {
                                entityTypes.Add(t);
                            }

                        }
                        catch (Exception e)
                        {
                            log.Error(e, "Error Checking Type: " + t.FullName);
                            // A per-type failure is rethrown and then wrapped again by the outer
                            // catch, so callers find the original error two levels deep.
                            throw new LoggedException("Error checking type " + t.FullName, e);
                        }
                    }
                }

                
            }
            catch (Exception e)
            {
                log.Error(e, "Error checking orm entities for Assembly: " + _assembly.FullName);
                throw new LoggedException(
                    "Error checking ORM entities", e);
            }
        }

        public string[] GetKnownTypes()
        {
            // Names come back in the same order as GetKnownTypeList, which also throws if nothing
            // is loaded.
            return GetKnownTypeList().Select(t => t.FullName).ToArray();
        }

        public Type[] GetKnownTypeList()
        {
            // Guards every later use of _assembly; a LoadFile that only recorded a bad-image issue
            // also ends here.
            if(_assembly == null)
            {
                throw new LoggedException("No assembly was loaded. Please invoke Load assembly method first.");
            }
            log.Debug("Parsing known types");

            List<Type> knownTypes = new List<Type>();
            foreach (var assemblyKnownType in TypeUtilities.GetKnownTypesFromAssembly(_assembly))
            {
                log.Debug("known type found {0}. Getting service type interfaces", assemblyKnownType);
                knownTypes.Add(assemblyKnownType);
            }

            return knownTypes.ToArray();
        }

        /// <summary>
        /// Parse a valid assembly for any valid AutoRegister services exposed in the assembly.
        /// </summary>
        /// <exception cref="LoggedException">An Exception indicating an error occured registering the service</exception>
        /// <returns>An array representing registered services in the specified assembly.</returns>
        public ServiceRegistration[] Parse()
        {
            // Builds one ServiceRegistration per named interface of each service type, so a type
            // exposing two names yields two entries sharing ServiceImplementationName. Empty names
            // and contracts rejected by CheckContractType are skipped with a warning. Any other
            // exception aborts the whole parse.
            List<ServiceRegistration> serviceRegistrations = new List<ServiceRegistration>();
            try
            {
                if(_assembly == null)
                {
                    // Thrown inside the try, so callers receive it wrapped in the "Error parsing
                    // assembly" LoggedException.
                    throw new LoggedException("No assembly was loaded. Please invoke Load assembly method first.");
                }
                log.Debug("Parsing services types");

                var foundServiceTypes = ServiceTypeUtility.FindAllServiceTypes(_assembly);
                
                foreach (var serviceType in foundServiceTypes  
                    )
                {
                    log.Debug("Service type found {0}. Getting service type interfaces", serviceType.FullName);
                    var serviceInterfaces = ServiceTypeUtility.GetAllInterfaces(serviceType);
                    foreach (var serviceName in serviceInterfaces.Keys)
                    {
                        if (string.IsNullOrEmpty(serviceName))
                        {
                            log.Warn("invalid service name. Service name cannot be empty");
                            continue;
                        }

                        var serviceContract = serviceInterfaces[serviceName];

                        // checking if the contract is valid and supported by service metadata exportation
                        try
                        {
                            // A contract that cannot be exported skips only this name; other
                            // interfaces of the same type are still registered.
                            ServiceTypeUtility.CheckContractType(serviceContract);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, "invalid contract type " + serviceContract.FullName + "  Cannot export contract WSDL.");
                            continue;
                        }

                        log.Debug("service {0} found with contract {1}", serviceName, serviceContract.FullName);

                        // The name fills both ServiceName and EntityName, and StartPolicy and
                        // EntityId come from the type's AutoRegisterServiceAttribute, so all
                        // entries from one type share them; ModuleName and EntityFolderID are left
                        // for the caller to set.
                        var service = new ServiceRegistration()
                                          {
                                              ServiceName = serviceName,
                                              EntityName = serviceName,
                                              ServiceImplementationName = serviceType.FullName,
                                              ServiceInterfaceName = serviceInterfaces[serviceName].FullName,
                                              StartPolicy = AutoRegisterServiceAttribute.Of(serviceType).Policy,
                                              EntityId = AutoRegisterServiceAttribute.Of(serviceType).EntityId
                                          };
                        serviceRegistrations.Add(service);
                    }
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error parsing assembly", e);
            }

            // Reached only when no exception escaped, so a caller never gets a partial list.
            return serviceRegistrations.ToArray();
        }

        /// <summary>
        /// Get the Assembly object corresponding to the loaded assembly.
        /// </summary>
        /// <returns>An Assembly instance</returns>
        public Assembly Assembly
        {
            get
            {                
                // Null until a load succeeds, including after LoadFile records a bad image.
                return _assembly;
            }
        }
    }


}
