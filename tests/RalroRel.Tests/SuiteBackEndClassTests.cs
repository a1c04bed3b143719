using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// Back-end test classes of the platform's suite (013_JaltaTec) that have no category, run
	/// in the server as the platform's runner runs each class (UnitTestController.RunNativeUnitTest).
	/// </summary>
	[Collection("Server")]
	public class SuiteBackEndClassTests
	{
		private readonly ServerFixture server;

		public SuiteBackEndClassTests(ServerFixture server)
		{
			this.server = server;
		}

		private FrameworkUnitTestResult[] Run(string className, string methodName = null)
		{
			Assert.Null(server.Failure);
			Type type = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "JaltaTec")
				.GetTypes().First(t => t.Name == className);
			return UnitTestController.RunNativeUnitTest(type, false, methodName);
		}

		/// <summary>
		/// Uploads, reads back, moves, rewrites and deletes stored files by their ids.
		/// </summary>
		[Fact]
		public void FileReferenceServiceTestsPass()
		{
			Assert.All(Run("FileReferenceServiceTests"), r => Assert.True(r.ResultName == "Pass", r.ID + ": " + r.Details + " " + r.Notes));
		}

		/// <summary>
		/// A batch through a staging table, stored twice with one name changed, leaves one row per
		/// entity with the new name.
		/// </summary>
		[Fact]
		public void BatchInsertThroughStagingUpdatesItsRows()
		{
			Assert.All(Run("BatchInsertTests", "BatchStagingDuplicate"), r => Assert.True(r.ResultName == "Pass", r.ID + ": " + r.Details + " " + r.Notes));
		}

		/// <summary>
		/// An account allowed to impersonate another one gets its account; one that is not is refused.
		/// </summary>
		[Fact]
		public void ImpersonationUtilityTestsPass()
		{
			Assert.All(Run("ImpersonationUtilityTests"), r => Assert.True(r.ResultName == "Pass", r.ID + ": " + r.Details + " " + r.Notes));
		}
	}
}
