/*
 * Keeps a process-wide, in-memory list of flow execution instructions and hands them out per user
 * and per top-level flow. InstructionStorage owns the list behind a lock and removes stale entries
 * when it is read. InstructionStack is the public entry point: it maps any flow tracking id to its
 * top-level id, drops duplicate closing instructions on push, and on Pop returns the
 * highest-ranked pending instruction and marks it as being processed. Pop does not delete
 * anything. Processed instructions stay visible to includeCompleted queries until they are removed
 * explicitly or pruned by age. Per-thread flags record whether the current thread runs in the
 * background.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Context;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.Utilities.IO;
using TorveNor.Utilities.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
	public static class InstructionStorage
	{
		private static DateTime nextCheckTime = DateTime.UtcNow;
		static List<FlowExecutionStateInstruction> instructions = new List<FlowExecutionStateInstruction>();
		static object lockObject = new object();
		private static FlowExecutionStateInstruction[] GetArray()
		{
			// nextCheckTime is set to the current time, so any later call runs the pruning pass
			// again.
			if (DateTime.UtcNow > nextCheckTime)
			{
				nextCheckTime = DateTime.UtcNow;
				FlowExecutionStateInstruction[] items = null;
				// A snapshot is taken under the lock, so the removals below do not change the
				// collection being enumerated. RemoveInstruction takes the lock again for each
				// item.
				lock (lockObject)
				{
					items = instructions.ToArray();
				}

				var checkTime = DateUtilities.Now().Subtract(TimeSpan.FromMinutes(1));

				// Age is measured from InstructionDateTime, not from when the instruction was
				// popped. For example, an instruction stamped 10:00 and popped at 10:00:50 is
				// removed on the first read after 10:01.
				foreach (var i in items.Where((i) => ((i.BeingProcessed) && (i.InstructionDateTime < checkTime))))
				{
					RemoveInstruction(i);
				}

				checkTime = DateUtilities.Now().Subtract(TimeSpan.FromMinutes(10));

				// Instructions not yet popped survive ten minutes before they are pruned.
				foreach (var i in items.Where((i) => ((!i.BeingProcessed) && (i.InstructionDateTime < checkTime))))
				{
					RemoveInstruction(i);
				}
			}

			lock (lockObject)
			{
				return instructions.ToArray();
			}
		}

		static public FlowExecutionStateInstruction[] GetInstructionsForUserAndFlow(string userid, string flowId, bool includeCompleted = false)
		{
			// Callers may pass a nested flow's tracking id. It is mapped to the top-level id, so
			// instructions are matched by TopFlowTrackingId across the whole flow tree.
			flowId = FlowEngine.GetTopFlowTrackingId(flowId);


			if (includeCompleted)
			{
				// includeCompleted also returns instructions already marked BeingProcessed.
				// Without it, only instructions that have not been popped are returned.
				return GetArray().Where((i) => ((i.TopFlowTrackingId == flowId) && (i.InstructionForUser == userid))).ToArray();
			}
			return GetArray().Where((i) => ((!i.BeingProcessed) && (i.TopFlowTrackingId == flowId) && (i.InstructionForUser == userid))).ToArray();
		}

		static public FlowExecutionStateInstruction[] GetInstructionsForFlow (string flowId, bool includeCompleted = false)
		{
			flowId = FlowEngine.GetTopFlowTrackingId (flowId);
			if (includeCompleted) return GetArray().Where((i) => ((i.TopFlowTrackingId == flowId))).ToArray();
			return GetArray().Where((i) => ((!i.BeingProcessed) && (i.TopFlowTrackingId == flowId))).ToArray();
		}


		static public void PushInstruction(FlowExecutionStateInstruction instruction)
		{
			lock (lockObject)
			{
				instructions.Add(instruction);
			}
		}

		static public void RemoveInstruction(FlowExecutionStateInstruction instruction)
		{
			lock (lockObject)
			{
				instructions.Remove(instruction);
			}
		}
	}

	public class InstructionStackCommunication
	{
		public void SendInstruction(FlowExecutionStateInstruction instruction)
		{
		}
	}

	public static class InstructionStack
	{
		/// <summary>
		/// ThreadStatic, so each thread has its own value, which starts as false.
		/// </summary>
		[ThreadStatic]
		private static bool isBackground;

		[ThreadStatic]
		internal static bool ExpectingResult;

		private static InstructionStackCommunication comm = new InstructionStackCommunication();

		private static readonly object popLock = new object();

		public static bool IsBackground
		{
			get { return isBackground; }
			// Turning background on clears ExpectingResult for this thread. Turning it off leaves
			// ExpectingResult unchanged.
			set
			{
				isBackground = value;
				if (isBackground) ExpectingResult = false;
			}
		}

		static public void Push(FlowExecutionStateInstruction instruction)
		{
			if (instruction == null) throw new ArgumentNullException("instruction");
			// On a background thread, a FlowCompletedInstruction is dropped without any error.
			if (IsBackground && instruction is FlowCompletedInstruction) return;

			// Only one unprocessed closing instruction (CloseFormSession or FlowCompleted) may
			// exist per user and top flow. A new one is discarded while another is pending.
			// Closing instructions that were already popped do not block a new one.
			if (instruction is CloseFormSessionInstruction || instruction is FlowCompletedInstruction)
			{
				FlowExecutionStateInstruction[] existing = InstructionStorage.GetInstructionsForUserAndFlow(instruction.InstructionForUser, instruction.TopFlowTrackingId, false);
				if (existing.Length != 0)
				{
					if (existing.Any((x) => x is CloseFormSessionInstruction || x is FlowCompletedInstruction)) return;
				}
			}

			InstructionStorage.PushInstruction(instruction);
			// The instruction is stored before it is sent, so it is already visible to Pop.
			comm.SendInstruction(instruction);
		}

		static public FlowExecutionStateInstruction GetInstructionsById(string flowTrackingId, string stepTrackingId)
		{
			flowTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
			// Processed instructions are included, so a step's instruction can still be found
			// after it has been popped.
			FlowExecutionStateInstruction[] found = InstructionStorage.GetInstructionsForFlow(flowTrackingId, true);
			if (found.Length == 0) return null;

			// Only instructions that carry a step tracking id are checked. The first match in
			// storage order is returned, or null if none match.
			return found.OfType<IFormInstructionWithStepTrackingId>().FirstOrDefault((i) => i.StepTrackingId == stepTrackingId) as FlowExecutionStateInstruction;
		}

		static public FlowExecutionStateInstruction RemoveInstructionById(string flowTrackingId, string stepTrackingId)
		{
			FlowExecutionStateInstruction instruction = GetInstructionsById(flowTrackingId, stepTrackingId);
			if (instruction != null) InstructionStorage.RemoveInstruction(instruction);
			return instruction;
		}

		static public FlowExecutionStateInstruction Pop(string userId, string flowTrackingId, bool onlyPeek = false)
		{
			flowTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
			FlowExecutionStateInstruction result = null;
			// popLock covers both the selection and the marking, so two concurrent Pop calls
			// cannot both take the same unprocessed instruction. Peeking marks nothing.
			lock (popLock)
			{
			FlowExecutionStateInstruction[] pending = InstructionStorage.GetInstructionsForUserAndFlow(userId, flowTrackingId, false);

			if (pending.Length == 0)
			{
				return null;
			}

			if (pending.Length == 1)
			{
				result = pending[0];
			}
			else
			{
				// The sort orders by rank, then by oldest InstructionDateTime. For example,
				// pending {EndForm at 10:00, NextForm at 10:05} returns NextForm, because rank 1
				// beats rank 3.
				Array.Sort(pending, new CompareInstructions());
				result = pending[0];
			}

			// With onlyPeek the instruction stays pending, so the next Pop returns it again.
			if (result != null && !onlyPeek) result.BeingProcessed = true;
			}

			// A suggestion is checked against live run data outside the lock. If its step has no
			// run data, a new close instruction is returned instead, carrying the top flow's
			// outputs when tracking data exists. That instruction is not stored, while the
			// suggestion remains marked as processed.
			if (result is SuggestNextFormInSessionInstruction)
			{
				SuggestNextFormInSessionInstruction suggestion = (SuggestNextFormInSessionInstruction)result;
				PrimaryFlowTrackingData topData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
				RunningStepData runData = topData?.GetFlowStepRunData(flowTrackingId, suggestion.StepTrackingId, false);
				if (runData == null)
				{
					if (topData != null)
					{
						return new CloseFormSessionInstruction()
						{
							FlowOutputs = topData.FlowOutputData.Select((d) => new DataPair(d.Key, d.Value)).ToArray()
						};
					}
					return new CloseFormSessionInstruction();
				}
			}

			return result;
		}

		/// <summary>
		/// Counts only instructions that have not been popped. The tracking id is mapped to its
		/// top-level id inside storage.
		/// </summary>
		static public int GetCount(string userId, string flowTrackingId)
		{
			return InstructionStorage.GetInstructionsForUserAndFlow(userId, flowTrackingId, false).Length;
		}

		/// <summary>
		/// Removes every instruction of the top flow, popped or not.
		/// </summary>
		static public void RemoveInstructionsForFlow(string flowTrackingId)
		{
			FlowExecutionStateInstruction[] found = InstructionStorage.GetInstructionsForFlow(flowTrackingId, true);
			if (found.Length != 0) Array.ForEach(found, (f) => InstructionStorage.RemoveInstruction(f));
		}

		static public void RemoveInstructionsByUserAndFlow(string accountId, string flowTrackingId)
		{
			// Only unprocessed instructions are removed here. Popped ones for this user stay until
			// the age-based pruning removes them.
			FlowExecutionStateInstruction[] found = InstructionStorage.GetInstructionsForUserAndFlow(accountId, flowTrackingId, false);
			if (found.Length != 0) Array.ForEach(found, (f) => InstructionStorage.RemoveInstruction(f));
		}

		private class CompareInstructions : System.Collections.IComparer, IComparer<FlowExecutionStateInstruction>
		{
			/// <summary>
			/// A lower rank is returned earlier. Types not listed get int.MaxValue, so they come
			/// last and are ordered by time among themselves.
			/// </summary>
			private static int GetRank(FlowExecutionStateInstruction instruction)
			{
				if (instruction is ExceptionResultInstruction) return 0;
				if (instruction is NextFormInSessionInstruction) return 1;
				if (instruction is SuggestNextFormInSessionInstruction) return 2;
				if (instruction is EndFormInstruction) return 3;
				return int.MaxValue;
			}

			public int Compare(FlowExecutionStateInstruction x, FlowExecutionStateInstruction y)
			{
				int rankX = GetRank(x);
				int rankY = GetRank(y);

				if (rankX != rankY) return rankX.CompareTo(rankY);
				return x.InstructionDateTime.CompareTo(y.InstructionDateTime);
			}

			/// <summary>
			/// For the non-generic comparer, any pair that is not two instructions compares as
			/// equal.
			/// </summary>
			public int Compare(object x, object y)
			{
				if (x is FlowExecutionStateInstruction && y is FlowExecutionStateInstruction)
				{
					return Compare((FlowExecutionStateInstruction)x, (FlowExecutionStateInstruction)y);
				}
				return 0;
			}
		}
	}
}
