/*
 * Collects jobs in a list held by a ThreadVariable named ContingentCommands so they can run later
 * as one batch. AddContingentStep creates the list on first use and appends to it.
 * RunContingentSteps either queues each job on ThreadJobService stamped with the current time or
 * runs each inline, then drops the list. CancelContingentSteps drops it without running anything.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow
{
	[ShapeImageAndColorProvider(null, "flow step images|system.svg")]
	[AutoRegisterMethodsOnClass(true, "Flow Management", "Contingent Steps")]
	public static class ContingentStepManager
	{
		private static ThreadVariable<List<IThreadJob>> contingentCommands = new ThreadVariable<List<IThreadJob>>("ContingentCommands");

		[ExcludeMethodOnAutoRegister]
		public static void AddContingentStep(IThreadJob job)
		{
			if (contingentCommands.Value == null)
			{
				contingentCommands.Value = new List<IThreadJob>();
			}
			contingentCommands.Value.Add(job);
		}

		[ExcludeMethodOnAutoRegister]
		public static IThreadJob[] GetContingentSteps()
		{
			// do we have any steps yet this thread?
			if (contingentCommands.Value != null)
			{
				// Returns a copy, so changes to the array leave the stored list untouched.
				return contingentCommands.Value.ToArray();
			}
			else
			{
				return new IThreadJob[0];
			}
		}

		public static void RunContingentSteps(bool onAnotherThread = true)
		{
			if (HasContingentSteps())
			{
				if (onAnotherThread)
				{
					// we're going to run these
					Array.ForEach(contingentCommands.Value.ToArray(), tj => ThreadJobService.AddToQueue(DateUtilities.Now(), tj));
				}
				else
				{
					// Inline jobs run in order on the calling thread; if one throws, the remaining
					// jobs are skipped and the list is kept.
					Array.ForEach(contingentCommands.Value.ToArray(), tj => tj.Run());
				}
				// remove so they won't run again
				contingentCommands.Value = null;
			}
		}

		public static bool HasContingentSteps()
		{
			return (contingentCommands.Value != null && contingentCommands.Value.Count > 0);
		}

		public static void CancelContingentSteps()
		{
			contingentCommands.Value = null;
		}
	}
}
