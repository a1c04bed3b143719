// Stand-in for IBM.WMQ (not served): the MQ constants the module passes, with IBM MQ's own values.
namespace IBM.WMQ
{
	public static class MQC
	{
		public const string HOST_NAME_PROPERTY = "hostname";
		public const string PORT_PROPERTY = "port";
		public const string CHANNEL_PROPERTY = "channel";
		public const string USER_ID_PROPERTY = "userID";
		public const string PASSWORD_PROPERTY = "password";
		public const string TRANSPORT_PROPERTY = "transport";
		public const string TRANSPORT_MQSERIES_MANAGED = "MQSeries Managed Client";

		public const int MQGMO_NO_WAIT = 0x00000000;
		public const int MQGMO_WAIT = 0x00000001;
		public const int MQWI_UNLIMITED = -1;

		public const int MQOO_INPUT_AS_Q_DEF = 0x00000001;
		public const int MQOO_BROWSE = 0x00000008;
		public const int MQOO_OUTPUT = 0x00000010;
		public const int MQOO_INQUIRE = 0x00000020;
		public const int MQOO_FAIL_IF_QUIESCING = 0x00002000;

		public const int MQCC_OK = 0;
		public const int MQCC_FAILED = 2;

		public const int MQRC_NOT_AUTHORIZED = 2035;
		public const int MQRC_NO_MSG_AVAILABLE = 2033;
		public const int MQRC_HOST_NOT_AVAILABLE = 2538;
		public const int MQRC_CONNECTION_BROKEN = 2009;
		public const int MQRC_NOT_OPEN_FOR_INPUT = 2037;
		public const int MQRC_NOT_OPEN_FOR_OUTPUT = 2039;
		public const int MQRC_NOT_OPEN_FOR_INQUIRE = 2038;
	}
}
