/*
 * Static helpers over System.IO for backups, moves, whole and partial reads, writes, directory
 * copy and delete, temp files and names, and two kernel32 path-name conversions. BackupFile
 * rotates numbered copies beside a file and calls AreFilesTheSame, which uses CompareByteArrays,
 * to skip the rotation when the newest copy already matches. The other helpers do not depend on
 * each other and share no state. Several of them swallow an IOException or retry once after one,
 * so a call that returns without an exception has not always done its work.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using TorveNor;
using TorveNor.Data.DataTypes;

namespace TorveNor
{
	/// <summary>
	/// Defines our extentions to the C# file handling model.
	/// </summary>
	public static class FileUtilities
	{
		/// <summary>
		/// This is defined to use win32 api GetShortPathName().
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetShortPathName(
			[MarshalAs(UnmanagedType.LPTStr)]
			string path,
			[MarshalAs(UnmanagedType.LPTStr)]
			System.Text.StringBuilder shortPath,
			int shortPathLength);
		/// <summary>
		/// This is defined to use win32 api GetLongPathName().
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		private static extern int GetLongPathName(
			[MarshalAs(UnmanagedType.LPTStr)]
			string path, 
			[MarshalAs(UnmanagedType.LPTStr)]
			System.Text.StringBuilder longPath, 
			int longPathLength);

		/// <summary>
		/// This is a simple file backup utility.  There is no history for the file, it just is defaulted to hold 5 versions.
		/// </summary>
		/// <param name="origional">A reference to the actual file we want to backup.</param>
		public static void BackupFile(FileInfo origional)
		{
			// Five numbered copies is the default depth of the rotation.
			BackupFile(origional,5);
		}
		/// <summary>
		/// This is a simple file backup utility.  You can specify how many copies to hold.
		/// This is done as such:  Rename(somefile.ext,somefile.1.ext), Rename(somefile.1.ext,somefile.2.ext), ...
		/// </summary>
		/// <param name="original">A reference to the file we want to archive.</param>
		/// <param name="max">The max number of copies to hold.</param>
		public static void BackupFile(FileInfo original, int max)
		{
			// make a backup of the file...
			if (original.Exists)
			{
				// i counts down from max, and the loop decrements it before using it, so the loop
				// body sees max-1 down to 0.
				int i=max;

				string dir = System.IO.Path.GetDirectoryName(original.FullName);
				string filename = Path.GetFileNameWithoutExtension(original.FullName);
				string ext = Path.GetExtension(original.FullName);
				// Path of the newest copy. It is built before the extension fallback below, so it
				// always carries the file's own extension.
				string path = Path.Combine(dir,filename+".1"+ext);

				if(File.Exists(path))
				{
					// An identical newest copy ends the call with no rotation, so backing up an
					// unchanged file repeatedly does not push older copies out.
					if(AreFilesTheSame(original.FullName,path,false))
					{
						return;
					}
				}

				// If original name has no extension, set default value
				if (ext == null || ext.Length == 0)
					ext = "bak";

				// Trace with max 5 when a.txt, a.1.txt and a.2.txt exist: at i=4 and 3 nothing is
				// found, i=2 moves a.2 to a.3, i=1 moves a.1 to a.2, and i=0 looks for a.0.txt.
				// The original is then copied to a.1.txt. Going from the highest slot down empties
				// each slot before the one below moves into it.
				while (i>0)
				{
					i--;

					FileInfo finfo = new FileInfo(Path.Combine(dir,filename+"."+i.ToString()+ext));
					if(i == max)
					{
						if(finfo.Exists)
							finfo.Delete();
					}
					else
					{
						if (finfo.Exists)
						{
							// The move is a copy with overwrite followed by a delete, so an
							// existing file in the higher slot is replaced rather than causing an
							// error.
							finfo.CopyTo(Path.Combine(dir, filename + "." + (i + 1).ToString() + ext),true);
							finfo.Delete();
						}
					}
				}
                // Overwrite is on because slot 1 has either been emptied above or must be
                // replaced.
                original.CopyTo(Path.Combine(dir, filename + ".1" + ext), true);
			}
		}
		/// <summary>
		/// This will move a file from the originalFileName to the archiveFileName.
		/// </summary>
		/// <param name="actualFileName">The file we wish to move.</param>
		/// <param name="archiveFileName">The path where the file will go.</param>
		public static void SafeMove( string actualFileName, string archiveFileName )
		{ 
			// File.Move will not overwrite, so any existing target is deleted first. The source's
			// creation time is set to DateUtilities.Now() before the move, so the moved file
			// carries that stamp.
			try
			{
				if(File.Exists(archiveFileName))
				{
					File.Delete(archiveFileName);
				}
				File.SetCreationTime(actualFileName, DateUtilities.Now());
				File.Move(actualFileName, archiveFileName);
			}
			catch(IOException)
			{
				// On an IOException the GUID is appended after the whole name, extension included,
				// and the move is tried once more. A second IOException leaves the file where it
				// was and reports nothing. Exceptions of other types still propagate.
				archiveFileName += System.Guid.NewGuid().ToString();
				try
				{
					File.Move(actualFileName,archiveFileName);
				}
				catch(IOException)
				{
					// give up.
				}
			}
		}

		/// <summary>
		/// This will load a file in its entirety.
		/// </summary>
		/// <param name="fileName">The file to be loaded.</param>
		/// <returns>A byte array that represents the entire file.</returns>
		public static byte[] LoadFile(string fileName)
		{
			// Reads the whole file into memory in a single call.
			return File.ReadAllBytes(fileName);
		}

		/// <summary>
		/// This will load a section of a file.
		/// </summary>
		/// <param name="fileName">The name of the file to load.</param>
		/// <param name="startPosition">The start position of the data.</param>
		/// <param name="length">The length of the data to load.</param>
		/// <returns></returns>
		public static byte[] LoadFile(string fileName, int startPosition, int length)
		{
			FileInfo file = new FileInfo(fileName);
			// The buffer is always exactly length bytes, whatever the file size. Any position past
			// the end of the file stays zero.
			byte[] buffer = new byte[length];
			using (FileStream fs = file.OpenRead())
			{
				// startPosition is an absolute offset from the start of the file.
				fs.Seek(startPosition, SeekOrigin.Begin);
				fs.Read(buffer,0,buffer.Length);
			}
            return buffer;
        }
        /// <summary>
        /// This method allows a file that is locked to be read.
        /// Useful for reading the log file.
        /// </summary>
        /// <param name="filePath">The path of the file to be read.</param>
        /// <returns></returns>
        /// <exception cref="IOException">If the file can't be loaded</exception>
        public static byte[] LoadLockedFile(string filePath)
        {

            byte[] b;

            // FileShare.ReadWrite lets this open a file that another process holds open for
            // writing, such as a log being appended to.
            FileStream f = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            try
            {

                // The length is read once when the file opens. Data appended after that point is
                // not read.
                int numBytes = (int)f.Length;

                b = new byte[numBytes];


                int bytesRead;

                // Read is called until it returns 0. Once pos reaches numBytes the requested count
                // is 0, Read returns 0 and the loop ends.
                int pos = 0;

                while ((bytesRead = f.Read(b, pos, numBytes - pos)) > 0) pos += bytesRead;

            }

            finally
            {
                

                // The stream is closed even when a Read throws. The exception still propagates to
                // the caller.
                f.Close();

            }

            return b;

        }
		/// <summary>
		/// This will write a file to the disk.
		/// </summary>
		/// <param name="file">The file to save.</param>
		/// <param name="buffer">The data to be saved.</param>
		public static void WriteFile(FileInfo file, byte[] buffer)
		{
			try
			{
                File.WriteAllBytes(file.FullName, buffer);
			}
			catch(IOException)
			{
				// It is possible the file is held open by some other process.
				// We need to pause briefly and retry, in case this is the case.
				System.Threading.Thread.Sleep(100);
                // The write is retried exactly once, after a 100 ms pause. A second IOException
                // propagates to the caller.
                File.WriteAllBytes(file.FullName, buffer);
			}
		}
		
		/// <summary>
		/// This will reset all the read only attributes in a directory.
		/// </summary>
		/// <param name="path">The path of the in-scope directory.</param>
		/// <param name="recursive">A flag telling whether or not to recurse into the
		/// directory structure.</param>
		public static void ResetReadOnlyAttribute(string path, bool recursive)
		{
			// A missing directory raises ArgumentException before any file is touched.
			DirectoryInfo directory = new DirectoryInfo(path);
			if(!directory.Exists)
				throw new ArgumentException("directory doesn't exist.");

			ResetReadOnlyAttributeWorker(directory,recursive);
		}
		/// <summary>
		/// This is the worker method for ResetReadOnlyAttribute.
		/// </summary>
		/// <param name="directory">The current directory to operate upon.</param>
		/// <param name="recursive">Shall we recurse?</param>
		private static void ResetReadOnlyAttributeWorker(DirectoryInfo directory, bool recursive)
		{
			// Only the read-only flag of files is cleared. Directory attributes are left as they
			// are, and subdirectories are handled depth-first when recursive is set.
			foreach(FileInfo file in directory.GetFiles())
				file.IsReadOnly = false;
			if(recursive)
			{
				foreach(DirectoryInfo subdir in directory.GetDirectories())
					ResetReadOnlyAttributeWorker(subdir,recursive);
			}
		}
		/// <summary>
		/// This will create a temporary directory which doesn't exist.
		/// </summary>
		/// <returns></returns>
        public static DirectoryInfo CreateTempDirectory()
        {
            // A GUID's hash code is an int and can be negative, so the suffix may begin with a
            // minus sign, for example "-1234567".
            string subDirPart = System.Guid.NewGuid().GetHashCode().ToString();

            // GetTempFileName creates a zero-byte file under a unique name. That file is deleted,
            // and its name plus the suffix becomes the new directory's path.
            string tempPath = Path.GetTempFileName();
            File.Delete(tempPath);
            tempPath += subDirPart;
            DirectoryInfo directoryInfo = new DirectoryInfo(tempPath);
            directoryInfo.Create();

            return directoryInfo;
        }
        /// <summary>
        /// This will tell us whether or not the files managed under this directory are likely to be trustworthy.
        /// </summary>
        /// <param name="dir">The name of the directory to be tested for zone.</param>
        /// <returns>True/False depending on if it is a trusted zone or not.</returns>
		public static bool IsTrusted(string dir)
		{
			// The path is read as a URL to find its security zone. Intranet, Trusted and
			// MyComputer give true; Internet, Untrusted and NoZone give false.
			System.Security.Policy.Zone zone = System.Security.Policy.Zone.CreateFromUrl(dir);
			return zone.SecurityZone == System.Security.SecurityZone.Intranet || zone.SecurityZone == System.Security.SecurityZone.Trusted || zone.SecurityZone == System.Security.SecurityZone.MyComputer;
		}
		/// <summary>
		/// It will take a source directory and copy the contents
		/// to an alternate location.  The recursive flag tells us if there are sub items to be 
		/// copied using the same function.
		/// </summary>
		/// <param name="srcdir">The in-scope directory to be copied.</param>
		/// <param name="destdir">The destination directory.</param>
		/// <param name="recursive">The flag to see if we should copy sub-items as well.</param>
		public static void DirectoryCopy(string srcdir, string destdir, bool recursive)
		{
			DirectoryInfo source = new DirectoryInfo(srcdir);
			if(!source.Exists)
				throw new ArgumentException("source dir doesn't exist -> "+srcdir);
			// Creates the destination, including any missing parent directories, before files are
			// copied into it.
			if(!Directory.Exists(destdir))
				Directory.CreateDirectory(destdir);
			foreach(FileInfo file in source.GetFiles())
			{
				string fileTarget = Path.Combine(destdir, file.Name);
				// Existing target files are overwritten. The read-only flag is then cleared on
				// each copy so a later run can overwrite or delete it.
				file.CopyTo(fileTarget, true);
				FileInfo newFile = new FileInfo(fileTarget);
				newFile.IsReadOnly = false;
			}
			if(!recursive)
				return;
			// Each subdirectory is copied to a folder of the same name under destdir, keeping the
			// relative layout.
			foreach(DirectoryInfo subdir in source.GetDirectories())
				DirectoryCopy(subdir.FullName,Path.Combine(destdir,subdir.Name),recursive);
		}
		/// <summary>
		/// This will delete a directory, and the contents within.
		/// </summary>
		/// <param name="path">The in-scope directory to be deleted.</param>
		public static void DirectoryDelete(string path, bool forceDeleteReadOnlyFiles)
		{
			// Only the top-level path is checked. The recursive calls receive paths that were just
			// enumerated.
			if(!Directory.Exists(path))
				throw new ArgumentException("directory doesn't exist.");
			// Children are removed first, so the non-recursive Directory.Delete at the end finds
			// an empty directory.
			foreach(string subdir in Directory.GetDirectories(path))
				DirectoryDelete(subdir,forceDeleteReadOnlyFiles);
			foreach(string file in Directory.GetFiles(path))
			{
				FileInfo f = new FileInfo(file);
				if (forceDeleteReadOnlyFiles)
				{
					try
					{
						// A failure to clear the flag is ignored, and the delete below is still
						// attempted.
						f.IsReadOnly = false;
					}
					catch {}
				}
				try
				{
					// A file that cannot be deleted is skipped silently. Its directory then stays
					// non-empty and the Directory.Delete below fails silently too.
					f.Delete();
				}
				catch{}
			}
			try
			{
				Directory.Delete(path);
			}
			catch {}
		}
		/// <summary>
		/// Takes a full path name and returns a short path version
		/// </summary>
		/// <param name="longName"></param>
		/// <returns></returns>
		public static string ToShortPathName(string longName)
		{
			// The buffer holds 256 characters, and its Capacity is passed as the size. The result
			// is whatever the API wrote into the builder.
			System.Text.StringBuilder shortNameBuilder = new System.Text.StringBuilder(256);
			GetShortPathName(longName,shortNameBuilder,shortNameBuilder.Capacity);
			return shortNameBuilder.ToString();
		}
		/// <summary>
		/// Takes a short path name and returns a long path version
		/// </summary>
		/// <param name="shortName"></param>
		/// <returns></returns>
		public static string ToLongPathName(string shortName)
		{
			// Uses the same 256-character buffer pattern as ToShortPathName.
			System.Text.StringBuilder longNameBuilder = new System.Text.StringBuilder(256);
			GetLongPathName(shortName,longNameBuilder,longNameBuilder.Capacity);
			return longNameBuilder.ToString();
		}
		/// <summary>
		/// This checks if the two files at the specified paths are the same
		/// </summary>
		/// <param name="file1">The first file to compare</param>
		/// <param name="file2">The second file to compare</param>
		/// <returns></returns>
		public static bool AreFilesTheSame(string file1, string file2, bool zipFile)
		{
			FileInfo fi1 = new FileInfo(file1);
			FileInfo fi2 = new FileInfo(file2);
			// A missing file or a length mismatch returns false without reading any content. In
			// zip mode this size check applies to the archive files themselves.
			if(!File.Exists(file1) || !File.Exists(file2) || !(fi1.Length == fi2.Length))
			{
				return false;
			}
			// Two existing empty files are equal with no further reads.
			if(File.Exists(file1) && File.Exists(file2) && fi1.Length == 0 && fi2.Length == 0)
			{
				return true;
			}

			if ( !zipFile ) 
			{
				// Both files are read fully into memory and compared byte by byte.
				byte[] file1data = File.ReadAllBytes(file1);
				byte[] file2data = File.ReadAllBytes(file2);
				return CompareByteArrays(file1data,file2data);
			}
			else
			{
				// In zip mode the archives are compared entry by entry, using the names and
				// contents ZipArchiveMap exposes.
				ZipArchiveMap file1Map = new ZipArchiveMap(fi1);
				ZipArchiveMap file2Map = new ZipArchiveMap(fi2);
				// Entry counts must match. This, together with every first-archive name being
				// found below, ties the two name sets together.
				if(file1Map.Names.Length != file2Map.Names.Length)
					return false;
				foreach(string file1Name in file1Map.Names)
				{
					byte[] file1data = file1Map.Get(file1Name);
				
					// The second archive is looked up by the first archive's entry name. A null
					// result means the entry is missing there.
					byte[] file2data = file2Map.Get(file1Name);
					if(file2data == null)
						return false;						// we already know the counts are the same... 
					bool same = CompareByteArrays(file1data,file2data);
					if(!same)
						return false;
				}
				return true;
			}
		}
		public static bool CompareByteArrays(byte[] file1data, byte[] file2data)
		{
			// Arrays of different length are unequal before any byte is compared.
			if (file1data.Length != file2data.Length) 
			{
				return false;
			}
			// Returns false at the first differing byte.
			for (int i = 0; i < file1data.Length; i++) 
			{
				if(file1data[i] != file2data[i])
				{
					return false;
				}
			}
			return true;
		}

        public static void DeleteIfFileExists(string filePath){
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        public static FileStream GetTempFileStream()
        {
            string path;
            FileStream fs;

            while (true)
            {
                // The name is a fresh GUID with a .tmp extension in the system temp folder.
                path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString() + ".tmp");
                try
                {
                    // CreateNew fails if the path already exists. FileShare.None gives the caller
                    // exclusive use, and the caller owns and must dispose the stream.
                    fs = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) // Try again if there happen to be a collision with an existing file name
                {
                    // If the file exists after the failure, it was a name collision and the loop
                    // tries a new name. Any other IOException is rethrown.
                    if (!File.Exists(path))
                        throw;
                    continue;
                }

                break;
            }

            return fs;
        }

        /// <summary>
        /// This will take the provided path and make sure it exists.
        /// </summary>
        /// <param name="path"></param>
        public static void CheckExistsAndCreateDir(string path)
        {
            // CreateDirectory also creates any missing parent directories.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }

        public static string MakeUniqueFileName(string startingName)
        {
            // Numbering starts at 1 even when startingName itself is free. For example,
            // C:\out\report.txt gives C:\out\report.1.txt, or report.2.txt if that one exists. The
            // file is not created.
            int i = 1;

            FileInfo localFileInfo = new FileInfo(startingName);

            string uniqueName = Path.Combine(localFileInfo.Directory.FullName, Path.GetFileNameWithoutExtension(startingName) + "." + i + Path.GetExtension(startingName));

            while (File.Exists(uniqueName))
            {
                i++;

                uniqueName = Path.Combine(localFileInfo.Directory.FullName, Path.GetFileNameWithoutExtension(startingName) + "." + i + Path.GetExtension(startingName));
            }

            return uniqueName;
        }

        public static FileData[] LoadFiles(string directoryName)
        {
            List<FileData> files = new List<FileData>();

            // Only files directly in the directory are included, each paired with its bare file
            // name and full contents.
            foreach (string fileName in Directory.GetFiles(directoryName))
            {
                files.Add(new FileData(Path.GetFileName(fileName), FileUtilities.LoadFile(fileName)));
            }

            return files.ToArray();
        }
	}
}
