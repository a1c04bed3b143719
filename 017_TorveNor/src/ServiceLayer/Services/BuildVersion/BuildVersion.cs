using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.BuildVersion
{
	/// <summary>
	/// Build details read once from an XML resource embedded in this assembly. GetSettings keeps
	/// the result for the rest of the process.
	/// </summary>
	[Serializable]
	[DataContract]
	public class BuildVersion
	{
		public const string BUILDVERSION_SERVICE_INTERFACE_METADATA_NAME = "TorveNor.BuildVersion.xml";

		/// <summary>
		/// Use our "Instance" pattern to make sure we always have a single copy of our settings.
		/// </summary>
		private static BuildVersion instance;

		/// <summary>
		/// Instantiate this defaults object.
		/// </summary>
		public BuildVersion()
		{
			// These defaults apply when the embedded resource is absent: an empty machine name,
			// build "0", and the current time as the build date.
			MachinName = "";
			BuildNumber = "0";
			LastBuildDate = DateUtilities.Now();
		}

		private string _buildNumber;
		private string _scmId;
		private DateTime _lastBuildDate;
		private string _machinName;


		/// <summary>
		/// Get the Settings object
		/// </summary>
		public static BuildVersion GetSettings()
		{
			// The resource is loaded on the first call only. Later calls return the cached object.
			if (instance == null)
			{
				XmlSerializer serializer = XmlSerializerFactory.GetSerializerForType(typeof(BuildVersion));
				Stream stream = typeof(BuildVersion).Assembly.GetManifestResourceStream(BUILDVERSION_SERVICE_INTERFACE_METADATA_NAME);

				// We're dealing with an environment where we can't find our BuildVersion resource file...
				if (stream != null)
				{
					// XmlSerializer first runs the constructor and then sets only the elements it
					// finds. An element missing from the resource keeps its constructor default.
					instance = (BuildVersion)serializer.Deserialize(stream);
					stream.Close();
				}
				else
				{
					instance = new BuildVersion();
				}

			}
			return instance;
		}



		/// <summary>
		/// Get the build number of the current build.
		/// </summary>
		[DataMember]
		public string BuildNumber
		{
			get
			{
				return this._buildNumber;
			}
			set
			{
				this._buildNumber = value;
			}
		}

		/// <summary>
		/// Get the Source Control system Id of the code branch that was built.
		/// </summary>
		[DataMember]
		public string SCMID
		{
			get
			{
				return this._scmId;
			}
			set
			{
				this._scmId = value;
			}
		}

		/// <summary>
		/// Get the date/time that this build was created.
		/// </summary>
		[DataMember]
		public DateTime LastBuildDate
		{
			get
			{
				return this._lastBuildDate;
			}
			set
			{
				this._lastBuildDate = value;
			}
		}

		/// <summary>
		/// Get the MachineName where this build was created on.
		/// </summary>
		[DataMember]
		public string MachinName
		{
			get
			{
				return this._machinName;
			}
			set
			{
				this._machinName = value;
			}
		}
		public override string ToString()
		{
			// Uses the first address of this machine that is not localhost. Falls back to
			// "Unknown" when there is none.
			var serverIp = IPVerifier.GetCurrentIps().FirstOrDefault(i => !IPVerifier.IPIsLocalHost(i.ToString()))?.ToString();
			// Placeholder {4} is last in the argument array but is printed second, after
			// MachineName.
			return string.Format("MachineName = {0}  PlatformVersion = {4} BuildNumber = {1}  LastBuildDate = {2} IpAddress = {3}", new object[] { this.MachinName, this.BuildNumber, this.LastBuildDate.ToString(), serverIp ?? "Unknown", ZenriVia.VERSION });
		}
	}
}
