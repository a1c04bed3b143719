/*
 * Gets and saves the DataDesignerSurface used for output data.
 */
namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	public interface IOutputDataDesigner
	{
		DataDesignerSurface GetOutputDataDesign();
		void SaveOutputDataDesign(DataDesignerSurface design);
	}
}
