/*
 * Contract for named code buckets. Callers add or update a bucket's code files and assembly
 * references, read them back, remove files, and fetch its CodeBucketHeader. AddOrUpdateCodeBucket
 * has six overloads. The shortest takes only the name, files and references. The others add
 * dependents to ignore, a BucketUpdateType, or both. The two longest take a BucketUpdateType,
 * dependents not to rebuild and tempCompile and unsafeStorage flags, and the last of them adds
 * forceCompile. Unlike the other service interfaces here, it carries no ServiceContract or
 * OperationContract attributes.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using System.ServiceModel.Description;

namespace TorveNor.ServiceLayer.Services.CodeBucket
{
	public enum BucketUpdateType
	{
		Override,
		Merge
	}
	public interface ICodeBucketService
	{
		void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references);

		void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, string[] dependentsToIgnore);

		void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType);

		void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToIgnore);

		void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToNotRebuild, bool tempCompile, bool unsafeStorage);

        void AddOrUpdateCodeBucket(AbstractUserContext userContext, string name, FileData[] codeFiles, AbstractAssemblyReference[] references, BucketUpdateType updateType, string[] dependentsToNotRebuild, bool tempCompile, bool unsafeStorage, bool forceCompile);

		FileData[] GetCodeBucketCodeFiles(AbstractUserContext userContext, string name);

		/// <summary>
		/// RemoveCodeBucketCodeFiles and RemoveCodeBucketCodeFilesUnsafe take identical parameters,
		/// so only the method chosen tells them apart.
		/// </summary>
		void RemoveCodeBucketCodeFiles(AbstractUserContext userContext, string bucketName, string[] filesNames);

		void RemoveCodeBucketCodeFilesUnsafe(AbstractUserContext userContext, string bucketName, string[] filesNames);

		AbstractAssemblyReference[] GetCodeBucketReferences(AbstractUserContext userContext, string name);

		CodeBucketHeader GetCodeBucket(AbstractUserContext userContext, string name);
	}
}
