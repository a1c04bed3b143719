/*
 * Describes a form designer session as serializable data: the element tree, prompt and header
 * display data, control data pairs and a flag for flow data. Two local platform events are defined
 * here as well. Both can merge with matching queued events, and their merge step copies nothing.
 */
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;

namespace TorveNor.Design.Form
{
	[DataContract]
	public class FormDesignInfo
	{
		[DataMember]
		public string SessionId { get; set; }
		[DataMember]
		public FormElementInfo[] FormElements { get; set; }
		[DataMember]
		public DesignerPromptDisplayData PromptDisplayData { get; set; }
		[DataMember]
		public DesignerHeaderDisplayData HeaderDisplayData { get; set; }
		[DataMember]
		public bool HasFlowData { get; set; }
		[DataMember]
		public string FormSessionInfoId { get; set; }
		[DataMember]
		public DataPair[] ControlData { get; set; }		
	}

	[DataContract]
	public class FlowManagedDataChangedMessage : IPlatformEvent, IMergeableEvent, ILocalPlatformEvent
	{
		/// <summary>
		/// Any other instance matches, since the message carries no data that could differ.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			return ev is FlowManagedDataChangedMessage;
		}

		public void MergeInto(IMergeableEvent ev)
		{
			
		}
		
	}
	
	[DataContract]
	public class FormServiceToolboxNotification : IPlatformEvent, IMergeableEvent, ILocalPlatformEvent
	{
		public FormServiceToolboxNotification(string formSessionId)
		{
			this.FormSessionId = formSessionId;
		}

		[DataMember]
		public string FormSessionId { get; set; }

		/// <summary>
		/// Merges only with a toolbox notification for the same form session. Other event types
		/// become null through the as cast, so they never match a non-null session id.
		/// </summary>
		public bool CanMergeInto(IMergeableEvent ev)
		{
			return (ev as FormServiceToolboxNotification)?.FormSessionId == this.FormSessionId;
		}

		public void MergeInto(IMergeableEvent ev)
		{
			//intentionally left blank
		}
	}
}
