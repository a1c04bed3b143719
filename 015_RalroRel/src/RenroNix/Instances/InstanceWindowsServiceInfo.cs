/*
 * Holds one instance's Windows service settings: name, dependencies, description and run-as
 * account. The account defaults at construction to the current Windows identity and the settings'
 * service password, and ServiceName is recomputed from InstanceName on every read.
 */
using System.Security.Principal;
using RalroRel.Utils;
using TorveNor.ServiceLayer;

namespace RenroNix.Instances;

public class InstanceWindowsServiceInfo
{
  public string Description { get; set; } = "Decisions Instance Service";

  public string AccountName { get; set; } = WindowsIdentity.GetCurrent().Name;

  public string AccountPassword { get; set; } = Settings.GetSettings().GetServiceAccountPassword();

  public InstanceWindowsServiceInfo(string name, string[] dependsOn = null)
  {
    this.InstanceName = name;
    this.ServicesDependedOn = dependsOn;
  }

  public string InstanceName { get; set; }

  public string ServiceName => InstanceServiceUtil.GetInstanceServiceName(this.InstanceName);

  public string[] ServicesDependedOn { get; private set; }
}
