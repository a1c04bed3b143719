/*
 * Installs or uninstalls a Windows service for one instance, using the details from
 * InstanceServiceUtil.InstallInfo that are read when the installer is constructed; construction
 * fails if none are set. Before install and before uninstall, it adds the instance name to the end
 * of the service command line in the installer context's assemblypath parameter.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using RalroRel.Utils;
using RenroNix.Instances;

namespace RenroNix;

[RunInstaller(true)]
public class InstanceServiceInstaller : Installer
{
  private InstanceWindowsServiceInfo serviceInfo = InstanceServiceUtil.InstallInfo;

  public InstanceServiceInstaller()
  {
    if (this.serviceInfo == null)
      throw new Exception("Instance windows service information is not defined");
  }

  /// <summary>
  /// Quotes a path that does not already start with a quote and appends the parameter after a
  /// space. For example, C:\x y\a.exe with inst becomes "C:\x y\a.exe" inst. An empty path stays
  /// unquoted, which gives " inst".
  /// </summary>
  protected virtual string AppendPathParameter(string path, string parameter)
  {
    if (path.Length > 0 && path[0] != '"')
      path = "\"" + path + "\"";
    return path + " " + parameter;
  }

  protected override void OnBeforeInstall(IDictionary savedState)
  {
    if (!string.IsNullOrEmpty(this.serviceInfo?.InstanceName))
    {
      this.Context.Parameters["assemblypath"] = this.AppendPathParameter(this.Context.Parameters["assemblypath"], this.serviceInfo.InstanceName);
    }
    base.OnBeforeInstall(savedState);
  }

  protected override void OnBeforeUninstall(IDictionary savedState)
  {
    if (!string.IsNullOrEmpty(this.serviceInfo?.InstanceName))
    {
      this.Context.Parameters["assemblypath"] = this.AppendPathParameter(this.Context.Parameters["assemblypath"], this.serviceInfo.InstanceName);
    }
    base.OnBeforeUninstall(savedState);
  }

  public override void Install(IDictionary stateSaver) => base.Install(stateSaver);

  public override void Uninstall(IDictionary savedState) => base.Uninstall(savedState);
}
