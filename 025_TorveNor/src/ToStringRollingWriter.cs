/*
 * Writes log text to one file. Once the running character count passes the maximum size, it backs
 * that file up and starts a fresh one. Entries that arrive while Log.Running is true go onto a
 * queue, which a background thread drains every 250 ms; otherwise they are written at once. The
 * rollover check, the write and the count update happen together under lockObj, a static lock
 * shared by every instance. Clear deletes the numbered backups and the current file, then rolls
 * over to recreate it.
 */
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Threading;
using TorveNor.Utilities;

namespace TorveNor
{
	/// <summary>
	/// Writes log entries to a file that is rolled over into backups once it exceeds a maximum size.
	/// </summary>
	public sealed class ToStringRollingWriter : ILogWriter, IDisposable
	{
		private ToStringWriter stringWriter = null;
		private long maxFileSize;
		private int maxFileCount;
		private string baseFileName;
		private string filePath;
		private long currentLength;
		/// <summary>
		/// Because this lock is static, all instances serialize their writes and rollovers on it.
		/// </summary>
		public static object lockObj = new object();
		static Log log = new Log("Logging");
        private ConcurrentQueue<LogData> data = new ConcurrentQueue<LogData>();
        Thread writeThread = null;

		public ToStringRollingWriter(string path, string fileName, long maxSize, int maxFileCount) : this(path, fileName, maxSize, maxFileCount, null, true)
		{
			
		}

		public ToStringRollingWriter(string path, string fileName, long maxSize, int maxFileCount, string fileHeader, bool createNewFile = true)
		{
			FileHeader = fileHeader;
			this.baseFileName = fileName;
			this.maxFileSize = maxSize;
			this.filePath = path;
			this.maxFileCount = maxFileCount;
			// A new file is the default, and the rollover then backs up any existing file. When
			// appending, the existing length seeds the count, and a rollover happens only if the
			// file is already over the limit.
			bool needsRollover = true;
			if (!createNewFile)
			{
				stringWriter = new ToStringWriter(new FileInfo(Path.Combine(filePath, this.baseFileName)));
				try
				{
					FileInfo fi = new FileInfo(Path.Combine(filePath, baseFileName));
					if (fi.Exists)
					{
						currentLength = fi.Length;
					}
					needsRollover = currentLength > maxFileSize;
				}
				catch { }
			}

			if(needsRollover)
				this.Rollover();
		}

		public ToStringRollingWriter(string path, string fileName, long maxSize) : this(path, fileName, maxSize, 5)
		{
			
		}

        public string FileHeader { get; set; }

		public void Write(LogData obj)
        {
			if (stringWriter == null)
				return;


			// This direct path leaves currentLength unchanged and does not check for rollover.
			if (!Log.Running)
            {
                stringWriter.Write(obj);
            }
            else
            {
                data.Enqueue(obj);
                // Double-checked under lockObj so that two concurrent callers start only one
                // writer thread; a thread that has died is replaced.
                if (writeThread == null || !writeThread.IsAlive)
				{
					lock (lockObj)
					{
						if (writeThread == null || !writeThread.IsAlive)
						{
							writeThread = new Thread(DoWrite);
							writeThread.IsBackground = true;
							writeThread.Start();
						}
					}
                }
            }
        }

        private void DoWrite()
        {
			try
			{
				// Runs until an exception; after draining the queue it sleeps 250 ms and polls
				// again.
				while (true)
				{
					LogData val = null;
					while (data.TryDequeue(out val))
					{
						if (val == null)
							continue;

						lock (lockObj)
						{
							// now check for rollover
							if (this.currentLength > this.maxFileSize)
								this.Rollover();

							int logged_length = stringWriter.Write(val);
							//Add two for each new line
							currentLength += logged_length + 2;
						}
					}

					Thread.Sleep(250);

				}
			}
			catch(Exception ex)
			{
				//Just incase, clear the thread, so a new one can be created.
				writeThread = null;
			}
        }

