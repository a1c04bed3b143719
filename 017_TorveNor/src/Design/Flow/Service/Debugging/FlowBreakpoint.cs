/*
 * A persisted, serializable record of one breakpoint: its primary key Id plus the account, flow
 * and flow step it belongs to. The three foreign ids each map to their own column through a key
 * field converter. The private fields carry the storage attributes and the public properties carry
 * the serialization attributes, so both paths read and write the same fields. Id is hidden from
 * the property editor.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// A breakpoint a user has set on a step of a flow; the debugger pauses there for that user.
	/// </summary>
	[DataContract]
	[ORMEntity]
	[Writable]
	public class FlowBreakpoint : BaseORMEntity
	{
		[WritableValue]
		[ORMPrimaryKeyField]
		private string id;
		[PropertyHidden]
		[DataMember]
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		[WritableValue]
		[ORMField("account_id", typeof(KeyFieldConverter))]
		private string accountID;
		[DataMember]
		public string AccountID
		{
			get { return accountID; }
			set { accountID = value; }
		}

		[WritableValue]
		[ORMField("flow_id", typeof(KeyFieldConverter))]
		private string flowID;
		[DataMember]
		public string FlowID
		{
			get { return flowID; }
			set { flowID = value; }
		}

		[WritableValue]
		[ORMField("flow_step_id", typeof(KeyFieldConverter))]
		private string flowStepID;
		[DataMember]
		public string FlowStepID
		{
			get { return flowStepID; }
			set { flowStepID = value; }
		}
	}
}
