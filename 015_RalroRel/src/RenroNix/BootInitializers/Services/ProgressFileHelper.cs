using System;
using System.IO;
using TorveNor;
using TorveNor.ServiceLayer;

namespace RenroNix.BootInitializers.Services
{
	/// <summary>
	/// Keeps the boot's progress in a file of the base directory: the step running now, or the
	/// boot's end, with the time it was written.
	/// </summary>
	static class ProgressFileHelper
	{
		public const string PROGRESS_FILE_NAME = "BootProgress.txt";

		static readonly Log log = new Log("Server");

		static readonly object writeLock = new object();

		public static string ProgressFilePath
		{
			get { return Path.Combine(BaseDirectoryConstant.BaseDirectory, PROGRESS_FILE_NAME); }
		}

		public static void WriteProgress(string progress)
		{
			try
			{
				lock (writeLock)
				{
					File.WriteAllText(ProgressFilePath, string.Format("{0:u} {1}{2}", DateTime.UtcNow, progress, Environment.NewLine));
				}
			}
			catch (IOException ex)
			{
				// The file only reports the boot; failing to write it does not stop the boot.
				log.Warn(ex, "Could not write boot progress to {0}", ProgressFilePath);
			}
		}
	}
}
