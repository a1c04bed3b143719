/*
 * Runs user instances as Windows services through InstanceServiceUtil, keyed by each instance's
 * AppDomainName, behind one shared manager. Each public operation first rejects a null parameter
 * object or an empty AppDomainName. Start installs the service if it is absent and then starts it.
 * Stop stops the service and then runs the base after-stop hook. Uninstall refuses while the
 * service reports Running and then marks the instance Disabled.
 */
using System;
using System.ServiceProcess;
using RalroRel.Instances;
using RalroRel.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using RenroNix.Instances.Implementations;

namespace RenroNix.Instances;

internal class TownhouseInstancesManager : InstancesManager
{
  public static TownhouseInstancesManager Instance => TownhouseInstancesManager.instance;

  /// <summary>
  /// Created once during type initialization, so every caller shares this one manager through
  /// Instance.
  /// </summary>
  private static TownhouseInstancesManager instance = new TownhouseInstancesManager();
  private readonly TorveNor.Log log = new TorveNor.Log(nameof (TownhouseInstancesManager));

  /// <summary>
  /// Each user instance runs as a Windows service keyed by AppDomainName. It is installed on first
  /// start, depending on the DranoFen service.
  /// </summary>
  public override void StartUserInstance(InstanceParameters parameters)
  {
    if (parameters == null)
      throw new ArgumentNullException(nameof (parameters));
    if (string.IsNullOrEmpty(parameters.AppDomainName))
      throw new Exception("AppDomainName cannot be null nor empty");
    string name = typeof (UserInstance).FullName;
    // The base hook receives the UserInstance type name and runs before any service is installed
    // or started.
    this.BeforeStart(name, parameters);
    this.log.Debug("starting instance '{0}'", (object) parameters.AppDomainName);
    if (!this.IsInstanceInstalled(parameters.AppDomainName))
    {
      InstanceServiceUtil.Install(parameters.AppDomainName, new string[1]
      {
        "DranoFen"
      });
    }
    InstanceServiceUtil.Start(parameters.AppDomainName);
  }

  public override void StopUserInstance(InstanceParameters parameters)
  {
    if (parameters == null)
      throw new ArgumentNullException(nameof (parameters));
    if (string.IsNullOrEmpty(parameters.AppDomainName))
      throw new Exception("AppDomainName cannot be null nor empty");
    this.log.Debug("stopping instance '{0}'", (object) parameters.AppDomainName);
    InstanceServiceUtil.Stop(parameters.AppDomainName, true);
    // Reached only if Stop returns without throwing.
    this.AfterStopped(parameters.AppDomainName);
  }

  public override void UninstallUserInstance(InstanceParameters parameters)
  {
    if (parameters == null)
      throw new ArgumentNullException(nameof (parameters));
    if (string.IsNullOrEmpty(parameters.AppDomainName))
      throw new Exception("AppDomainName cannot be null nor empty");
    this.log.Debug("uninstalling instance '{0}'", (object) parameters.AppDomainName);
    // A running instance cannot be uninstalled and must be stopped first. After uninstall, the
    // control instance is told the status is Disabled.
    if (this.IsInstanceRunning(parameters.AppDomainName))
      throw new Exception("Instance can not be uninstalled when it is running");
    InstanceServiceUtil.Uninstall(parameters.AppDomainName);
    // The status update is keyed by InstanceId, not by the AppDomainName used for the service.
    ControlInstanceCommunicationProxy.SetUserInstanceStatus(parameters.InstanceId, InstanceStatus.Disabled, "Instance disabled");
  }

  public override bool IsInstanceRunning(string instanceName)
  {
    // Any exception from the status query counts as not running, so UninstallUserInstance goes on
    // to call Uninstall in that case.
    try
    {
      return InstanceServiceUtil.GetStatus(instanceName) == ServiceControllerStatus.Running;
    }
    catch
    {
      return false;
    }
  }

  public override bool IsInstanceInstalled(string instanceName)
  {
    return InstanceServiceUtil.IsInstalled(instanceName);
  }
}
