/*
 * Runs five stored flows synchronously as the current user, each picked by id and labelled by the
 * comment above its test, and checks how null values reach invoked methods. Three flows must
 * finish. One of them must also return false as its first output, and the other two need only
 * return non-null result data. The other two flows must fail, either with a BusinessRuleException
 * or with a LoggedException that wraps one.
 */
using System;
using System.Linq.Expressions;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Tests.Design.Flow.InvokeMethodTests
{
	[FrameworkUnitTestCategory("InvokeMethodSteps", "Flows")]
	public class InvokeMethodStepTests: IUnitTest
	{
		// Plugin Step > DefaultNotThrowError
		public void DoNotThrowErrorIfNullForNotNullable()
		{
			string flowId = "3a143c02-a956-11e9-9ead-2016d8b5209f";
			FlowCompletedInstruction r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);

			// The first output's OutputValue is unboxed to bool and must be false. An empty result
			// array or a non-bool value throws rather than failing the assertion.
			DataPair[] outputData = r.ResultData;

			// Assert the Flow Completes without throwing a NullReferenceException because the method was not null-safe
			FrameworkUnitTestAssertion.Assert(!(bool)outputData[0].OutputValue, "Wrong Flow Result");
		}

		// Plugin Step > RegularThrowError
		public void ThrowsErrorIfNullForNotNullable()
		{
			string flowId = "cd1f071e-a955-11e9-9ead-2016d8b5209f";
			try
			{
				FlowCompletedInstruction r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
				DataPair[] outputData = r.ResultData;
				// If AssertAlways throws, that exception is caught below and checked against the
				// expected error types like any other.
				FrameworkUnitTestAssertion.AssertAlways("Flow Should Throw Error");
			}
			catch (Exception e)
			{
				// Unlike the rule-step tests, a LoggedException here must wrap a
				// BusinessRuleException, not ErrorRunningFlowStep.
				FrameworkUnitTestAssertion.Assert(e is BusinessRuleException || (e is LoggedException le && le.InnerException is BusinessRuleException), "Wrong Flow error");
				return;
			}
			FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
		}
		// Plugin Step > TreatNothingEqualsToNullableNull
		// We should treat/emit the value "Decisions.Nothing" as a normal "null" value
		public void NothingsIsTreatedAsEqualToNull()
		{
			string flowId = "af91e22e-b3ae-11e9-9eb1-2016d8b5209f";
			FlowCompletedInstruction r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
			DataPair[] outputData = r.ResultData;
			// Assert the Flow Completes without throwing an exception because the method was not null-safe
			FrameworkUnitTestAssertion.AssertNotNull(outputData, "Wrong Flow Result", new object[0]);
		}

		// Invoke > AllowNullability
		public void DoNotThrowErrorIfNullForStringMethod()
		{
			// This flow must complete and return result data, which shows a null value reached the
			// string method without an error.
			string flowId = "9cde4565-26ff-11ea-819c-9eb6d0e0433d";
			FlowCompletedInstruction r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
			DataPair[] outputData = r.ResultData;
			// Assert the Flow Completes without throwing an exception because the method was not null-safe
			FrameworkUnitTestAssertion.AssertNotNull(outputData, "Wrong Flow Result", new object[0]);
		}
		// Invoke > NotNullException
		public void ThrowErrorIfNullForStringMethod()
		{
			// This flow must stop with an error when the string method gets a null; completing
			// normally fails the test.
			string flowId = "e6c20c8c-270e-11ea-819c-9eb6d0e0433d";
			try
			{
				FlowCompletedInstruction r = TorveNor.Design.Flow.Service.Execution.FlowExecutionService.Instance.RunSyncFlow(UserContextHolder.GetCurrent(), flowId);
				DataPair[] outputData = r.ResultData;
				FrameworkUnitTestAssertion.AssertAlways("Flow Should Throw Error");
			}
			catch (Exception e)
			{
				// Accepts the same two error shapes as the plugin-step case above.
				FrameworkUnitTestAssertion.Assert(e is BusinessRuleException || (e is LoggedException le && le.InnerException is BusinessRuleException), "Wrong Flow error");
				return;
			}
			FrameworkUnitTestAssertion.AssertAlways("Error not thrown");
		}

	}
}
