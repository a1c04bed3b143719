/*
 * Keeps a module's unpacked deploy directory in step with its zip package. ShouldBeUnpacked first
 * syncs the package zip under the modules base path with a same-named copy under ./CustomModules,
 * copying the newer file over the older. It then reports whether unpacking is needed, judged from
 * the deploy directory and the module marker. Unpack empties or creates the deploy directory,
 * clears the marker, extracts the zip and moves top-level .decObj files into ImportedObjects. It
 * then creates the fixed subdirectories, copies the services client DLL when present and registers
 * the module as changed. Calling ShouldBeUnpacked before Unpack lets a newer custom zip replace
 * the package before it is extracted.
 */
namespace TorveNor.ServiceLayer.Services.Module
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using TorveNor.ServiceLayer.Services.ServiceManagement;
	using TorveNor.Utilities;
	using TorveNor.Utilities.Service;

	public class ModulePackage
	{
		private static Log log = new Log(typeof(ModulePackage));

		[SuppressMessage("ReSharper", "UseNullPropagation")]
		public static bool ShouldBeUnpacked(string moduleName)
		{
			bool shouldBeUnpacked = false;

			// A null or empty name throws ArgumentException before any file system access.
			if (string.IsNullOrEmpty(moduleName))
			{
				throw new ArgumentException("moduleName cannot be null nor empty", nameof(moduleName));
			}

			DirectoryInfo baseModuleDirectory = new DirectoryInfo(ModulePath.GetBaseDeployPath());

			// if the module directory doesn't exist, this deploy failed then ...
			if (!baseModuleDirectory.Exists)
			{
				throw new LoggedException($"modules directory '{baseModuleDirectory.FullName}' does not exist");
			}

			FileInfo sourcePackageZipFile = ModulePath.GetZipFile(moduleName);

			// This is a relative path, so the CustomModules copy is resolved against the process's
			// current directory, not against BaseDirectoryConstant.BaseDirectory as the Modules
			// path is.
			FileInfo destinationPackageZipFile = new FileInfo(Path.Combine("./CustomModules", moduleName + ".zip"));

			// The sync runs only when the custom copy exists and the two timestamps differ, and
			// the newer file overwrites the older one. Example: the package is stamped 10:00 and
			// the custom copy 11:00, so the custom copy replaces the package and a later Unpack
			// extracts it.
			if (destinationPackageZipFile.Exists && sourcePackageZipFile.LastWriteTime != destinationPackageZipFile.LastWriteTime)
			{
				// move one to the other based on the "younger" one...
				if (sourcePackageZipFile.LastWriteTime > destinationPackageZipFile.LastWriteTime)
				{
					log.Debug("Module copied from {0} to {1}", sourcePackageZipFile.FullName, destinationPackageZipFile.FullName);

					File.Copy(sourcePackageZipFile.FullName, destinationPackageZipFile.FullName, true);
				}
				else if (destinationPackageZipFile.LastWriteTime > sourcePackageZipFile.LastWriteTime)
				{
					log.Debug("Module copied from {0} to {1}", destinationPackageZipFile.FullName, sourcePackageZipFile.FullName);

					File.Copy(destinationPackageZipFile.FullName, sourcePackageZipFile.FullName, true);
				}
				shouldBeUnpacked = true;
			}


			// The returned value is decided here: a missing deploy directory means unpack, and
			// otherwise ModuleMarker.IsDifferent decides.
			if (!Directory.Exists(ModulePath.GetDeployPath(moduleName)))
			{
				shouldBeUnpacked = true;
			}
			else
			{
				shouldBeUnpacked = ModuleMarker.IsDifferent(moduleName);
			}

			return shouldBeUnpacked;
		}

		[SuppressMessage("ReSharper", "UseNullPropagation")]
		public static void Unpack(string moduleName)
		{
			if (string.IsNullOrEmpty(moduleName))
			{
				throw new ArgumentException("moduleName cannot be null nor empty", nameof(moduleName));
			}

			FileInfo sourcePackageZipFile = ModulePath.GetZipFile(moduleName);

			DirectoryInfo modulePackageDirectory = new DirectoryInfo(ModulePath.GetDeployPath(moduleName));

			// check if deploy path exists, and cleanup if so, otherwise create it...
			if (modulePackageDirectory.Exists)
			{
				log.Debug("cleaning directory '{0}' content", modulePackageDirectory.FullName);
				// Existing content is removed but the directory itself is kept. Files that cannot
				// be deleted are moved aside or cause an exception; see EmptyDirectoryContent.
				EmptyDirectoryContent(modulePackageDirectory.FullName);
			}
			else
			{
				log.Debug("creating directory '{0}'", modulePackageDirectory.FullName);
				modulePackageDirectory.Create();
			}

			// just to be 99.99% sure that cache dir status more or less represents FS status from here:
			modulePackageDirectory.Refresh();

			ModuleMarker.Clear(moduleName);

			ZipUtilities.UnzipFile(sourcePackageZipFile, modulePackageDirectory);

			// GetFiles searches only the top level of the deploy directory, so .decObj files
			// inside subfolders of the zip stay where they are.
			if (modulePackageDirectory.GetFiles("*.decObj") != null && modulePackageDirectory.GetFiles("*.decObj").Length != 0)
			{
				FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "ImportedObjects"));

				string importedObjectDirectoryName = Path.Combine(modulePackageDirectory.FullName, "ImportedObjects");

				// Any earlier file of the same name is deleted first, because FileInfo.CopyTo
				// without an overwrite flag throws when the target exists.
				foreach (FileInfo item in modulePackageDirectory.GetFiles("*.decObj"))
				{
					if (File.Exists(Path.Combine(importedObjectDirectoryName, Path.GetFileName(item.FullName))))
					{
						File.Delete(Path.Combine(importedObjectDirectoryName, Path.GetFileName(item.FullName)));
					}

					item.CopyTo(Path.Combine(importedObjectDirectoryName, Path.GetFileName(item.FullName)));
				}

				// The originals are deleted only after every copy has succeeded, so an exception
				// while copying leaves them in place.
				foreach (FileInfo item in modulePackageDirectory.GetFiles("*.decObj"))
				{
					item.Delete();
				}
			}

			log.Debug("ensuring Module '{0}' subdirectories exist", modulePackageDirectory.FullName);

			// These folders are created whether or not the zip contained them; ImportedObjects may
			// already exist from the .decObj step.
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "SilverlightDlls"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "WebPages"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "MvcViews"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "JSClients"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "MvcDlls"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "SQL"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "AgentDlls"));
			FileUtilities.CheckExistsAndCreateDir(Path.Combine(modulePackageDirectory.FullName, "ImportedObjects"));

			log.Debug("copying services clients dlls");

			// The copy happens only when the zip supplied
			// ServiceClientDlls/<module>.ServicesClients.Net.dll, while the module is registered
			// as changed either way.
			if (File.Exists(Path.Combine(Path.Combine(modulePackageDirectory.FullName, "ServiceClientDlls"), moduleName + ".ServicesClients.Net.dll")))
				CopyServicesClients(moduleName);
			ServiceModuleInstallation.AddChangedModule(moduleName);
		}

		/// <summary>
		/// Copies the module's services client DLL from ServiceClientDlls into the WebLibrary
		/// resource folder of the deploy directory, overwriting any existing copy. The folder name
		/// comes from AbstractServiceResource.GetResourceDirName.
		/// </summary>
		private static void CopyServicesClients(string moduleName)
		{
			if (moduleName == null)
			{
				throw new ArgumentNullException(nameof(moduleName));
			}

			string modulePath = ModulePath.GetDeployPath(moduleName);
			string dllPath = Path.Combine(modulePath, "ServiceClientDlls");

			//Copy the ServiceClientsDlls over
			string fileName = moduleName + ".ServicesClients.Net.dll";
			string copyFromFileName = Path.Combine(dllPath, fileName);

			log.Debug("copying services clients to resources dirs");

			File.Copy(copyFromFileName, Path.Combine(modulePath, AbstractServiceResource.GetResourceDirName(typeof(WebLibrary)), fileName), true);
		}

		/// <summary>
		/// Empties a directory depth-first while keeping the directory itself. Each subdirectory is
		/// emptied by recursion before the non-recursive Directory.Delete, which fails on a
		/// non-empty folder. A missing directory returns without error.
		/// </summary>
		private static void EmptyDirectoryContent(string directoryPath)
		{
			if (!Directory.Exists(directoryPath)) return;
			
			string[] dirs = Directory.GetDirectories(directoryPath);
			foreach (string dir in dirs)
			{
				EmptyDirectoryContent(dir);
				try
				{
					Directory.Delete(dir);
				}
				catch (Exception e)
				{
					throw new LoggedException(string.Format("error deleting subdirectory '{0}'", dir), e); 
				}
			}

			string[] files = Directory.GetFiles(directoryPath);
			foreach (string file in files)
			{
				FileInfo fi = new FileInfo(file);
				try
				{
					// The read-only flag is cleared first because deleting a read-only file fails.
					// A failure here is only logged, and the delete is still attempted.
					fi.IsReadOnly = false;
				}
				catch (Exception e)
				{
					log.Info(e, string.Format("error trying to set ReadOnly attr to false for file '{0}'", file));
				}
				try
				{
					fi.Delete();
				}
				
				catch (Exception e)
				{
					// A file that cannot be deleted is handed to AssemblyDeployer.MoveAssembly.
					// Only if that also fails does emptying stop with an exception.
					log.Debug(string.Format("error trying to delete file '{0}'. Reason: {1}", file, e));
					try
					{
						AssemblyDeployer.MoveAssembly(file);
					}
					catch (Exception de)
					{
						throw new LoggedException(string.Format("Cannot delete nor move file '{0}'", file), de); 
					}
				}
			}
		}
	}
}
