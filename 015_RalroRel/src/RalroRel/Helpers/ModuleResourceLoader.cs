/*
 * An IFileProvider that merges one named subfolder of every module synced for the current instance
 * type into a single view. The constructor chooses the folders once. File lookups then try the
 * folders in that order, so the first module that has a path wins, while directory listings and
 * change tokens combine all folders. GetFiles walks the merged tree breadth-first and yields file
 * paths for the static listings of the subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Composite;
using Microsoft.Extensions.Primitives;
using TorveNor.ServiceLayer.Services.Module;
using System.Collections.Immutable;
using System.Runtime.Loader;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using Microsoft.Extensions.DependencyInjection;
using RenroNix.Modules;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace RalroRel.Helpers
    {
    public abstract class ModuleResourceLoader : IFileProvider
        {

        /// <summary>
        /// Filled once in the constructor and never changed afterwards; the order follows
        /// GetModulesToSync.
        /// </summary>
        protected IList<IFileProvider> rootFolders;

        public ModuleResourceLoader(string moduleFolderToProvide)
            {
            // A null module list counts as empty. Folders that are missing or empty are dropped,
            // so with no usable folders every lookup returns NotFoundFileInfo.
            this.rootFolders = (ModulesHelper.GetModulesToSync(Program.InstanceType) ?? new string[0])
                                .Select(module => Path.Combine(ModulePath.GetDeployPath(module, false), moduleFolderToProvide))
                                .Where(stylesFolder => Directory.Exists(stylesFolder) && Directory.EnumerateFileSystemEntries(stylesFolder).Any())
                                .Select(stylesFolder => new PhysicalFileProvider(stylesFolder))
                                .Cast<IFileProvider>()
                                .ToImmutableList();

            }

        public IDirectoryContents GetDirectoryContents(string subPath)
            {
            return new CompositeDirectoryContents(rootFolders, subPath);
            }

        /// <summary>
        /// Earlier modules shadow later ones that have the same relative path.
        /// </summary>
        public IFileInfo GetFileInfo(string subPath)
            {
            foreach (IFileProvider folder in rootFolders)
                {
                IFileInfo info = folder.GetFileInfo(subPath);
                if (info != null && info.Exists)
                    {
                    return info;
                    }
                }
            return new NotFoundFileInfo(subPath);
            }

        public IChangeToken Watch(string filter)
            {
            // The composite token fires when any module folder reports a change matching the
            // filter.
            return new CompositeChangeToken(rootFolders.Select(root => root.Watch(filter)).ToList());
            }

        /// <summary>
        /// Lazy: the walk runs only when the result is enumerated. Directories are queued and only
        /// files are yielded.
        /// </summary>
        protected IEnumerable<string> GetFiles()
            {
            Queue<Tuple<string, IDirectoryContents>> queue = new Queue<Tuple<string, IDirectoryContents>>();
            queue.Enqueue(new Tuple<string, IDirectoryContents>("", GetDirectoryContents("")));

            while (queue.Count > 0)
                {
                //  We don't actually need the top directories, just the files.
                (var parent, var directoryContents) = queue.Dequeue();
                if (directoryContents.Exists)
                    {
                    foreach (var fileOrFolder in directoryContents)
                        {
                        if (fileOrFolder.Exists)
                            {
                            // The root parent is "", so paths start with "/", for example
                            // "/js/app.js", and nested paths build up from there.
                            var path = parent + "/" + fileOrFolder.Name;
                            if (fileOrFolder.IsDirectory)
                                {
                                queue.Enqueue(new Tuple<string, IDirectoryContents>(path, GetDirectoryContents(path)));
                                }
                            else
                                {
                                yield return path;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
