/*
 * Defines four flow behaviors that derive from DefaultFlowBehavior, each overriding only a few of
 * its settings: display name, category, whether results appear in recent results, gallery icon,
 * and in some cases the flow's inputs or outputs. The folder-aware and page-context behaviors add
 * string inputs to whatever the flow already declares. The batch behavior limits the flow to
 * synchronous steps, with no rollback, no flow storage and a recursion limit of Int32.MaxValue.
 * The sub-dialog behavior fixes the outputs to a ChangeData and Cancel pair, and when a flow ends
 * it stores the result in a shared time-bound cache keyed by the flow's tracking id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps.Behaviours;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using TorveNor.Utilities.Collections;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public class FolderAwareFlowBehavior : DefaultFlowBehavior
	{

		public override string Name
		{
			get { return "User Action Flow [Folder Aware]"; }
		}

		public override bool IncludeInRecentResults
		{
			get { return true; }
		}

		public override string Category
		{
			get
			{
				return "Reports";
			}
		}

		public override bool ShowFlowInputData(TorveNor.Design.Flow.Flow f)
		{
			return false;
		}

		public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
		{
			// A null inputData counts as empty, so the result always contains at least FolderId
			// and PageName. Both are appended after the existing inputs without checking whether
			// they are already declared.
			List<DataDescription> inputs = new List<DataDescription>(inputData ?? new DataDescription[] {});

			inputs.AddRange(new DataDescription[] {
				new DataDescription(typeof(string), "FolderId"),
				new DataDescription(typeof(string), "PageName")
			});

			return inputs.ToArray();
		}

        public override string CreateGalleryImage => "behavior icons|report-user-folder.svg";
    }

	public class PageContextAwareFlowBehaviour : DefaultFlowBehavior
	{
		public override string Category
		{
			get { return "Reports"; }
		}
		public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
		{
			// Unlike the folder-aware behavior, inputData goes straight to the List constructor,
			// so this method expects a non-null array.
			List<DataDescription> inputs = new List<DataDescription>(inputData);

			// The match needs both the name and a type whose short name equals String's. An
			// existing int PageContextId does not count, so a string PageContextId is added beside
			// it.
			if(!inputs.Any(s => (s.Name == "PageContextId" && s.Type.Name == typeof(string).Name)))
			{
				inputs.Add(new DataDescription(typeof(string), "PageContextId"));
			}
			return inputs.ToArray();
		}

        public override string CreateGalleryImage => "behavior icons|report-page.svg";
    }

	public class BatchProcessingFlowBehavior : DefaultFlowBehavior
	{
		public override string Name
		{
			get 
			{ 
				return "Batch Processing Flow";
			}
		}

		public override bool IncludeInRecentResults
		{
			get { return true; }
		}

		public override bool IsUserSettable 
		{
			get
			{
				return true;
			}
		}

		public override bool OnlySyncSteps 
		{
			get
			{
				return true;
			}
		}

		public override bool RollbackEnabled 
		{
			get
			{
				return false;
			}
		}

		public override int MaxRecursionLevel 
		{
			get
			{
				// Int32.MaxValue is the recursion cap, so nesting depth is not limited in
				// practice.
				return Int32.MaxValue;
			}
		}

		public override bool AllowFlowStorage 
		{
			get
			{
				return false;
			}
		}

        public override string CreateGalleryImage => "behavior icons|batch-processing.svg";
    }

	public class SubDialogDataFlowBehaviour : DefaultFlowBehavior
	{
		/// <summary>
		/// Static, so it is shared by every instance and thread. It is built with two 60-second
		/// time spans and filled only by OnFlowEnded.
		/// </summary>
		public static TimeBoundCache<string, AbstractResultState> SubDialogDataCache = new TimeBoundCache<string, AbstractResultState>(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));

		public override string Category
		{
			get
			{
				return "Forms";
			}
		}


		 public override bool ConstrainFlowOutputs 
		{
			get
			{
				return true;
			}
		}

		public override bool IncludeInRecentResults
		{
			get { return false; }
		}

		public override OutcomeScenarioData[] GetDefaultOutputs(TorveNor.Design.Flow.Flow f) 
		{
			// Only an EndStep named exactly ChangeData is used. If one exists, its input data
			// become the data of the ChangeData outcome, so the outputs follow that step.
			// Otherwise both outcomes are declared with no data.
			FlowStep returnStep = f.GetStepsOfType(typeof (EndStep)).FirstOrDefault(s => s.Name == "ChangeData");
			if (returnStep == null) 
			{
				return new OutcomeScenarioData[] 
				              {
					              new OutcomeScenarioData("ChangeData"), 
					              new OutcomeScenarioData("Cancel")
				              };
			}
			else 
			{
				return new OutcomeScenarioData[] 
				              {
					              new OutcomeScenarioData("ChangeData", (returnStep.WrappedStep as EndStep).InputData), 
					              new OutcomeScenarioData("Cancel")
				              };
			}
		}

		public override string Name
		{
			get 
			{
				return "Sub Dialog Data Flow";
			}
		}

		public override bool IsUserSettable 
		{
			get
			{
				return true;
			}
		}

		public override void OnFlowEnded(
			TorveNor.Design.Flow.Flow f,
			PrimaryFlowTrackingData data,
			AbstractResultState result)
		{
			// The base handling runs first, then the result is cached under the top tracking
			// data's FlowTrackingID.
			base.OnFlowEnded(f, data, result);
			SubDialogDataCache.TryAdd(data.FlowTrackingID, result);
		}

        public override string CreateGalleryImage => "behavior icons|sub-dialog.svg";
    }
}
