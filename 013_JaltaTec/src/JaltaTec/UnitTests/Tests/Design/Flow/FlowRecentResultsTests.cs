/*
 * Runs flows through profiling, debugging and synchronous execution, then checks what each run
 * leaves in the engine's shared RecentResults list or in stored sample data. Each recent-results
 * test tags its run with a fresh GUID tracking id, waits a fixed five seconds, then looks the
 * entry up by that id, so runs from different tests in the shared static list stay apart. The
 * sample-data tests register a throwaway flow element with a given behavior type, run it with Name
 * and Age inputs, and expect a stored sample equal to those inputs.
 */
using System;
using System.Linq;
using System.Threading;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using JaltaTec.UnitTests.Web;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Logging;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
	public class FlowRecentResultsTests : AuthenticatedTest
	{
		/// <summary>
		/// Flow run by all four recent-results tests; CheckShouldAddResult expects its first result
		/// to carry a string pair named output.
		/// </summary>
		const string REMEMBER_TO_RECENTS_FLOW_ID = "657f8bea-57b7-11e9-b231-f8633fd1a537";

		public FlowRecentResultsTests() : base(true)
		{
		}

		public void ShouldAddResultToRecentList_ForProfiling_RememberToRecentsIsTrue()
		{
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
			// A new GUID per test is what makes this run's entry findable among everything else in
			// RecentResults.
			var trackingId = Guid.NewGuid().ToString();
			try
			{
				new FlowProfileService()
					.ProfileFlowWithDataAndTrackingId(userContext,
						new FlowProfileParameters
						{
							ContextId = null,
							FlowId = REMEMBER_TO_RECENTS_FLOW_ID,
							InputData = null,
							RememberToRecents = true,
							SampleId = null,
							TrackingId = trackingId,
							UnitTestId = null
						});

				// A fixed five-second pause is the only wait before the recent list is read; the
				// lookup finds nothing if the entry has not been recorded by then.
				Thread.Sleep(TimeSpan.FromSeconds(5));

				CheckShouldAddResult(trackingId);
			}
			finally
			{
				FlowEngine
					.RecentResults
					.ToList()
					.RemoveAll(result => result.FlowTrackingId == trackingId);
			}
		}

		public void ShouldNotAddResultToRecentList_ForProfiling_RememberToRecentsIsFalse()
		{
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
			var trackingId = Guid.NewGuid().ToString();
			try
			{
				new FlowProfileService()
					.ProfileFlowWithDataAndTrackingId(userContext,
						new FlowProfileParameters
						{
							ContextId = null,
							FlowId = REMEMBER_TO_RECENTS_FLOW_ID,
							InputData = null,
							RememberToRecents = false,
							SampleId = null,
							TrackingId = trackingId,
							UnitTestId = null
						});

				Thread.Sleep(TimeSpan.FromSeconds(5));

				// Absence is the expected outcome, so FirstOrDefault returning null is the passing
				// case.
				var runResult = FlowEngine.RecentResults.FirstOrDefault(item => (item.FlowTrackingId == trackingId));
				FrameworkUnitTestAssertion.AssertIsNull(runResult, "Recent results list should not contain result when RememberToRecents is Falsy");
			}
			finally
			{
				FlowEngine
					.RecentResults
					.ToList()
					.RemoveAll(result => result.FlowTrackingId == trackingId);
			}
		}

		public void ShouldAddResultToRecentList_ForDebugging_RememberToRecentsIsTrue()
		{
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
			var trackingId = Guid.NewGuid().ToString();
			try
			{
				// Debugging passes the tracking id as TopTrackingId plus a separate debugging id
				// made by adding a _debug suffix, yet the recent-results lookup still matches on
				// the plain tracking id.
				FlowDebugService.Instance.StartFlowDebug(userContext,
					new DebugParameters
					{
						FlowOrRuleId = REMEMBER_TO_RECENTS_FLOW_ID,
						FlowDebugType = FlowDebugType.Debug,
						DebuggingId = $"{trackingId}_debug",
						TopTrackingId = trackingId,
						RememberToRecents = true,
					});

				Thread.Sleep(TimeSpan.FromSeconds(5));

				CheckShouldAddResult(trackingId);
			}
			finally
			{
				FlowEngine
					.RecentResults
					.ToList()
					.RemoveAll(result => result.FlowTrackingId == trackingId);
			}
		}

		public void ShouldNotAddResultToRecentList_ForDebugging_RememberToRecentsIsFalse()
		{
			var userContext = WebTestConstants.CreatePasswordCredentialsUserContext();
			var trackingId = Guid.NewGuid().ToString();
			try
			{
				FlowDebugService.Instance.StartFlowDebug(userContext,
					new DebugParameters
					{
						FlowOrRuleId = REMEMBER_TO_RECENTS_FLOW_ID,
						FlowDebugType = FlowDebugType.Debug,
						DebuggingId = $"{trackingId}_debug",
						TopTrackingId = trackingId,
						RememberToRecents = false
					});

				Thread.Sleep(TimeSpan.FromSeconds(5));

				var runResult = FlowEngine.RecentResults.FirstOrDefault(item => (item.FlowTrackingId == trackingId));
				FrameworkUnitTestAssertion.AssertIsNull(runResult, "Recent results list should not contain result when RememberToRecents is Falsy");
			}
			finally
			{
				FlowEngine
					.RecentResults
					.ToList()
					.RemoveAll(result => result.FlowTrackingId == trackingId);
			}
		}

		/// <summary>
		/// Shared by both positive tests: finds the entry by tracking id, requires a
		/// CompletedResult state, then reads the first result's pair named output as a string and
		/// compares it with the expected literal. First throws when there are no results or no such
		/// pair, which also fails the test.
		/// </summary>
		private void CheckShouldAddResult(string trackingId)
		{
			var runResult = FlowEngine.RecentResults.FirstOrDefault(item => (item.FlowTrackingId == trackingId));
			FrameworkUnitTestAssertion.Assert(runResult.GetResultState() is CompletedResult, "Expected flow is completed");
			var result = (runResult.GetResultState() as CompletedResult);
			var value = result
				.Results.First()
				.ResultData.First(it => it.Name == "output").OutputValue as String;
			FrameworkUnitTestAssertion.Assert(value == "ALEX", "Expected value is 'ALEX'");
		}

		public void ShouldHaveSampleDataWithRecentRun_DefaultFlowBehavior() => ShouldHaveSampleDataWithRecentRun(typeof(DefaultFlowBehavior), GetDataDescriptionsToTestSampleData());

		public void ShouldHaveSampleDataWithRecentRun_TestFlowBehaviorWithProcessInputDataDeclaration() => ShouldHaveSampleDataWithRecentRun(typeof(TestFlowBehaviorWithProcessInputDataDeclaration));

		/// <summary>
		/// A string Name and an int Age, matching the DataPair values the sample test passes at run
		/// time; the behavior override below returns the same array.
		/// </summary>
		internal static DataDescription[] GetDataDescriptionsToTestSampleData() => new[]
		{
			new DataDescription(typeof(string), "Name"),
			new DataDescription(typeof(int), "Age")
		};

		/// <summary>
		/// When inputDataDescriptions is null the registration declares no inputs, so the Name/Age
		/// declarations can only come from the behavior type, as with
		/// TestFlowBehaviorWithProcessInputDataDeclaration.
		/// </summary>
		private void ShouldHaveSampleDataWithRecentRun(Type behaviorType, DataDescription[] inputDataDescriptions = null)
		{
			var sampleName = Guid.NewGuid().ToString();
			var info = new ElementRegistrationAssertInfo
			{
				Name = nameof(ShouldHaveSampleDataWithRecentRun),
				BehaviorTypeName = behaviorType.FullName,
				ElementTypes = new[] {ElementType.Flow},
				FolderId = "99f95bbf-3ffe-11e4-bee4-902b3460db21",
				InputData = inputDataDescriptions
			};
			ElementRegistrationAssertion.CreateAssertAndDelete(info, reg =>
			{
				var data = new DataPair[] {new DataPair("Name", "jon"), new DataPair("Age", 30)};
				// Any exception from the run is swallowed, so the sample checks below run whatever
				// the flow's outcome.
				try
				{
					FlowExecutionService.Instance.RunSyncFlowWithData(userContext, reg.ComponentRegistrationId, data);
				}
				catch
				{
					// ignored
				}

				Thread.Sleep(TimeSpan.FromSeconds(5));
				
				// The name passed here is the same one given to the registration in info.Name.
				var registeredSamples =
					SampleDataRegistration.GetSamples(reg.GetObject<IInputDataProvider>(true), nameof(ShouldHaveSampleDataWithRecentRun));
				FrameworkUnitTestAssertion.Assert(registeredSamples.IsNotEmpty(), "Expect to have a sample data created for recent run");
				// Only the first registered sample is compared; its stored data must equal the
				// Name/Age pairs passed to the run.
				var sampleData = SampleDataRegistration.GetSampleData(reg.GetObject<IInputDataProvider>(true), registeredSamples[0].Id);

				FrameworkUnitTestAssertion.AssertEqual(sampleData, data, "Expect to have a sample data equal to recent run input data");
			});

		}
	}

	public class TestFlowBehaviorWithProcessInputDataDeclaration : DefaultFlowBehavior
	{
		/// <summary>
		/// Ignores the flow and its declared inputs and returns the Name/Age declarations, so a
		/// flow with this behavior exposes those inputs even when its registration declares none.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData) => FlowRecentResultsTests.GetDataDescriptionsToTestSampleData();

		public override string Category => "Unit Tests";
	}
}
