using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Both old and new names must be full type names including the namespace; each pair is
	/// registered when this initializer runs.
	/// </summary>
	internal class RenameDataDesignerTypes : IInitializable
	{
		public void Initialize()
		{
			//We want to rename InputDataDiagram to DataDiagram since this is a shared class
			TypeUtilities.RenameType("TorveNor.Design.Flow.Service.Edit.InputData.InputDataDiagram",
				"TorveNor.Design.Flow.Service.Edit.InputData.DataDiagram");

			//We want to rename InputDataDesign to DataDesignerSurface because this is not about InputData Outputs but about the type of surface the drawables are placed on
			TypeUtilities.RenameType("TorveNor.Design.Flow.Service.Edit.InputData.InputDataDesign",
				"TorveNor.Design.Flow.Service.Edit.InputData.DataDesignerSurface");
		}
	}
}
