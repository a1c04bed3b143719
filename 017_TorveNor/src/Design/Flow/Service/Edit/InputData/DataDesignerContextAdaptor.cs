/*
 * Exposes one context provider node, addressed by editing context id and path, as an
 * IInputDataDesigner. The constructor takes a snapshot of the node and throws a
 * BusinessRuleException if its editor configuration marks it Readonly. Title, CanLoadSampleSetKey
 * and CanEditMappings are read from that stored snapshot. The input design is read from a fresh
 * snapshot on each call and saved back as a DataPair named "value".
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public class DataDesignerContextAdaptor : IInputDataDesigner, IEntityPathProvider
	{
		private readonly string[] path;
		private readonly string editingContextId;
		private readonly ContextProviderNode node;

		public DataDesignerContextAdaptor(string editingContextId, string[] path)
		{
			// This snapshot is kept in the node field and read by every configuration getter.
			node = ContextProviderService.Instance.GetPartialSnapshot(UserContextHolder.GetCurrent(), editingContextId, path);
			if (DataPair.GetValue<bool>(node.EditorConfigurationValues, "Readonly"))
			{
				throw new BusinessRuleException("Data Design cannot be edited as it is readonly.");
			}

			this.editingContextId = editingContextId;
			this.path = path;
		}

		public string[] GetEntityPath()
		{
			// Always returns an empty path, whatever path was passed in.
			return new string[0];
		}

		public DataDesignerSurface GetInputDataDesign()
		{
			// Takes a fresh snapshot instead of the stored node; the as cast yields null when the
			// output value isn't a DataDesignerSurface.
			return
				(ContextProviderService.Instance.GetPartialSnapshot(UserContextHolder.GetCurrent(), editingContextId,
					path).Value.OutputValue) as DataDesignerSurface;
		}

		public string GetInputDataDesignerTitle()
		{
			return DataPair.GetValue<string>(node.EditorConfigurationValues, "Title");
		}

		public bool CanLoadSampleSet
		{
			get { return DataPair.GetValue<bool>(node.EditorConfigurationValues, "CanLoadSampleSetKey"); }
		}

		public EditInputsType GetEditInputsType()
		{
			// Only two outcomes: None when CanEditMappings is false, otherwise Centralized.
			if (!DataPair.GetValue<bool>(node.EditorConfigurationValues, "CanEditMappings"))
			{
				return EditInputsType.None;
			}

			return EditInputsType.Centralized;
		}

		public void SaveInputDataDesign(DataDesignerSurface design)
		{
			ContextProviderService.Instance.SetValue(UserContextHolder.GetCurrent(), editingContextId, path,
				new DataPair
				{
					Name = "value",
					OutputValue = design
				});
		}
	}
}
