/*
 * Serializable descriptions of WCF binding settings: a shared base holds message-size,
 * array-length, string-length and timeout limits, and one subclass per binding kind adds a
 * SecurityMode. KnownType lists all four subclasses so DataContractSerializer can read any of them
 * through a BindingDefinition member. XmlInclude names only the basic HTTP subclass for
 * XmlSerializer.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
	[DataContract] [KnownType(typeof(NetNamedBindingDefinition))] [KnownType(typeof(BasicHttpBindingDefinition))] [KnownType(typeof(WSHttpBindingDefinition))] [KnownType(typeof(NetTcpBindingDefinition))]
	[XmlInclude(typeof(BasicHttpBindingDefinition))]
	public abstract class BindingDefinition
	{
		/// <summary>
		/// These defaults hold for instances built by a constructor: 1024000 received bytes,
		/// int.MaxValue array length, 1048576 string characters and ten-minute timeouts.
		/// DataContractSerializer skips constructors and initializers, so a member absent from
		/// incoming data stays zero.
		/// </summary>
		private long _maxReceivedMessageSize = 1024000; // 1 MB
		private int _maxArrayLength = int.MaxValue;
		private TimeSpan _receiveTimeout = new TimeSpan(0, 10, 0);
		private TimeSpan _sendTimeout = new TimeSpan(0, 10, 0);
		private int _maxStringContentLength = 1048576; // 1 MB
		
		protected BindingDefinition() {}

		/// <summary>
		/// Sets only the two size limits; the timeouts and MaxStringContentLength keep their
		/// defaults.
		/// </summary>
		public BindingDefinition(long maxReceivedMessageSize, int maxArrayLength)
		{
			_maxReceivedMessageSize = maxReceivedMessageSize;
			_maxArrayLength = maxArrayLength;
		}

		[DataMember]
		public long MaxReceivedMessageSize
		{
			get { return this._maxReceivedMessageSize; }
			set { this._maxReceivedMessageSize = value; }
		}

		[DataMember]
		public int MaxArrayLength
		{
			get { return this._maxArrayLength; }
			set { this._maxArrayLength = value; }
		}

		[DataMember]
		public TimeSpan ReceiveTimeout
		{
			get { return this._receiveTimeout; }
			set { this._receiveTimeout = value; }
		}

		[DataMember]
		public TimeSpan SendTimeout
		{
			get { return this._sendTimeout; }
			set { this._sendTimeout = value; }
		}

		[DataMember]
		public int MaxStringContentLength
		{
			get { return this._maxStringContentLength; }
			set { this._maxStringContentLength = value; }
		}

		/// <summary>
		/// Not a DataMember; it only stores the ExtensionDataObject assigned to it.
		/// </summary>
		public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
			get {
				return this.extensionDataField;
			}
			set {
				this.extensionDataField = value;
			}
		}

		private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
	}

    [DataContract]
    public class BasicHttpBindingDefinition : BindingDefinition
    {
		/// <summary>
		/// Security mode for the basic HTTP binding, serialized through SecurityMode.
		/// </summary>
		private BasicHttpSecurityType SecurityModeField;

		[DataMember]
		public BasicHttpSecurityType SecurityMode
		{

			get
			{
				return this.SecurityModeField;
			}
			set
			{
				this.SecurityModeField = value;
			}
		}
	}
    
	[DataContract]
    public class NetNamedBindingDefinition : BindingDefinition
    {
		private NetNamedPipeSecurityType SecurityModeField;

		[DataMember]
		public NetNamedPipeSecurityType SecurityMode
		{

			get
			{
				return this.SecurityModeField;
			}
			set
			{
				this.SecurityModeField = value;
			}
		}
    }

	[DataContract] 
    public class WSHttpBindingDefinition : BindingDefinition
    {
		/// <summary>
		/// The WS HTTP and net TCP definitions both use SecurityType for their mode.
		/// </summary>
		private SecurityType SecurityModeField;

		[DataMember]
		public SecurityType SecurityMode
		{

			get
			{
				return this.SecurityModeField;
			}
			set
			{
				this.SecurityModeField = value;
			}
		}
	}

    [DataContract]
    public class NetTcpBindingDefinition : BindingDefinition
    {
		private SecurityType SecurityModeField;

		[DataMember]
		public SecurityType SecurityMode
		{

			get
			{
				return this.SecurityModeField;
			}
			set
			{
				this.SecurityModeField = value;
			}
		}
	}
}
