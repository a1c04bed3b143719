/*
 * Boot step with ordinal 1300 that finds every public IInitializeSystemFolders type and, for each
 * that has a parameterless constructor and is not an open generic, creates an instance and calls
 * CreateSystemFolders. Types run in the order the search returns them, and an exception from any
 * of them propagates out of this step.
 */
using System;
using System.Reflection;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace RenroNix
{
    public class RunInitializeSystemFolders : IBootInitializable
    {
        public void Initialize()
        {
            Type[] iInitializableTypes = TypeUtilities.FindAllPublicTypes(typeof(IInitializeSystemFolders));

            // A null or empty search result means no folders are created here.
            if (iInitializableTypes != null && iInitializableTypes.Length > 0)
            {
                // no params constructor
                foreach (Type eachType in iInitializableTypes)
                {
                    // Open generic definitions cannot be instantiated by Activator.
                    if(eachType.IsGenericTypeDefinition)
                        continue;
                    // Types that need constructor arguments are skipped rather than failing.
                    if(eachType.GetConstructor(Type.EmptyTypes) == null)
                        continue;

                    // A new instance is made on every boot; no instance is kept after its call.
                    IInitializeSystemFolders initializableInstance = (IInitializeSystemFolders)Activator.CreateInstance(eachType);
                    initializableInstance.CreateSystemFolders();
                }
            }
        }

        public int Ordinal
        {
            get { return 1300; }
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
            get { return "Run System Initialize Folders"; }
        }
    }
}
