/*
 * Lazily creates the single-sign-on handler whose type name SSOHandlerRegistry.HandlerTypeName
 * gives, and caches it in a static field shared by every instance. The type is first looked up
 * among loaded assemblies. If it is not found, each .dll under the executing assembly's folder is
 * loaded and the lookup repeats. Errors during creation are logged and rethrown. When the type
 * name is empty, Handler stays null. IsSSOEnabled reads the setting on its own, independently of
 * Handler.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.SSO;
using TorveNor.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Security.Principal;
using System.Web;
using System.Xml.Serialization;

namespace RalroRel.Models.Account
{
    public class SSOHandlerHolder
    {
        internal ISSOHandler Handler
        {
            get
            {
                if (handler == null)
                {
                    string ssoHandlerTypeName = SSOHandlerRegistry.HandlerTypeName;
                    // With no configured name, null is returned and the lookup is tried again on
                    // the next access.
                    if (!string.IsNullOrEmpty(ssoHandlerTypeName))
                    {
                        try
                        {
                            Type handlerType = GetHandlerType(ssoHandlerTypeName);
                            if (handlerType == null)
                            {
                                throw new Exception("SSO handler type is not found by name: " + ssoHandlerTypeName);
                            }

                            // The type needs a public parameterless constructor. If the type does
                            // not implement ISSOHandler, `as` yields null and the exception below
                            // is thrown.
                            handler = Activator.CreateInstance(handlerType) as ISSOHandler;
                            if (handler == null)
                            {
                                throw new Exception(string.Format("SSO handler '{0}' could not be created", handlerType.FullName));
                            }
                        }
                        catch (Exception ex)
                        {
                            log.LogError(typeof(SSOHandlerHolder), ex);
                            // A bare throw keeps the original stack trace. After a failure the
                            // field is still null, so the next access tries again.
                            throw;
                        }
                    }
                }

                return handler;
            }
        }

        internal bool IsSSOEnabled
        {
            get { return Settings.GetSettings().EnableSingleSignOn; }
        }

        private Type GetHandlerType(string ssoHandlerTypeName)
        {
            //We should firstly try to find type in assemblies from other handlers which already loaded
            Type type = TypeUtilities.FindTypeByFullName(ssoHandlerTypeName, true);
            if (type == null)
            {
                //Configuration wasn't loaded for newly installed handler
                //That's why for loading handler's assemblies we need to read *.dll files manually.
                LoadAssemblies();
                type = TypeUtilities.FindTypeByFullName(ssoHandlerTypeName, true);
            }

            return type;
        }

        private void LoadAssemblies()
        {
            // CodeBase is a file URI, so the directory part is converted back to a local path
            // through Uri.LocalPath. Subfolders are searched too.
            string[] assemblyFileNames = Directory.GetFiles(new Uri(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase)).LocalPath, "*.dll", SearchOption.AllDirectories);
            AssemblyName assName = null;
            foreach (string assemblyFileName in assemblyFileNames)
            {
                try
                {
                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    assName = AssemblyName.GetAssemblyName(assemblyFileName);
                    // Any assembly whose simple name begins with "system", in any letter case, is
                    // skipped.
                    if(assName.Name.StartsWith("system", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // Loads the file only when no assembly already in the AppDomain matches its
                    // name. The list is fetched again for each file, so assemblies loaded earlier
                    // in this loop count.
                    if (!assemblies.Any(assembly => AssemblyName.ReferenceMatchesDefinition(assembly.GetName(), assName)))
                    {
                        Assembly.LoadFrom(assemblyFileName);
                    }
                }
                catch (Exception e)
                {
                    // A file that fails to load is logged and the loop moves on to the next file.
                    log.LogError(typeof(SSOHandlerHolder), e, string.Format("Error loading assembly by path: {0}", assemblyFileName));
                }
            }
        }
        private static Log log = new Log(typeof(SSOHandlerHolder));
        private static ISSOHandler handler;
    }
}
