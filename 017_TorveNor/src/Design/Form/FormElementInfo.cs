/*
 * Data contracts for form designer elements, arranged as a tree. Each FormElementInfo nests its
 * Children and names its parent through ParentId. It carries designer size, configuration pairs,
 * validation results, tab order and resize behaviour. Component has no DataMember, so it only
 * holds a live reference on the side that built the object. FormElementTabInfo pairs a component
 * id with a tab order.
 */
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
	[DataContract]
	public class ResizeInfo
	{
		[DataMember]
		public ExpandType ExpandType { get; set; }
		[DataMember]
		public ResizeDirection ResizeDirection { get; set; }
	}

	[DataContract]
	public class ElementInteractionInfo
	{
		[DataMember]
		public ResizeDirection ResizeDirection { get; set; }
		/// <summary>
		/// Each entry pairs an expand type with a resize direction. This is separate from the
		/// single ResizeDirection above.
		/// </summary>
		[DataMember]
		public ResizeInfo[] ResizeInfo { get; set; }
		[DataMember]
		public ResizeType ResizeType { get; set; }
		[DataMember]
		public bool UseCorners { get; set; }
	}

	[DataContract]
	public class FormElementInfo
	{
		[DataMember]
		public string Id { get; set; }
		[DataMember]
		public string ParentId { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string TypeName { get; set; }
		[DataMember]
		public bool IsRootContainer { get; set; }
		[DataMember]
		public double DesignerWidth { get; set; }
		[DataMember]
		public double DesignerHeight { get; set; }
		/// <summary>
		/// HasChildren is set on its own and is not computed from Children here, so the two must be
		/// kept consistent by whoever fills them.
		/// </summary>
		[DataMember]
		public bool HasChildren { get; set; }
		[DataMember]
		public FormElementInfo[] Children { get; set; }
		[DataMember]
		public DataPair[] ConfigurationData { get; set; }
		[DataMember]
		public ValidationIssue[] ValidationIssues { get; set; }
		[DataMember]
		public bool HasValidationWarnings { get; set; }
		[DataMember]
		public bool HasValidationErrors { get; set; }
		[DataMember]
		public ElementInteractionInfo InteractionInfo { get; set; }
		[DataMember]
		public int TabOrder { get; set; }
		[DataMember]
		public bool IsNonRemovable { get; set; }
		[DataMember]
		public bool IsCanvas { get; set; }
		[DataMember]
		public bool IsContainer { get; set; }
		[DataMember]
		public bool RespectTabbing { get; set; }

		// Not serialized; gives quick access to the underlying component,
		// for instance when its children have to be found.
		public IFormComponent Component { get; set; }		

		/// <summary>
		/// Shows only the element name. A null Name formats as an empty string.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}", this.Name);
		}
	}

	/// <summary>
	/// A lighter carrier for tab order that is keyed by component id instead of by the full
	/// element.
	/// </summary>
	[DataContract]
	public class FormElementTabInfo
	{
		[DataMember]
		public string ComponentId { get; set; }
		[DataMember]
		public int TabOrder { get; set; }
	}
}
