/*
 * Describes one module as a serializable data contract: its name, dependencies, version,
 * licensing, build details, image and install state. Read and Write move a single instance to and
 * from an XML file with XmlSerializer. Both reject null arguments and close the stream in a
 * finally block, so the file handle is released even when serialization throws.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Module
{
	[Serializable]
	[DataContract]
	public class ModuleInfo
	{
		[DataMember]
		public string ModuleName { get; set; }
		[DataMember]
		public string[] DependsOn { get; set; }
		[DataMember]
		public string Version { get; set; }
		[DataMember]
		public bool RequiresLicense { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public DateTime CompiledOnDate { get; set; }
		[DataMember]
		public string CompiledOnServer { get; set; }
		[DataMember]
		public string ImagePath { get; set; }
		[DataMember]
		public bool Installed { get; set; }
		[DataMember]
		public string InstalledVersion { get; set; }
        [DataMember]
        public bool IsGithubModule { get; set; }
		/// <summary>
		/// A missing or unreadable file surfaces as the exception thrown by File.OpenRead, before
		/// any deserialization starts.
		/// </summary>
		public static ModuleInfo Read(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			XmlSerializer serializer = new XmlSerializer(typeof(ModuleInfo));
			Stream stm = File.OpenRead(path);
			try
			{
				return (ModuleInfo)serializer.Deserialize(stm);
			}
			finally
			{
				stm.Close();
			}
		}
		public static void Write(ModuleInfo info, string path)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			if (path == null)
				throw new ArgumentNullException("path");
			XmlSerializer serializer = new XmlSerializer(typeof(ModuleInfo));
			// File.Create overwrites any existing file at path, so the previous contents are gone
			// before Serialize writes the new ones.
			Stream stm = File.Create(path);
			try
			{
				serializer.Serialize(stm, info);
			}
			finally
			{
				stm.Close();
			}
		}
	}
}
