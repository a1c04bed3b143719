/*
 * Data contract for a watched file, showing its directory path and file name as ordered "File
 * Information" properties, plus hidden file content data.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Events
{ 
	[DataContract]
	public class FileWatcherData
	{
		[PropertyClassification(new[] { "File Information" }, "Directory Path", 0)]
		public string DirectoryPath { get; set; }

		[PropertyClassification(new[] { "File Information" }, "File Name", 1)]
		public string FileName { get; set; }

		[PropertyHidden]
		public FileData FileData { get; set; }
	}
}
