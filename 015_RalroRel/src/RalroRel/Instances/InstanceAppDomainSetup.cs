using TorveNor;
using TorveNor.ServiceLayer;
using RenroNix.Instances.Interfaces;
using System;
using System.IO;

namespace RalroRel.Instances
{
	/// <summary>
	/// Prepares this process to run one instance (its parameters become Settings.InstanceSettings
	/// and its directories are created) and then boots the instance by the name of its type.
	/// </summary>
	internal class InstanceAppDomainSetup
	{
		private static Log log = new Log("InstanceAppDomainSetup");

		private InstanceParameters parameters;

		public void Setup(InstanceParameters parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException(nameof(parameters));
			this.parameters = parameters;
			foreach (string directory in new[] { parameters.BaseDirectory, parameters.LogToDirectory, parameters.InstanceFileStorage })
			{
				if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			Settings.InstanceSettings = parameters;
		}

		/// <summary>
		/// Boots the instance type named by its full name (an IServerInstance of this assembly);
		/// returns when its boot has run.
		/// </summary>
		public void Start(string instanceTypeName)
		{
			if (parameters == null)
				throw new InvalidOperationException("Setup must be called before Start");
			Type instanceType = typeof(InstanceAppDomainSetup).Assembly.GetType(instanceTypeName, true);
			IServerInstance instance = Activator.CreateInstance(instanceType, true) as IServerInstance;
			if (instance == null)
				throw new Exception(string.Format("'{0}' is not a server instance", instanceTypeName));
			log.Debug("starting instance '{0}' as '{1}'", parameters.AppDomainName, instanceTypeName);
			parameters.Status = InstanceStatus.Starting;
			instance.Start();
		}
	}
}
