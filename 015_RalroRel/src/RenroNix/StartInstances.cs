/*
 * Application-boot step that runs under a temporary system user context. It resets every valid,
 * non-prototype instance on this server to Stopped. Then, depending on RestartStoppedInstances, it
 * either initializes InstancesWatcher or starts all instances at once. Errors are logged and
 * rethrown, and the context is unregistered in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix;

public class StartInstances : IBootInitializable, IInializableOrder
{
  public void Initialize()
  {
    SystemUserContext systemUserContext = new SystemUserContext();
    UserContextHolder.Register((AbstractUserContext) systemUserContext);
    try
    {
      // The filtered list is copied to an array with ToArray before any status is changed.
      foreach (ServerInstance serverInstance in ((IEnumerable<ServerInstance>) ServerInstanceService.Instance.GetByServer(UserContextHolder.GetCurrent(), Settings.GetSettings().ServerName)).Where<ServerInstance>((Func<ServerInstance, bool>) (si => si.IsValid() && !si.InstanceData.IsPrototype())).ToArray<ServerInstance>())
      {
        // Only instances that are not already Stopped get a status write.
        if (serverInstance.Status != InstanceStatus.Stopped)
          serverInstance.SetStatus(InstanceStatus.Stopped, false, null);
      }
      if (Settings.GetSettings().RestartStoppedInstances)
      {
        InstancesWatcher.Initialize();
      }
      else
      {
        InstanceService.Instance.StartAllInstances((AbstractUserContext) systemUserContext);
      }
    }
    catch (Exception ex)
    {
      this.log.Error(ex);
      throw;
    }
    finally
    {
      UserContextHolder.UnRegister((AbstractUserContext) systemUserContext, true);
    }
  }

  private Log log = new Log("BootInitialization");

  public int Ordinal => 9000;

  /// <summary>
  /// A single element that holds the enum's default value.
  /// </summary>
  public InitializableHost[] Environments => new InitializableHost[1];

  public InitializablePhase Phase => InitializablePhase.ApplicationBoot;

  public string Name => "Start User Instances";
}
