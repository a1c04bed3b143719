/*
 * Discovers the boot step types once, keeps their instances in a static array, and on each Start
 * runs the steps whose Environments include this instance's host. Every step goes through one
 * executor, which passes the instance type, gates upgrade steps by version, runs threaded steps in
 * the background and checks for restart requests. A restart goes to a flag read by HostInstance or
 * to a call to the control instance, depending on instance type.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.BuildVersion;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.Data.Caching;
using RenroNix.BootInitializers.Services;

namespace RenroNix.Instances.Implementations
{
	/// <summary>
	/// Runs the discovered boot steps for one instance in three phases: SystemBoot, then
	/// ImportComplete, then ApplicationBoot. Each phase is ordered by Ordinal, and the instance is
	/// marked started once every step has run.
	/// </summary>
	abstract class BaseInstance: Interfaces.IServerInstance
	{
		readonly Log log = new Log("Server");

		/// <summary>
		/// Static, so every instance in the process shares the same step objects; only the first
		/// Start builds them.
		/// </summary>
		static IBootInitializable[] startupSteps;

		public abstract InitializableHost Environment { get; }

		public abstract InstanceType InstanceType { get; }

		public void Start()
		{
			BuildVersion BuildVersion = TorveNor.ServiceLayer.Services.BuildVersion.BuildVersionService.Instance.GetBuildVersion(new SystemUserContext());
			
			log.LogInitialize(BuildVersion.ToString());

			if (startupSteps == null)
			{
				List<IBootInitializable> steps = new List<IBootInitializable>();
				foreach (Type t in TypeUtilities.FindAllPublicTypes(typeof(IBootInitializable)))
					steps.Add(Activator.CreateInstance(t) as IBootInitializable);
				startupSteps = steps.ToArray();
			}

			if (startupSteps != null)
			{
				// In SystemBoot the executor's return value is ignored, so a restart request there
				// doesn't stop the following steps. OrderBy is stable, so steps with equal
				// Ordinals keep their discovery order.
				foreach (IBootInitializable step in startupSteps
					.Where(bs => bs.Environments.Contains(Environment) && bs.Phase == InitializablePhase.SystemBoot)
					.OrderBy(bs => bs.Ordinal)
					.ToArray())
				{
					ExecuteBootInitializableStepAndCheckRestart(step);
				}

				foreach (IBootInitializable step in startupSteps
					.Where(bs => bs.Environments.Contains(Environment) && bs.Phase == InitializablePhase.ImportComplete)
					.OrderBy(bs => bs.Ordinal)
					.ToArray())
				{
					// A restart request from an ImportComplete or ApplicationBoot step ends the boot here, so later
					// steps and SetStartedStatus are skipped.
					if(ExecuteBootInitializableStepAndCheckRestart(step))
						return;
				}

				foreach (IBootInitializable step in startupSteps
					.Where(bs => bs.Environments.Contains(Environment) && bs.Phase == InitializablePhase.ApplicationBoot)
					.OrderBy(bs => bs.Ordinal)
					.ToArray())
				{
					if (ExecuteBootInitializableStepAndCheckRestart(step))
						return;
				}
				
			}

			// Reached only when no ImportComplete or ApplicationBoot step asked for a restart and
			// no step threw.
			SetStartedStatus();
		}

		private void SetStartedStatus()
		{
			ProgressFileHelper.WriteProgress("Application Boot Completed!");
			// Uses InstanceSettings.TypeOfInstance, not this.InstanceType; a type with no case,
			// such as Host, leaves Status unchanged.
			switch (InstanceSettings.TypeOfInstance)
			{
				case InstanceType.Control:
				case InstanceType.Unmanaged:
					InstanceSettings.Status = InstanceStatus.Started;
					break;
				case InstanceType.HostedInstance:
					InstanceSettings.Status = InstanceStatus.Started;
					TorveNor.ServiceLayer.Services.ServerManagement.Communication.ControlInstanceCommunicationProxy.SetUserInstanceStatus(InstanceSettings.InstanceId, InstanceStatus.Started, string.Empty);
					break;
			}
			LocalCaches.ResetCaches();
		}

		/// <summary>
		/// Returns true only when the step implements the restart check and reports NeedsRestart
		/// after running; by then the restart has already been requested.
		/// </summary>
		private bool ExecuteBootInitializableStepAndCheckRestart(IBootInitializable bootInitializableStep)
		{
			using (ProfilerService.StartProfile(ProfilerType.ApplicationStartup, "Initialize Step > " + bootInitializableStep.Name))
			{
				if (InstanceSettings.TypeOfInstance != InstanceType.HostedInstance)
				{
					ProgressFileHelper.WriteProgress(bootInitializableStep.Name);
				}
				try
				{
					if (bootInitializableStep is IInstanceAware)
					{
						(bootInitializableStep as IInstanceAware).InstanceType = this.InstanceType;
					}
					// Tested before the thread case, so a step that is both an upgrade step and
					// threaded runs synchronously. Example: UPGRADE_FULL_VERSION 3.0.0.18000
					// against a required 3.0.0.18224 runs the step; 3.0.0.18224 does not.
					if (bootInitializableStep is IInitializeUpgrade)
					{
						Version UpgradeFromVersionRequired = (bootInitializableStep as TorveNor.ServiceLayer.IInitializeUpgrade).OnlyRunIfUpgradingFrom;
						log.Debug("Evaluating " + bootInitializableStep.Ordinal.ToString() + " " + bootInitializableStep.Name + " Upgrade Full Version: " + ZenriVia.UPGRADE_FULL_VERSION?.ToString() + " Required Version: " + UpgradeFromVersionRequired?.ToString());
						if (ZenriVia.UPGRADE_FULL_VERSION < UpgradeFromVersionRequired)
						{
							log.Debug(bootInitializableStep.Ordinal.ToString() + " " + bootInitializableStep.Name);
							bootInitializableStep.Initialize();
						}
					}
					else if (bootInitializableStep is IInitilizeInThread)
					{
						log.Debug(bootInitializableStep.Ordinal.ToString() + " " + bootInitializableStep.Name);
						// The boot doesn't wait for this thread: an exception inside it isn't
						// caught by this try, and the restart check below may run before
						// Initialize finishes.
						Thread Initialize = new Thread(bootInitializableStep.Initialize);
						Initialize.IsBackground = true;
						Initialize.Start();
					}
					else
					{
						log.Debug(bootInitializableStep.Ordinal.ToString() + " " + bootInitializableStep.Name);
						bootInitializableStep.Initialize();
					}

					// Also read for upgrade steps that the version gate skipped.
					if (bootInitializableStep is  IBootInitalizeRestartCheck
						&&  (bootInitializableStep as IBootInitalizeRestartCheck).NeedsRestart)
					{

						log.Debug("'{0}' boot step required the instance restart", bootInitializableStep.Name);
						this.RestartAppDomain();
						return true;
					}
				}
				catch (Exception ex)
				{
					log.Error(ex, "Error executing boot step " + bootInitializableStep);
					// Rethrowing aborts Start, so later steps and SetStartedStatus are skipped.
					throw;
				}

				return false;
			}
		}

		private void RestartAppDomain()
		{
			// Control and Unmanaged only raise a flag that HostInstance.StartControlInstance
			// checks after starting; hosted instances ask the control instance to restart them;
			// Host has no case.
			switch (InstanceType)
			{
				case InstanceType.Control:
				case InstanceType.Unmanaged:
					HostInstance.RestartTriggered = true;
					break;
				case InstanceType.HostedInstance:
					TorveNor.ServiceLayer.Services.ServerManagement.Communication.ControlInstanceCommunicationProxy.RestartUserInstance(InstanceSettings.InstanceId);
					break;
			}
		}
	}
}
