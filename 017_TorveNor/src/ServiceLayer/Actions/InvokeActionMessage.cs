/*
 * A serializable event message that names an action to invoke, together with the entity class
 * name, entity id and folder id it applies to.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Actions
{
	[DataContract]
	public class InvokeActionMessage : IPlatformEvent, ILocalPlatformEvent
	{
		[DataMember]
		public BaseActionType Action
		{
			get; set;
		}

		[DataMember]
		public string EntityClassName
		{
			get; set;
		}

		[DataMember]
		public string EntityId
		{
			get; set;
		}

		[DataMember]
		public string FolderId
		{
			get; set;
		}
	}
}
