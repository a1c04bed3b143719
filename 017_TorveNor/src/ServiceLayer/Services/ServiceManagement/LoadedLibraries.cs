/*
 * A process-wide singleton of flags and a list of assemblies registered through
 * AddPostLoadedAssembly, which callers set and read to track library and dynamic type changes. All
 * fields are plain members of one shared instance with no locking.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    public class LoadedLibraries
    {
        /// <summary>
        /// Created once by the static initializer, and returned to every caller of Instance.
        /// </summary>
        static LoadedLibraries instance = new LoadedLibraries();
        public static LoadedLibraries Instance
        {
            get
            {
                return instance;
            }
        }

        bool librariesRemoved = false;
        public bool LibrariesRemoved
        {
            get
            {
                return this.librariesRemoved;
            }
            set
            {
                this.librariesRemoved = value;
            }
        }

        bool originalLocationChanged = false;
        public bool OriginalLocationChanged
        {
            get
            {
                return this.originalLocationChanged;
            }
            set
            {
                this.originalLocationChanged = value;
            }
        }
        bool librariesLoadedPostOrigional = false;
        public bool LibrariesLoadedPostOrigional
        {
            get
            {
                return this.librariesLoadedPostOrigional;
            }
            set
            {
                this.librariesLoadedPostOrigional = value;
            }
        }
        /// <summary>
        /// Starts empty. The setter accepts null, which UpdatedContainsType tolerates but
        /// AddPostLoadedAssembly does not, because new ArrayList(null) throws
        /// ArgumentNullException.
        /// </summary>
        private Assembly[] postInitialLibrariesLoaded = new Assembly[0];
        public Assembly[] PostInitialLibrariesLoaded
        {
            get
            {
                return this.postInitialLibrariesLoaded;
            }
            set
            {
                this.postInitialLibrariesLoaded = value;
            }
        }
        /// <summary>
        /// Builds a new array of length n+1 instead of mutating the old one, so arrays handed out
        /// earlier stay unchanged. Adding the same assembly twice keeps both entries.
        /// </summary>
        public void AddPostLoadedAssembly(Assembly ass)
        {
            ArrayList list = new ArrayList(this.PostInitialLibrariesLoaded);
            list.Add(ass);
            this.PostInitialLibrariesLoaded = (Assembly[])list.ToArray(typeof(Assembly));
        }

        /// <summary>
        /// Compares the type's assembly by reference with each stored entry. After
        /// AddPostLoadedAssembly(a), any type from a returns true and types from other assemblies
        /// return false.
        /// </summary>
        public bool UpdatedContainsType(Type type)
        {
            if(this.PostInitialLibrariesLoaded != null)
            {

                foreach(Assembly ass in this.PostInitialLibrariesLoaded)
                {
                    if(type.Assembly == ass)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        bool dynamicTypeDefChanged = false;
        public bool DynamicTypeDefChanged
        {
            get
            {
                return this.dynamicTypeDefChanged;
            }
            set
            {
                this.dynamicTypeDefChanged = value;
            }
        }

        bool dynamicTypeDefRemoved = false;
        public bool DynamicTypeDefRemoved
        {
            get
            {
                return this.dynamicTypeDefRemoved;
            }
            set
            {
                this.dynamicTypeDefRemoved = value;
            }
        }

    }
}
