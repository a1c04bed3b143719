using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Sorts a collection with a sub-flow of CollectionSortFlowBehavior, which the step makes when it
	/// is added to a flow (id: the flow's id, ".", the step's id). The sub-flow gets two items as
	/// FirstEntity and SecondEntity and ends in the outcome that tells which sorts first. Its item
	/// type, flow data, validation, copy, export and delete are those of CollectionFilterStep.
	/// </summary>
	[ShapeImageAndColorProvider(null, "flow step images|sort.svg")]
	[Writable]
	[AutoRegisterStep("Collection Sort Step", "InputCollection", typeof(object), true, "Data", "List")]
	public class CollectionSortStep : CollectionFilterStep, ISyncStep, IAddedToFlow
	{
		public const string SORT_OUTPUT_PATH = "Sorting complete";
		public const string FIRST_FIRST = "Entity First Sorts First";
		public const string SECOND_FIRST = "Entity Second Sorts First";
		public const string SAME = "Entity First and Second Sorted the Same";

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] {
					new OutcomeScenarioData(SORT_OUTPUT_PATH,
						Type != null ? new DataDescription[] { new DataDescription(Type, "SortedArray", true) } : new DataDescription[0])
				};
			}
		}

		public new ResultData Run(StepStartData data)
		{
			List<object> items = (data.Data["InputCollection"] as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
			ElementRegistration associatedRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), AssociatedFlowId);
			if (associatedRegistration == null)
			{
				throw new LoggedException("ElementRegistration not found for CollectionSortStep");
			}

			List<DataPair> additionalParameters = new List<DataPair>();
			if (ExposeAllFlowData)
			{
				foreach (DataPair pair in FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs())
				{
					if (pair.Name == "FirstEntity" || pair.Name == "SecondEntity")
						pair.Name = DUPLICATE_INPUT_NAME_PREFIX + pair.Name;
					additionalParameters.Add(pair);
				}
			}

			string registrationId = associatedRegistration.ComponentRegistrationId;
			using (DebugFlowContext.CreateDebugContext(data.FlowTrackingID))
			{
				Comparison<object> compare = (first, second) =>
				{
					var pairs = new[] { new DataPair("FirstEntity", first), new DataPair("SecondEntity", second) }.Concat(additionalParameters).ToArray();
					switch (FlowEngine.StartSyncFlow(registrationId, pairs).ResultName)
					{
						case FIRST_FIRST: return -1;
						case SECOND_FIRST: return 1;
						default: return 0;
					}
				};
				// A stable insertion sort: items that sort the same keep their order.
				for (int i = 1; i < items.Count; i++)
				{
					object item = items[i];
					int j = i - 1;
					while (j >= 0 && compare(items[j], item) > 0)
					{
						items[j + 1] = items[j];
						j--;
					}
					items[j + 1] = item;
				}
			}

			return new ResultData(SORT_OUTPUT_PATH, new Dictionary<string, object> { { "SortedArray", items.ToArray() } });
		}

		public new void AddedToFlow()
		{
			if (!string.IsNullOrEmpty(AssociatedFlowId) && ElementRegistrationUtils.Exists(AssociatedFlowId))
			{
				return;
			}

			AssociatedFlowId = Flow.Id + "." + FlowStep.Id;
			var registration = ElementRegistrationUtils.Create(UserContextHolder.GetCurrent(), FlowStep.Flow.FolderId, Flow.Name + "_" + FlowStep.Name, null, ElementType.Flow, null, AssociatedFlowId, true);

			var newFlow = new Flow(registration.EntityName);
			newFlow.SetFlowBehaviorType(typeof(CollectionSortFlowBehavior));
			// The new flow's end step, or a new one, becomes the first outcome, and one end step is
			// added for each of the two others. The first is named last, as the first end step of a
			// flow takes the outcome "Done" when it is added.
			var endStep = newFlow.Steps?.FirstOrDefault(f => f.Step is EndStep);
			if (endStep == null)
			{
				endStep = new FlowStep(new EndStep(FIRST_FIRST)) { X = 0, Y = 430, Width = 200, Height = 50 };
				newFlow.AddStep(endStep);
			}
			newFlow.AddStep(new FlowStep(new EndStep(SECOND_FIRST)) { Name = SECOND_FIRST, X = 200, Y = 430, Width = 200, Height = 50 });
			newFlow.AddStep(new FlowStep(new EndStep(SAME)) { Name = SAME, X = 420, Y = 430, Width = 200, Height = 50 });
			((EndStep)endStep.Step).OutcomeName = FIRST_FIRST;
			endStep.Name = FIRST_FIRST;

			ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, ObjectGraphSerializer.Serialize(newFlow));
		}
	}
}
