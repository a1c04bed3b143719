/*
 * Serializable value that pairs a display label with a BaseActionType; the editor registry maps it
 * to its own editor, and a default struct value leaves Label null.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Data;
using System;
using System.Runtime.Serialization;
namespace TorveNor.Design.Properties
{
    [DataContract()]
    public struct EntityInformation
	{
		private string label;
		private BaseActionType action;
		[DataMember()]
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
		[DataMember()]
		public BaseActionType Action
		{
			get { return action; }
			set { action = value; }
		}
	}
}
