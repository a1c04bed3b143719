using System.Collections.Generic;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using Xunit;

namespace TorveNor.Tests
{
	public class FlowStepMappingTests
	{
		/// <summary>
		/// Setting a step's input mappings again with one more mapping tells the wrapped step only
		/// of that new mapping; the one it already had is neither added nor removed.
		/// </summary>
		[Fact]
		public void SettingMappingsReportsOnlyTheNewMapping()
		{
			MappingListener listener = new MappingListener();
			FlowStep step = new FlowStep { WrappedStep = listener };
			SelectValueInputMapping list = new SelectValueInputMapping { InputDataName = "List", DataPath = "Orders" };
			step.InputMapping = new IInputMapping[] { list };
			listener.Added.Clear();

			IgnoreInputMapping count = new IgnoreInputMapping { InputDataName = "Count" };
			step.InputMapping = new IInputMapping[] { list, count };

			Assert.Equal(new IInputMapping[] { count }, listener.Added);
			Assert.Empty(listener.Removed);
		}

		private class MappingListener : IFlowAwareInputMappingChanged, IDataConsumer
		{
			public DataDescription[] InputData { get; } = { new DataDescription(typeof(string), "List", true), new DataDescription(typeof(int), "Count") };
			public List<IInputMapping> Added { get; } = new List<IInputMapping>();
			public List<IInputMapping> Removed { get; } = new List<IInputMapping>();
			public Flow Flow { get; set; }
			public FlowStep FlowStep { get; set; }

			public void MappingAdded(IInputMapping mapping)
			{
				Added.Add(mapping);
			}

			public void MappingRemoved(IInputMapping mapping)
			{
				Removed.Add(mapping);
			}
		}
	}
}
