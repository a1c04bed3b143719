using System;
using System.Linq;
using System.Threading;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The property grid tests of the platform's suite (013_JaltaTec, PropertyGridTests), run in the
	/// server as the platform's runner runs a class (UnitTestController.RunNativeUnitTest), queued
	/// on the platform's thread job queue under the system user.
	/// </summary>
	[Collection("Server")]
	public class SuitePropertyGridTests
	{
		private readonly ServerFixture server;

		public SuitePropertyGridTests(ServerFixture server)
		{
			this.server = server;
		}

		private FrameworkUnitTestResult[] Run(string className, string methodName = null)
		{
			Assert.Null(server.Failure);
			Type type = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "JaltaTec")
				.GetTypes().First(t => t.Name == className);
			FrameworkUnitTestResult[] results = null;
			Exception error = null;
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob(() =>
				{
					try
					{
						using (UserContextHolder.RegisterAsRoot(new SystemUserContext()))
						{
							results = UnitTestController.RunNativeUnitTest(type, false, methodName);
						}
					}
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				}), "SUITE PROPERTY GRID TESTS");
				Assert.True(done.WaitOne(TimeSpan.FromMinutes(5)), className + " did not finish");
			}
			Assert.Null(error);
			return results;
		}

		/// <summary>
		/// Every property editor offered by name for a flow's inputs (the runtime selectable ones)
		/// can be made from its name, the element picker of references among them.
		/// </summary>
		[Fact]
		public void EveryRuntimeSelectableEditorCanBeCreated()
		{
			FrameworkUnitTestResult[] results = Run("PropertyGridTests");
			Assert.NotEmpty(results);
			Assert.All(results, r => Assert.True(r.ResultName == "Pass", r.ID + ": " + r.Details + " " + r.Notes));
		}
	}
}
