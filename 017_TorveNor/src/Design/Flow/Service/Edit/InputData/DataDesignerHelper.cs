using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	/// <summary>
	/// Builds the display data the designer client gets for the diagrams of a surface.
	/// </summary>
	internal static class DataDesignerHelper
	{
		/// <summary>
		/// One entry per diagram, in surface order; issues are checked against the whole surface.
		/// </summary>
		internal static IEnumerable<DiagramDisplayData> GetDiagramDisplayData(DataDesignerSurface surface)
		{
			if (surface == null)
			{
				return new DiagramDisplayData[0];
			}
			return surface.Diagrams.Select(diagram => new DiagramDisplayData(diagram, surface));
		}

		/// <summary>
		/// Adds a diagram of the named type to the surface. Without a view the diagram gets the
		/// default position and size.
		/// </summary>
		internal static DiagramDisplayData AddDiagram(DataDesignerSurface surface, AddDiagramDisplayData diagram)
		{
			var type = DataStructureService.GetDecisionsTypeByFullName(diagram.FullTypeName);
			if (type == null)
			{
				throw new LoggedException($"Type '{diagram.FullTypeName}' is not found");
			}
			var dataDiagram = new DataDiagram(new DataDescription(type, diagram.Name, diagram.IsList), diagram.View ?? new DiagramView());
			surface.AddDiagram(dataDiagram);
			return new DiagramDisplayData(dataDiagram, surface);
		}
	}
}
