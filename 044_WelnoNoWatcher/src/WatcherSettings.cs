/*
 * Holds the watcher's timings, socket port and WCF endpoint settings, loaded once per process from
 * WatcherSettings.xml beside the executable. GetSettings deserializes the file on first use or, if
 * it is missing, writes one with the defaults; the static properties then work on that cached
 * instance, and only SaveSettings writes changes back. The two endpoint classes build the HTTP
 * URLs for the watcher's WCF service.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml.XPath;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServiceManagement;

namespace WelnoNoWatcher
{
	[Serializable()]
	public class WatcherSettings
	{
		const string settingsFileName = "WatcherSettings.xml";
		static WatcherSettings instance;

		private WatcherSettings(){}

		/// <summary>
		/// XmlSerializer reads and writes these public fields; one absent from the file keeps the
		/// initializer value shown here.
		/// </summary>
		public int win32ServiceOperationTimeoutInMinutes = 2;
		public int failToStartRetryIntervalInSeconds = 1;
		public int waitAfterConnectionLostInSeconds = 1;
		public int watcherSocketPort = 20999;

		public static string SettingsFilePath
		{
			#region nested exception handling
			get
			{
				// Without a base directory the bare file name is returned, which resolves against
				// the process's current directory.
				if (AppDomain.CurrentDomain == null || AppDomain.CurrentDomain.BaseDirectory == null)
				{
					if (AppDomain.CurrentDomain == null)
						log.LogError(null, "AppDomain.CurrentDomain is null");
					else
						log.LogError(null, "AppDomain.CurrentDomain.BaseDirectory is null");
					return settingsFileName;
				}
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingsFileName);
			} 
			#endregion
		}

		#region services connection properties
		public int HttpPort = 80;
		public int TcpPort = 10082;
		public string HostName = "localhost";

		/// <summary>
		/// Built anew on each read from HostName, HttpPort and TcpPort; the defaults give HTTP and
		/// WS-HTTP on localhost:80, named pipes on localhost and TCP on localhost:10082.
		/// </summary>
		public EndPointDefinition[] ServicesEndPoints
		{
			get
			{
				return new EndPointDefinition[]
					{						
						new HttpEndpoint(HostName, HttpPort),
						new WSHttpEndpoint(HostName, HttpPort),
						new NetNamedEndPointDefinition(this.HostName),
						new NetTcpEndPointDefinition(this.HostName, this.TcpPort)
					};
			}
		} 
		#endregion

		#region public methods

		#region static methods
		public static int Win32ServiceOperationTimeoutInMinutes
		{
			get {return GetSettings().win32ServiceOperationTimeoutInMinutes;}
			// Setters change only the cached instance; the file keeps its old values until
			// SaveSettings runs.
			set {GetSettings().win32ServiceOperationTimeoutInMinutes = value;}
		}

		public static int WaitAfterConnectionLostInSeconds
		{
			get {return GetSettings().waitAfterConnectionLostInSeconds;}
			set {GetSettings().waitAfterConnectionLostInSeconds = value;}
		}

		public static int FailToStartRetryIntervalInSeconds
		{
			get {return GetSettings().failToStartRetryIntervalInSeconds;}
			set {GetSettings().failToStartRetryIntervalInSeconds = value;}
		}

		public static int WatcherSocketPort
		{
			get {return GetSettings().watcherSocketPort;}
		}

		static Log log = new Log("Settings");

		public static WatcherSettings GetSettings()
		{
			if (instance == null)
			{				
				XmlSerializer deserializer = new XmlSerializer(typeof(WatcherSettings));
				// A missing file is not an error: defaults are written out so they can be edited
				// before the next start.
				if (File.Exists(SettingsFilePath))
				{
					log.LogDebug(null, "reading settings from '{0}'...", SettingsFilePath);
					try
					{
						Stream settingsFile = File.OpenRead(SettingsFilePath);
						instance = (WatcherSettings)deserializer.Deserialize(settingsFile);
						settingsFile.Close();
					}
					catch(Exception e)
					{
						log.LogError(null, e, "error reading settings file " + SettingsFilePath);
						// A file that exists but cannot be read stops the call and leaves instance
						// null, so the next call tries again.
						throw new Exception("error reading settings file " + SettingsFilePath, e);
					}
				}
				else
				{
					log.LogDebug(null, "creating settings file '{0}'...", SettingsFilePath);
					try
					{
						instance = new WatcherSettings();
						Stream settingsFile = File.Create(SettingsFilePath);
						deserializer.Serialize(settingsFile, instance);
						settingsFile.Flush();
						settingsFile.Close();
					}
					catch(Exception e)
					{
						log.LogError(null, e, "error creating settings file " + SettingsFilePath);
						throw new Exception("error creating settings file " + SettingsFilePath, e);
					}
				}
			}
			return instance;
		}

		public static void SaveSettings()
		{
			// Saving before the settings were ever loaded only logs a warning, since no values are
			// held in memory.
			if (instance != null)
			{
				log.LogDebug(null, "saving settings file '{0}'...", SettingsFilePath);
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(WatcherSettings));
					Stream settingsFileStream = File.Create(SettingsFilePath);
					serializer.Serialize(settingsFileStream, instance);
					settingsFileStream.Close();
				}
				catch(Exception e)
				{	
					log.LogError(null, e, "error saving settings file " + SettingsFilePath);
					throw new Exception("error saving settings file " + SettingsFilePath, e);
				}
			}
			else
			{
				if (log.IsWarnEnabled) log.LogWarn(null, "SaveSettings was invoked but settings were never reader. No action taken.");
			}
		} 
		#endregion

		#endregion
	}

	#region classes to manage http service end points
	public class HttpEndpoint : BasicHTTPEndPointDefinition
	{
		public HttpEndpoint(string host, int port) : base(host, port)
		{}

		public override string GetUrl(string serviceName)
		{
			return string.Format("http://{0}:{1}/{3}/ServiceHostWatcher/{2}", this.Host, this.Port, serviceName, Settings.InstanceSettings.VirtualDirectory);
		}
	}

	public class WSHttpEndpoint : WSHTTPEndPointDefinition
	{
		public WSHttpEndpoint(string host, int port) : base(host, port)
		{}

		public override string GetUrl(string serviceName)
		{
			return string.Format("http://{0}:{1}/{3}/ServiceHostWatcher/{2}/WSHTTP", this.Host, this.Port, serviceName, Settings.InstanceSettings.VirtualDirectory);
		}
	}
	#endregion
}
