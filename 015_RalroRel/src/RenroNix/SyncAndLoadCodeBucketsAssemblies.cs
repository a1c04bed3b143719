/*
 * System-boot step that prepares this instance's compiled code bucket assembly. It first syncs
 * OData reference assemblies and clears the subfolders of the assemblies directory, then checks
 * for the assembly file. If the file is absent, it regenerates data structure code buckets and
 * rebuilds everything. If the file is present but no code bucket headers match, it clears the code
 * bucket folders and deletes the file. Otherwise it installs the file and rebuilds only if that
 * fails. Failures inside these branches are logged, not thrown.
 */
using System;
using System.IO;
using System.Xml.Linq;
using TorveNor.Design.DataStructure;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ExternalServiceReference;
using TorveNor.Utilities.CodeGeneration.CodeBucket;

namespace RenroNix;

public class SyncAndLoadCodeBucketsAssemblies : IBootInitializable, IInializableOrder
{
  public void Initialize()
  {
    // Naming XAttribute makes the runtime load System.Xml.Linq before the code bucket work starts.
    _ = typeof (XAttribute).AssemblyQualifiedName;
    ODataUtility.SyncExternalODataReferenceAssemblies();
    // Only subdirectories are removed, so the assembly file, which sits directly in this
    // directory, survives.
    SyncAndLoadCodeBucketsAssemblies.CleanUpBucketAssembliesDirectories();
    string path = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
    if (!File.Exists(path))
    {
      try
      {
        DataStructureService.UpdateDataStructureCodeBuckets();
        CodeBucketHelper.BuildAndCompileAllCodeBuckets(null, true, null);
      }
      catch (Exception ex)
      {
        log.Error(ex);
      }
    }
    else
    {
      FileInfo fileInfo = new FileInfo(path);
      CodeBucketHeader[] codeBucketHeaderArray = new ORM<CodeBucketHeader>().Fetch(CodeBucketService.GetFlavourConditions(null), false, false);
      if (codeBucketHeaderArray == null || codeBucketHeaderArray.Length == 0)
      {
        try
        {
          // Per-folder delete errors are caught inside the cleanup, so the file delete is still
          // attempted after them.
          SyncAndLoadCodeBucketsAssemblies.CleanUpCodeBucketsDirectories();
          File.Delete(fileInfo.FullName);
        }
        catch (Exception ex)
        {
          log.Error(ex);
        }
      }
      else
      {
        try
        {
          CodeBucketHelper.InstallCodeBucketAssembly(path);
        }
        catch (Exception ex)
        {
          log.Error(ex, "error loading code buckets");
          // Falls back to the same rebuild used when the file is missing.
          try
          {
            DataStructureService.UpdateDataStructureCodeBuckets();
            CodeBucketHelper.BuildAndCompileAllCodeBuckets(null, true, null);
          }
          catch (Exception ex2)
          {
            log.Error(ex2);
          }
        }
      }
    }
  }

  private Log log = new Log("BootInitialization");

  public int Ordinal => 1500;

  public InitializableHost[] Environments => new InitializableHost[3]
  {
    InitializableHost.User,
    InitializableHost.Control,
    InitializableHost.Unmanaged
  };

  public InitializablePhase Phase => InitializablePhase.SystemBoot;

  public string Name => "Sync and Load User Generated (Code Bucket) Assemblies";

  /// <summary>
  /// A failed directory delete is logged and the loop moves on. An exception from listing the
  /// directories is not caught here.
  /// </summary>
  public static void CleanUpBucketAssembliesDirectories()
  {
    foreach (DirectoryInfo directory in new DirectoryInfo(Settings.InstanceSettings.CodeBucketsAssembliesDirectory).GetDirectories())
    {
      try
      {
        FileUtilities.DirectoryDelete(directory.FullName, true);
      }
      catch (Exception ex)
      {
        new Log("Utilities").Error(ex, $"error deleting temp bucket assembly directory '{directory.FullName}'");
      }
    }
  }

  public static void CleanUpCodeBucketsDirectories()
  {
    foreach (DirectoryInfo directory in new DirectoryInfo(Settings.InstanceSettings.CodeBucketsDirectory).GetDirectories())
    {
      try
      {
        FileUtilities.DirectoryDelete(directory.FullName, true);
      }
      catch (Exception ex)
      {
        new Log("Utilities").Error(ex, $"error deleting code bucket temp directory '{directory.FullName}'");
      }
    }
  }
}
