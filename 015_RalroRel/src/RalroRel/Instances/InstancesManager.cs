using TorveNor;
using TorveNor.ServiceLayer;
using RenroNix.Instances;
using RenroNix.Instances.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalroRel.Instances
{
	/// <summary>
	/// Starts and stops the platform's instances. The primary instance (control or unmanaged) runs
	/// inside this process through Start and Stop; user instances are run by the concrete manager
	/// of the server, TownhouseInstancesManager, which is also the one registered with
	/// InstancesManagerHolder.
	/// </summary>
	internal abstract class InstancesManager : IInstancesManager
	{
		public static InstancesManager Instance => TownhouseInstancesManager.Instance;

		private static Log log = new Log("InstancesManager");

		/// <summary>
		/// Parameters of the instances started through this manager and not stopped since, by
		/// AppDomainName.
		/// </summary>
		private readonly Dictionary<string, InstanceParameters> startedInstances = new Dictionary<string, InstanceParameters>(StringComparer.OrdinalIgnoreCase);

		public int FreePort { get; set; }

		/// <summary>
		/// Runs the instance of type T in this process with the given parameters, which become
		/// Settings.InstanceSettings. Returns when the instance's boot has run.
		/// </summary>
		public void Start<T>(InstanceParameters parameters) where T : IServerInstance, new()
		{
			if (parameters == null)
				throw new ArgumentNullException(nameof(parameters));
			if (string.IsNullOrEmpty(parameters.AppDomainName))
				throw new Exception("AppDomainName cannot be null nor empty");
			BeforeStart(typeof(T).FullName, parameters);
			log.Debug("starting instance '{0}' in process", parameters.AppDomainName);
			Settings.InstanceSettings = parameters;
			parameters.Status = InstanceStatus.Starting;
			new T().Start();
		}

		/// <summary>
		/// Stops the instance of this process that was started under the given name.
		/// </summary>
		public void Stop(string instanceName)
		{
			if (string.IsNullOrEmpty(instanceName))
				throw new Exception("AppDomainName cannot be null nor empty");
			InstanceParameters parameters;
			lock (startedInstances)
			{
				if (!startedInstances.TryGetValue(instanceName, out parameters))
					throw new Exception(string.Format("Instance '{0}' is not started", instanceName));
			}
			log.Debug("stopping instance '{0}' in process", instanceName);
			parameters.Status = InstanceStatus.Stopped;
			AfterStopped(instanceName);
		}

		/// <summary>
		/// Called before an instance is started: makes sure its base directory exists and keeps its
		/// parameters until it is stopped.
		/// </summary>
		protected void BeforeStart(string instanceTypeName, InstanceParameters parameters)
		{
			log.Debug("preparing instance '{0}' of type '{1}'", parameters.AppDomainName, instanceTypeName);
			if (!string.IsNullOrEmpty(parameters.BaseDirectory) && !Directory.Exists(parameters.BaseDirectory))
			{
				Directory.CreateDirectory(parameters.BaseDirectory);
			}
			lock (startedInstances)
			{
				startedInstances[parameters.AppDomainName] = parameters;
			}
		}

		/// <summary>
		/// Called once an instance has stopped: forgets its parameters.
		/// </summary>
		protected void AfterStopped(string instanceName)
		{
			lock (startedInstances)
			{
				startedInstances.Remove(instanceName);
			}
			log.Debug("instance '{0}' stopped", instanceName);
		}

		public abstract void StartUserInstance(InstanceParameters parameters);

		public abstract void StopUserInstance(InstanceParameters parameters);

		public abstract void UninstallUserInstance(InstanceParameters parameters);

		public abstract bool IsInstanceRunning(string instanceName);

		public abstract bool IsInstanceInstalled(string instanceName);
	}
}
