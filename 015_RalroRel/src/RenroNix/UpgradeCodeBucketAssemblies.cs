/*
 * Upgrade step that rebuilds all code buckets only when three conditions hold: the module
 * installation has changes, the compiled assembly exists, and the install file time is later than
 * the assembly's last write time. It backs up the old file first and logs a build failure instead
 * of throwing it.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace RenroNix;

public class UpgradeCodeBucketAssemblies : IBootInitializable, IInializableOrder, IInitializeUpgrade
{
  public void Initialize()
  {
    _ = typeof (XAttribute).AssemblyQualifiedName;
    string path = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
    if (!TorveNor.Utilities.Service.ServiceModuleInstallation.HasAnyChanges || !File.Exists(path))
      return;
    FileInfo fileInfo = new FileInfo(path);
    // For example, an install time equal to or earlier than the assembly's write time returns here
    // and leaves the assembly as it is.
    if (TorveNor.Utilities.Service.ServiceModuleInstallation.GetInstallFileTime() <= fileInfo.LastWriteTime)
      return;
    FileUtilities.BackupFile(new FileInfo(path), 5);
    try
    {
      CodeBucketHelper.BuildAndCompileAllCodeBuckets(null, true, null);
    }
    catch (Exception ex)
    {
      log.Error(ex);
    }
  }

  private Log log = new Log("BootInitialization");

  public int Ordinal => 1499;

  public InitializableHost[] Environments => new InitializableHost[3]
  {
    InitializableHost.User,
    InitializableHost.Control,
    InitializableHost.Unmanaged
  };

  public InitializablePhase Phase => InitializablePhase.SystemBoot;

  public string Name => "Upgrade Code Bucket Assemblies";

  public Version OnlyRunIfUpgradingFrom => new Version(2, 0);
}
