using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
using System.Diagnostics;

using TorveNor;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Logging
{
    class SilverLogWriter : ILogWriter
    {
        public void Write(LogData obj)
        {
            
        }
    }
    
    // Writes contents to debug output
    class OutputDebugLogWriter : ILogWriter
    {
        public void Write(LogData obj)
        {
            // Writes every entry it receives; which entries arrive is decided by the Log mask.
            Debug.WriteLine(obj.FormatForDebug());
        }
    }

	/// <summary>
	/// <para>Stores and allows retrieval of a given number of log output. Useful for maintaining
	/// limited history of log output.</para>
	/// </summary>    
    class SessionLogs : ILogWriter
	{
		#region Constructors


		/// <summary>
		/// Creates a new instance of SessionLogs class
		/// </summary>
        public SessionLogs(int size = 100000)
		{
			Size = size;
        }
		#endregion

		#region ILog Implementation

		/// <summary>
        /// Entry point of log data
		/// </summary>
		/// <param name="obj">log data</param>
		public void Write(LogData obj)
		{
			lock (syncObj)
			{
				// Inserting at the front and then trimming the tail drops the oldest entries once
				// the cap is passed; with the default of 100000, entry 100001 pushes out the first
				// one written.
				storage.Insert(0,obj);
				if (storage.Count > Size)
				{
					storage.RemoveRange(Size, (storage.Count - Size));
				}
			}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Retrieves of all of the log data stored
		/// </summary>
		/// <returns>array of <see cref="TorveNor.LogData"/> </returns>
		public LogData[] GetLogs()
		{
			lock (syncObj)
			{
				// Returns a copy, so callers can enumerate without the lock while writes continue.
				return storage.ToArray();
			}
		}

		/// <summary>
		/// Clears all of the log data stored
		/// </summary>
		public void Clear()
		{
			lock (syncObj)
			{
				storage.Clear();
			}
		}
		#endregion

		#region Private Members

		int size;
		public int Size
		{
			get { return size; }
			private set { size = value; }
		}
		readonly List<LogData> storage = new List<LogData>();
		readonly object syncObj = new object();

		#endregion

	}

	/// <summary>
	/// <para>Writes <see cref="TorveNor.LogData"/> object to IsolatedStorageFile</para>
	/// </summary>
	class ToStringWriter : ILogWriter
	{
		#region Private Members

		#region ToStringWriter

		private string filePath;
		private IsolatedStorageFile isolatedStorage;
		private StreamWriter streamWriter = null;
		private StreamReader streamReader = null;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a <see cref="NorbeTix.UI.Logging.ToStringWriter"/>
		/// </summary>
		/// <param name="isolatedStorage">Isolated storage object</param>		
		/// <param name="filePath">File path</param>
		public ToStringWriter(IsolatedStorageFile isolatedStorage, string filePath)
		{
			this.isolatedStorage = isolatedStorage;
			this.filePath = filePath;
			Open();
		}

		#endregion
		#region Functions

		private void Open()
		{
			if ( filePath != null && isolatedStorage != null )
			{
                // An existing file is appended to, so restarting does not wipe an unrolled file.
                if (isolatedStorage.FileExists(filePath))
                    streamWriter = new StreamWriter(isolatedStorage.OpenFile(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                else
				    streamWriter = new StreamWriter(isolatedStorage.OpenFile(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.ReadWrite));
				streamWriter.AutoFlush = false; // Manually flush so we don't lock it
			}
		}
		#endregion

		#endregion

		#region ILog implementation
		public void Write(LogData obj)
		{
            // Nothing is written while the application is not connected.
            if (LocalServicesHelper.IsApplicationConnected == false)
                return;
			lock (lockObject)
			{	
				// Flushing after each line keeps the file readable by other handles opened with
				// FileShare.ReadWrite.
				streamWriter.WriteLine(obj.ToString());
				streamWriter.Flush();
			}
		}
		#endregion

		#region File Manipulation

        private void Close()
        {
            if (streamWriter != null)
            {
                streamWriter.Flush();
                streamWriter.Close();
                streamWriter = null;
            }
        }

		public string Read()
		{
			lock (lockObject)
			{
				using (FileStream fileStream = isolatedStorage.OpenFile(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					streamReader = new StreamReader(fileStream);
					return streamReader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Closes access to log file
		/// </summary>
		public void Dispose()
		{
			Close();
		}


		#endregion

		#region Private Members

		/// <summary>
		/// Static, so all instances share one lock.
		/// </summary>
		private static object lockObject = new object();

		#endregion
	}

	/// <summary>
	/// <para>Writes in rolling file fashion</para>
	/// </summary>
	class ToStringRollingWriter : ILogWriter, IDisposable
	{
		#region Public Members

		/// <summary>
		/// Maximum size of each log file
		/// </summary>
		public long MaxSizeOfEachFile
		{
			get
			{
				return maxFileSize;
			}
		}

		/// <summary>
		/// Returns the number of backup log files currently stored
		/// </summary>
		public int NumberOfFiles
		{
			get
			{
				lock (this)
				{
					// Counts files named base plus a dot suffix, that is, the numbered backups.
					string[] files = isolatedStorage.GetFileNames(Path.Combine(filePath, baseFileName) + ".*");
                    return (files != null) ? files.Length : 0;
				}
			}
		}

		#endregion

		#region Private Members

		private ToStringWriter stringWriter = null;
		private long maxFileSize;
		private readonly int maxFileCount;
		private string baseFileName;
		private string fileExtension;
		private string filePath;
        private IsolatedStorageFile isolatedStorage;
		private int maxTotalFiles;
        private long currentLength;

		#endregion

		#region Constructors

		/// <summary>
		/// Construct rollingwriter
		/// </summary>
		/// <param name="path">File name path</param>
		/// <param name="fileName">File locator</param>
		/// <param name="maxSize">Total size of log file</param>
		/// <param name="maxFileCount">Maximum number of log files</param>
        public ToStringRollingWriter(IsolatedStorageFile isolatedStorage, string path, string fileName, long maxSize, int maxFileCount, int maxTotalFiles)
		{
			// The base name takes a time stamp, so each application run writes to its own file,
			// for example ".log" turns into "<ticks>.log".
			long fileDateUtcInTicks = (long) DateTime.Now.ToFileTimeUtc();
			fileExtension = Path.GetExtension(fileName);
            this.isolatedStorage = isolatedStorage;
            baseFileName = (new System.Text.StringBuilder(Path.GetFileNameWithoutExtension(fileName))).Append(fileDateUtcInTicks).Append(fileExtension).ToString();
			maxFileSize = maxSize;
			filePath = path;
			this.maxFileCount = maxFileCount;
			this.maxTotalFiles = maxTotalFiles;

			// The old-log cleanup runs before the first file is opened, so this run's new file is
			// never counted or deleted.
			if (!isolatedStorage.DirectoryExists(path))
					isolatedStorage.CreateDirectory(path);

			// Remove old logs on start up
			RemoveOldLogs();

			// Start a new log file
			Rollover();
		}

        public ToStringRollingWriter(IsolatedStorageFile isolatedStorage, string path, string fileName, long maxSize)
            : this(isolatedStorage, path, fileName, maxSize, 5, 10)
        {
        }
		#endregion

		#region ILog implementation
		/// <summary>
		/// Writes to log file
		/// </summary>
		/// <param name="obj">log data</param>
		public void Write(LogData obj)
		{
			if (stringWriter == null)
				return;

            if (LocalServicesHelper.IsApplicationConnected == false)
                return;

			lock (this)
			{
				try
				{
					// The check comes before the write, so a file can go past maxFileSize by one
					// entry before it rolls.
					if (currentLength > maxFileSize)
					{
						// Roll-over
						Rollover();
					}
					string logstring = obj.ToString();
					// Reserves two bytes per character as a rough upper bound for the encoded
					// line.
					int neededSpace = logstring.Length * 2;
					if (isolatedStorage.AvailableFreeSpace < neededSpace)
						MakeRoom(neededSpace);
                    
                    // Log it
                    stringWriter.Write(obj);
                    // The length is counted in characters plus two for the line ending, not in
                    // encoded bytes.
                    currentLength += logstring.Length + 2; // Length of string + crlf

                }
				catch (IsolatedStorageException)
				{
				}
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Closes the writer, moves the current file into backup slot .1 (shifting the older ones
		/// up), deletes it, and starts an empty file under the same name.
		/// </summary>
		private void Rollover()
		{
			lock (this)
			{
				// Close the current file
				if (stringWriter != null)
					stringWriter.Dispose();

				// Backup the current file before we delete it
				if (isolatedStorage.FileExists(Path.Combine(filePath, baseFileName)))
				{
					BackupFile(Path.Combine(filePath, baseFileName), maxFileCount);
					isolatedStorage.DeleteFile(Path.Combine(filePath, baseFileName));
				}

				// Create new zero length file
				stringWriter = new ToStringWriter(isolatedStorage, Path.Combine(filePath, baseFileName));
				currentLength = 0;
			}

		}
		private void RemoveOldLogs()
		{
			string[] files = isolatedStorage.GetFileNames(Path.Combine(filePath, "*" + fileExtension));
			Array.Sort(files);
			// Removes enough of the oldest files, sorted by name, that this run's new file keeps
			// the total at maxTotalFiles; with 5 files and a limit of 3, three are removed.
			int toRemove = files.Length - maxTotalFiles + 1;

			if ( toRemove > 0 )
			{
				// Skipped current files still count toward toRemove, so fewer than toRemove files
				// may be deleted.
				for (int i = 0; i < toRemove; i++)
				{
					string filenameToDelete = files[i];
					if (filenameToDelete.StartsWith(baseFileName)) // Skip the actual log file
						continue;
					try
					{
						isolatedStorage.DeleteFile(Path.Combine(filePath, filenameToDelete));
					}
					catch
					{
						// Ignore this file if we can't delete for some reason
					}
				}
			}
		}

		/// <summary>
		/// Deletes files oldest first by name until the free space exceeds neededSpace; it runs
		/// only when the file count is at or over the limit.
		/// </summary>
		private void MakeRoom(int neededSpace)
		{
			string[] files = isolatedStorage.GetFileNames(Path.Combine(filePath, "*" + fileExtension));
			Array.Sort(files);
			int toRemove = files.Length - maxTotalFiles + 1;

			if (toRemove > 0)
			{
				for (int i = 0; i < files.Length; i++)
				{
					string filenameToDelete = files[i];
					if (filenameToDelete.StartsWith(baseFileName)) // Skip the actual log file
						continue;
					try
					{
						isolatedStorage.DeleteFile(Path.Combine(filePath, filenameToDelete));

						// Check the free space
						if (isolatedStorage.AvailableFreeSpace > neededSpace)
							break;
					}
					catch
					{
						// Ignore this file if we can't delete for some reason
					}
				}
			}
		}

		#endregion

		#region ILog Implementation

		/// <summary>
		/// <para>Reads the current log file</para>
		/// </summary>
		/// <returns>File contents</returns>
		public string Read()
		{
			lock (this)
			{	
				return stringWriter.Read();
			}
		}

		/// <summary>
		/// Removes every log file and creates a new empty one
		/// </summary>
		public void Clear()
		{
			lock (this)
			{
				// Close the current file
				if (stringWriter != null)
					stringWriter.Dispose();

				int max = maxFileCount;
				// Delete existing backup files
				string dir = Path.GetDirectoryName(Path.Combine(filePath,baseFileName));
				string filenameWithoutExtension = Path.GetFileNameWithoutExtension(Path.Combine(filePath, baseFileName));
				string extension = Path.GetExtension(Path.Combine(filePath, baseFileName));
				while(max > 0)
				{
					max--;
					// Removes backup slots .0 through .(maxFileCount-1); these use the same naming
					// scheme as BackupFile.
					string bakfile = Path.Combine(dir, filenameWithoutExtension + "." + max + extension);
					if ( isolatedStorage.FileExists(bakfile) )
						isolatedStorage.DeleteFile(bakfile);
				}

				// Delete existing primary file
				string mainfile = Path.Combine(filePath, baseFileName);
				if ( isolatedStorage.FileExists(mainfile) )
					isolatedStorage.DeleteFile(mainfile);

				// Create new zero length file
				Rollover();
			}

		}
		#endregion

		#region File Manipulation

		/// <summary>
		/// Shifts each numbered backup up one slot, starting from slot max-1, and then copies the
		/// current file into slot .1.
		/// </summary>
		void BackupFile(String fullPath, Int32 max)
		{
			if (isolatedStorage.FileExists(fullPath))
			{
				int current = max;
				string dir = Path.GetDirectoryName(fullPath);
				string filenameWithoutExtension = Path.GetFileNameWithoutExtension(fullPath);
				string extension = Path.GetExtension(fullPath);
				if (extension == null || extension.Length == 0)
					extension = "bak";
				while (current > 0)
				{
					current--;
					string bakfile = Path.Combine(dir, filenameWithoutExtension + "." + current + extension);
					// current is always below max inside the loop, so this branch never runs and
					// the top slot gets overwritten by the shift.
					if (current == max)
					{
						// Delete this file
						if ( isolatedStorage.FileExists(bakfile) )
							isolatedStorage.DeleteFile(bakfile);
					}
					else
					{
						// Rename to this file
						if (isolatedStorage.FileExists(bakfile))
						{
							isolatedStorage.CopyFile(bakfile, Path.Combine(dir, filenameWithoutExtension + "." + (current + 1) + extension), true);
							isolatedStorage.DeleteFile(bakfile);
						}
					}
				}

				isolatedStorage.CopyFile(fullPath, Path.Combine(dir, filenameWithoutExtension + ".1" + extension), true);
			}
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Closes access to log file
		/// </summary>
		public void Dispose()
		{
			if (stringWriter != null)
				stringWriter.Dispose();
		}


		#endregion
	}
}
