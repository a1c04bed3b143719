/*
 * Gets and saves a DataDesignerSurface for inputs, plus its title and EditInputsType.
 */
namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public interface IInputDataDesigner : IEntityPathProvider
	{
		DataDesignerSurface GetInputDataDesign();
		void SaveInputDataDesign(DataDesignerSurface design);
		string GetInputDataDesignerTitle();

		TorveNor.Design.Properties.EditInputsType GetEditInputsType();
	}
}
