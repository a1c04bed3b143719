/*
 * Startup helpers that load module web content recorded in the database. LoadModuleWebLibraries
 * loads each stored web library assembly from disk and registers it with MVC: files ending in
 * ".views.dll" as compiled Razor views, all others as assembly parts for controllers.
 * DeployWebPages unzips each stored web pages zip into a WebPages-Imported subfolder of its
 * module's deploy path, the folder ModulePagesLoader serves, and records the zip so that an
 * unchanged file is skipped on the next run. In both methods, a failed database fetch is logged
 * and rethrown, and most problems with a single file are logged before moving on.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Module;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Utilities;
using System.IO;
using TorveNor.Data.ORMapper;
namespace RalroRel.Helpers
    {
    internal static class WebHostHelper
        {
        private static Log log = new Log("WebHostHelper");
        /// <summary>
        /// Returns the same builder so the call can be chained during MVC setup.
        /// </summary>
        public static IMvcBuilder LoadModuleWebLibraries(this IMvcBuilder mvc)
            {
            log.Debug("loading web libraries...");
            WebLibrary[] webLibraries = null;
            try
                {
                // A fetch failure is logged and rethrown wrapped, which stops the whole load.
                webLibraries = new ORM<WebLibrary>().Fetch();
                }
            catch (Exception ex)
                {
                log.Error(ex, "error fetching web libraries");
                throw new Exception("error fetching web libraries", ex);
                }
            foreach (WebLibrary info in webLibraries)
                {
                FileInfo file = info.GetFile();
                if (!file.Exists)
                    {
                    // A missing file only logs a warning, and the other libraries still load.
                    log.Warn($"Web library {file.Name} could not be found!");

                    continue;
                    }

                log.Debug("Loading {0} from source location.", file.Name);
                try
                    {
                    // LoadFile loads the assembly from the exact path recorded for the library.
                    var assembly = Assembly.LoadFile(file.FullName);
                    try
                        {
                        //  just in case the assemblies won't load by default
                        assembly.GetTypes();
                        }
                    catch (Exception ex)
                        {
                        // A library whose types fail to load is logged and left out of MVC, so
                        // none of its controllers or views get registered.
                        log.Exception(ex);
                        continue;
                        }

                    // The comparison is case-insensitive through ToLower, so "Foo.Views.dll" is
                    // added as a compiled Razor part.
                    if (file.FullName.ToLower().EndsWith(".views.dll"))
                        {
                        //  add the pre-compiled razor views part
                        mvc.PartManager.ApplicationParts.Add(new CompiledRazorAssemblyPart(assembly));
                        }
                    else
                        {
                        //  add the controllers part
                        mvc.PartManager.ApplicationParts.Add(new AssemblyPart(assembly));
                        }
                    }
                catch (Exception ex)
                    {
                    // Any other failure for this library is logged, and the loop moves on to the
                    // next one.
                    log.Error(ex, "Error loading web library: " + file.Name);
                    }
                }
            return mvc;
            }

        public static void DeployWebPages()
            {
            log.Debug("Unzipping webpages files to module directory...");
            WebPagesFile[] files = null;
            try
                {
                // A fetch failure is logged and rethrown wrapped, so no zip gets deployed.
                files = new ORM<WebPagesFile>().Fetch();
                }
            catch (Exception ex)
                {
                log.Error(ex, "error fetching webpages files");
                throw new Exception("error fetching web webpages files", ex);
                }
            foreach (WebPagesFile webPagesFile in files)
                {
                FileInfo file = webPagesFile.GetFile();


                // The record stored for this directory and file name is compared with the current
                // file; when they are equal, the zip counts as already deployed and is not
                // unpacked again.
                var importedResource = ImportedResources.GetImportedDataSourceForPathAndFileName(file.DirectoryName, file.Name);

                if (importedResource != null && importedResource.Equals(file))
                    {
                    //already up to date, skip
                    continue;
                    }

                log.Debug("Updating web pages from " + webPagesFile.FileName + "...");
                // The existence and extension checks come after the up-to-date check, so they run
                // only for zips that appear changed.
                if (!file.Exists)
                    {
                    log.Warn("Webpages file " + webPagesFile.FileName + " does not exist!");
                    continue;
                    }
                else if (file.Extension.ToLower() != ".zip")
                    {
                    log.Warn("Webpages file " + webPagesFile.FileName + " is not a zip file!");
                    continue;
                    }

                // The target is the module deploy path, then "WebPages-Imported", then the zip
                // name without its extension; for example "pages.zip" unpacks into a "pages"
                // folder.
                DirectoryInfo directory = new DirectoryInfo(Path.Combine(ModulePath.GetDeployPath(webPagesFile.ModuleName, true),
                    "WebPages-Imported",
                    Path.GetFileNameWithoutExtension(file.Name)));
                if (directory.Exists)
                    {
                    log.Debug("cleaning up target directory {0}", directory.FullName);
                    try
                        {
                        // Deleting and recreating the folder removes files left over from the
                        // previous deployment. If this fails, the error is logged and the unzip is
                        // still attempted.
                        directory.Delete(true);
                        directory.Create();
                        }
                    catch (Exception ex)
                        {
                        log.Error(ex, "error cleaning up directory " + directory.FullName);
                        }
                    }
                else
                    {
                    log.Debug("creating target directory {0}", directory.FullName);
                    try
                        {
                        directory.Create();
                        }
                    catch (Exception ex)
                        {
                        log.Error(ex, "error creating target directory " + directory.FullName);
                        // Without a target directory this zip is skipped, and its stored record is
                        // left as it was.
                        continue;
                        }
                    }

                log.Debug("unzipping web pages into directory {0}", directory.FullName);
                try
                    {
                    // The predicate is false for entry names matching "*.dll", so those entries
                    // are not written to the pages folder.
                    ZipUtilities.UnzipFileWithAction(file, directory, info => !StringUtils.MatchWildcard("*.dll", info.FileName));
                    }
                catch (Exception ex)
                    {
                    log.Error(ex, "Error unzipping file " + file.Name + ".");
                    continue;
                    }
                // Reached only after a successful unzip, so the stored record is replaced only
                // when the new content is in place.
                ImportedResources.DeleteImportedResources(file.DirectoryName, file.Name);
                ImportedResources.StoreImportedDataResource(file.DirectoryName, ImportedResourceData.Create(file));
                }
            }
        }
    }
