/*
 * Pushes settings and flow constants from this instance to server instances through
 * InterServerCommunicationProxy. SendSettings copies four fields of an instance's InstanceData
 * into a DistributedInstanceSettings. SendConstants fetches the extra constants for the host
 * instance and removes the local connection constant before sending. Both log failures instead of
 * throwing, so the loops in SendSettingsWhereStarted and UpdateConstantsOnAllStartedInstances go
 * on to the next instance when one server cannot be reached.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	internal static class InstanceSettingsDistributor
	{
		private static Log log = new Log(typeof(InstanceSettingsDistributor));

		internal static void SendSettings(ServerInstance serverInstance)
		{
			try
			{
				var instanceData = serverInstance.InstanceData;
				var settings = new DistributedInstanceSettings()
				{
					EnableStatisticalTracking = instanceData.EnableStatisticalTracking,
					EnableClustering = instanceData.EnableClustering.GetValueOrDefault(),
					WorkQueueWorker = instanceData.WorkQueueWorker,
					 IgnoreAllCertificateErrors = instanceData.IgnoreAllCertificateErrors
				};
				InterServerCommunicationProxy.DistributeSettingsToInstance(serverInstance, settings);
			}
			catch (Exception ex)
			{
				log.Error(ex, "Failed to distribute settings on the server: " + serverInstance.Server?.ToString());
			}
		}

		internal static void SendSettingsWhereStarted(string instanceFolderId)
		{
			foreach (var serverInstance in ServerInstanceService.Instance.GetStartedServerInstances(UserContextHolder.GetCurrent(), instanceFolderId))
			{
				SendSettings(serverInstance);
			}
		}

		internal static void SendConstants(ServerInstance serverInstance)
		{
			try
			{
				var extraConstants = TorveNor.Design.Flow.SystemConstants.SystemConstantsUtility.GetExtraConstantsForInstance(serverInstance.HostInstanceId);
				// Drops the constant named LOCAL CONNECTION before sending, so that constant is
				// not pushed to the remote instance.
				extraConstants = FilterOutLocalConnection(extraConstants);

				InterServerCommunicationProxy.SetConstants(serverInstance, extraConstants);
			}
			catch (Exception ex)
			{
				log.Error(ex, "Failed to setup constants on the server: " + serverInstance.Server?.ToString());
			}
		}

		private const string LOCALCONNECTION_FLOWCONSTANTNAME = "DatabaseConnnectionString-LOCAL CONNECTION";

		/// <summary>
		/// Builds a new array of the constants whose EntityName does not exactly equal the
		/// local-connection name. Null or empty input gives an empty array, not null. For example,
		/// three constants with one of them named that way give a two-element array.
		/// </summary>
		private static TorveNor.Design.Flow.SystemConstants.FlowConstant[] FilterOutLocalConnection(TorveNor.Design.Flow.SystemConstants.FlowConstant[] instanceConstants)
		{
			var ret = new List<TorveNor.Design.Flow.SystemConstants.FlowConstant>();
			if (instanceConstants != null && instanceConstants.Length != 0)
			{
				foreach (var c in instanceConstants)
				{
					if (!LOCALCONNECTION_FLOWCONSTANTNAME.Equals(c.EntityName))
					{
						ret.Add(c);
					}
				}
			}
			return ret.ToArray();
		}

		internal static void UpdateConstantsOnAllStartedInstances()
		{
			if (Settings.InstanceSettings.Status != InstanceStatus.Started)
			{
				// This instance is itself not started. No point in going through other instances.
				return; 
			}
			// Only a failure while fetching the list of started instances reaches this catch,
			// because SendConstants logs its own per-instance failures.
			try
			{
				var instances = ServerInstanceService.Instance.GetServerInstancesByStatus(UserContextHolder.GetCurrent(), InstanceStatus.Started);
				foreach (var serverInstance in instances)
				{
					SendConstants(serverInstance);
				}
			}
			catch (Exception e)
			{
				log.Error(e, "Error updating constants on started instances");
			}
		}
	}
}
