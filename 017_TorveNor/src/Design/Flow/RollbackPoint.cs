/*
 * Holds a named edit event, its time and a flow snapshot as bytes. ToString shows the event name
 * and only the time of day, not the date.
 */
using System;

namespace TorveNor.Design.Flow
{
	public class RollbackPoint
	{
		private string eventName;
		private DateTime when;

		private byte[] flowData;
		public string EventName
		{
			get { return eventName; }
			set { eventName = value; }
		}
		public DateTime When
		{
			get { return when; }
			set { when = value; }
		}
		public byte[] FlowData
		{
			get { return flowData; }
			set { flowData = value; }
		}
		public override string ToString()
		{
			return "Last Edit: " + this.eventName + "  [" + this.When.ToLongTimeString() + "]";
		}
	}
}
