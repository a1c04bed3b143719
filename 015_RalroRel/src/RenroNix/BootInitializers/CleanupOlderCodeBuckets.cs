/*
 * On upgrade from below 3.0.0.18224, cleans the code bucket directories and then renames the
 * pending and current code bucket assemblies with an upgrade marker.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using System;
using System.IO;

namespace RenroNix.BootInitializers
{
	public class CleanupOlderCodeBuckets : IBootInitializable, IInitializeUpgrade
	{
		#region IBootInitializable Members

		public void Initialize()
		{
			SyncAndLoadCodeBucketsAssemblies.CleanUpCodeBucketsDirectories();

			string fileName = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, $"{CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME}.next");
			// A pending assembly with the .next suffix becomes .upgrade.next; copying with
			// overwrite and then deleting replaces any copy left by an earlier run.
			if (File.Exists(fileName))
			{
				string upgradeFileName = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, $"{CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME}.upgrade.next");
				File.Copy(fileName, upgradeFileName, true);
				File.Delete(fileName);
			}

			string fileName2 = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME);
			// The current assembly gets the same treatment with the .upgrade suffix, so once both
			// blocks finish neither original file name is left in the directory.
			if (File.Exists(fileName2))
			{
				string upgradeFileName = Path.Combine(Settings.InstanceSettings.CodeBucketsAssembliesDirectory, $"{CodeBucketHelper.CODE_BUCKETS_ASSEMBLY_FILE_NAME}.upgrade");
				File.Copy(fileName2, upgradeFileName, true);
				File.Delete(fileName2);
			}
		}

		public int Ordinal
		{
			get
			{
				return 1490;
			}
		}

		public TorveNor.ServiceLayer.InitializableHost[] Environments
		{
			get { return new TorveNor.ServiceLayer.InitializableHost[] { TorveNor.ServiceLayer.InitializableHost.Unmanaged, TorveNor.ServiceLayer.InitializableHost.User, TorveNor.ServiceLayer.InitializableHost.Control }; }
		}

		public TorveNor.ServiceLayer.InitializablePhase Phase
		{
			get { return TorveNor.ServiceLayer.InitializablePhase.SystemBoot; }
		}

		public string Name
		{
			get { return "Clean Up Older Code Buckets"; }
		}

		public Version OnlyRunIfUpgradingFrom
		{
			get
			{
				// BaseInstance compares with a strict less-than, so an upgrade from exactly
				// 3.0.0.18224 skips this step.
				return new Version("3.0.0.18224");
			}
		}

		#endregion
	}
}