		public void Write(string s)
		{
			if (stringWriter == null)
				return;

			lock(lockObj)
			{
				// now check for rollover
				if (this.currentLength > this.maxFileSize)
					this.Rollover();

				int logged_length = this.stringWriter.Write(s);
				//Add two for each new line
				currentLength += logged_length + 2;
			}
		}


		private void Rollover()
		{
			lock(lockObj)
			{
				if (this.stringWriter != null)
					this.stringWriter.Dispose();

				// Set to false when the old file cannot be backed up or deleted, so the new writer
				// goes to a separate file rather than appending to the old one.
				bool fileExistsAndWasNotRenamed = true;

				// start by moving away any existing log files.. 
				FileInfo fi = new FileInfo(Path.Combine(filePath, baseFileName));
				if(fi.Exists)
				{
					try{
						FileUtilities.BackupFile(new FileInfo(Path.Combine(filePath, baseFileName)), maxFileCount);
						fi.Delete();
					} catch {
						log.Error("Could not delete file " + Path.Combine(filePath, baseFileName));
						fileExistsAndWasNotRenamed = false;
					}
				}

				if (fileExistsAndWasNotRenamed) // Only do this if we could delete the file. 
				{
					this.stringWriter = new ToStringWriter(new FileInfo(Path.Combine(filePath, baseFileName)));
				}
				else
				{
					// The fallback name prefixes the base name with the current time, passed
					// through StringUtils.StripInvalidCharactersFromLanguageName, so each failed
					// rollover gets its own file.
					this.stringWriter = new ToStringWriter(new FileInfo(Path.Combine(filePath,
																					 StringUtils.StripInvalidCharactersFromLanguageName(DateUtilities.Now().ToString(), null, null) + baseFileName)));
				}
				if (!string.IsNullOrEmpty(FileHeader))
					this.stringWriter.Write(FileHeader);
				// The count restarts at zero, so the header written just above does not count
				// toward the size limit.
				this.currentLength = 0;
			}
		}

		public string Read()
		{
			lock(lockObj)
			{
				return this.stringWriter.Read();
			}
		}

		public void Clear()
		{
			lock (lockObj)
			{
				if (this.stringWriter != null)
					this.stringWriter.Dispose();
				// clear out all of our existing files..
				int fileCategory = maxFileCount;
				string directory = Path.GetDirectoryName(Path.Combine(filePath, baseFileName));
				string fileName = Path.GetFileNameWithoutExtension(Path.Combine(filePath, baseFileName));
				string extension = Path.GetExtension(Path.Combine(filePath, baseFileName));
				FileInfo fi;
				while(fileCategory > 0)
				{
					fileCategory --;
					// Removes name.N.ext for N from maxFileCount-1 down to 0; with maxFileCount 5
					// and "app.log", that is app.4.log through app.0.log.
					fi = new FileInfo(Path.Combine(directory, fileName + "." + fileCategory.ToString() + extension));
					if(fi.Exists)
						fi.Delete();
				}

				fi = new FileInfo(Path.Combine(filePath, baseFileName));
				if(fi.Exists)
					fi.Delete();

				// now create everything back up again..
				Rollover();
			}
		}

		public long MaxSizeOfEachFile
		{
			get { return this.maxFileSize; }
			set { this.maxFileSize = value; }
		}

		public int MaxFileCount
		{
			get { return this.maxFileCount; }
			set { this.maxFileCount = value; }
		}

		public int NumberOfFiles
		{
			get
			{
				lock(lockObj)
				{
					// Counts the names that Directory.GetFiles matches against the full base file
					// name followed by ".*".
					var names = Directory.GetFiles(filePath, baseFileName + ".*");
					return names != null ? names.Length : 0;

				}
			}
		}

		public void Dispose()
		{
			// Disposes only the file writer; a running background thread and any queued entries
			// are left as they are.
			if (this.stringWriter != null)
				this.stringWriter.Dispose();
		}
	}
}
