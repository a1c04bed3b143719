using System;
using System.Linq;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using Xunit;

namespace RalroRel.Tests
{
	[Collection("Server")]
	public class CodeBucketCacheTests
	{
		private readonly ServerFixture server;

		public CodeBucketCacheTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Once a file is removed from a code bucket, the cached bucket data the next compile writes
		/// from holds it no more (the stored row's data is empty, and the cached copy is read again).
		/// </summary>
		[Fact]
		public void ARemovedFileLeavesTheCachedBucketData()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				FileData file = new FileData("Removed.cs", Encoding.UTF8.GetBytes("namespace CodeBucketCache { public class Removed { } }"));
				CodeBucketService.Instance.AddOrUpdateCodeBucket(system, "CodeBucketCache", new[] { file }, new AbstractAssemblyReference[0], BucketUpdateType.Override);
				CodeBucketService.Instance.RemoveCodeBucketCodeFiles(system, "CodeBucketCache", new[] { "Removed.cs" });
				CodeBucketData data = EntityCache<CodeBucketData>.GetCache().AllEntities.Single(d => d.CodeBucketName == CodeBucketService.GetFlavouredName("CodeBucketCache"));
				Assert.Empty(data.CodeFiles);
			}
		}

		/// <summary>
		/// An existing code bucket updated with other references keeps the new references.
		/// </summary>
		[Fact]
		public void AnUpdatedBucketTakesTheNewReferences()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string bucket = "CodeBucketReferences" + Guid.NewGuid().ToString("N");
				FileData file = new FileData("Referencing.cs", Encoding.UTF8.GetBytes("namespace " + bucket + " { public class Referencing { } }"));
				CodeBucketService.Instance.AddOrUpdateCodeBucket(system, bucket, new[] { file }, new AbstractAssemblyReference[0], BucketUpdateType.Override);
				CodeBucketService.Instance.AddOrUpdateCodeBucket(system, bucket, new[] { file }, new AbstractAssemblyReference[] { new AssemblyNameReference("System.Xml") }, BucketUpdateType.Merge);
				Assert.Contains(CodeBucketService.Instance.GetCodeBucketReferences(system, bucket), r => ((AssemblyNameReference)r).AssemblyName == "System.Xml");
			}
		}
	}
}
