/*
 * Client event sent when a diagram's properties change. When events merge, a pending notification
 * for the same diagram id takes this one's diagram data and surface type, so the latest state
 * wins.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Edit.InputData {

	[DataContract]
	public class DataDiagramChangedNotification: ILocalPlatformEvent {
		[DataMember]
		public DiagramDisplayData Diagram { get; set; }
		
		[DataMember]
		public DataDesignerSurfaceType SurfaceType { get; set; }
		
		public bool CanMergeInto(IMergeableEvent ev) => (ev as DataDiagramChangedNotification).Diagram.Id == Diagram.Id;

		public void MergeInto(IMergeableEvent ev)
		{
			(ev as DataDiagramChangedNotification).Diagram = Diagram;
			(ev as DataDiagramChangedNotification).SurfaceType = SurfaceType;
		}
	}
}
