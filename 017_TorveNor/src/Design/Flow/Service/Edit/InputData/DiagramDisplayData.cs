/*
 * Flattens a DataDiagram into serializable display data: its id, data description with read
 * sub-descriptions, position, inline mapping, simple-type flag and validation issues.
 */
using TorveNor.Design.Flow.Mapping;
using static TorveNor.Design.Flow.Mapping.Extenders;
using TorveNor.Utilities.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData
{
	[DataContract]
	public class DiagramDisplayData
	{
		public DiagramDisplayData() { }

		public DiagramDisplayData(DataDiagram diagram, DataDesignerSurface design)
		{
			Id = diagram.Id;
			DataDescription = diagram.DataDescription;
			SubDataDesriptions = DataDescription.GetDataDescriptions(DataDescriptionType.Read, true, -1);
			// Copies the same five layout fields as the DiagramView(DataDiagram) constructor.
			View = new DiagramView()
			{
				Left = diagram.Left,
				Top = diagram.Top,
				Width = diagram.Width,
				Height = diagram.Height,
				ZIndex = diagram.ZIndex
			};
			// Null when the diagram has no input mapping.
			InlineMapping = diagram.InputMapping?.GetInlineMapping(diagram.DataDescription);
			IsSimpleType = diagram.IsSimpleType;
			// With a surface, issues are computed against the whole design; with null, only the
			// data description's own issues are reported.
			if (design != null)
			{
				ValidationIssues = diagram.GetValidationIssues(design).ToArray();
			}
			else
			{
				ValidationIssues = diagram.DataDescription.GetValidationIssues();
			}
		}

		[DataMember]
		public string Id { get; set; }

		[DataMember]
		public DataDescription DataDescription { get; set; }

		[DataMember]
		public DataDescription[] SubDataDesriptions { get; set; }

		[DataMember]
		public DiagramView View { get; set; }

		[DataMember]
		public InlineMapping InlineMapping { get; set; }

		[DataMember]
		public ValidationIssue[] ValidationIssues { get; set; }

		[DataMember]
		public bool IsSimpleType { get; set; }
	}
}
