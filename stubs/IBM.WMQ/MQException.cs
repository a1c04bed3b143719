// Stand-in for IBM.WMQ (not served): an MQ call that failed, with MQ's completion and reason codes.
using System;

namespace IBM.WMQ
{
	public class MQException : Exception
	{
		public MQException(int completionCode, int reasonCode) : this(completionCode, reasonCode, null)
		{
		}

		public MQException(int completionCode, int reasonCode, Exception inner)
			: base(string.Format("MQ call failed: completion code {0}, reason {1}{2}", completionCode, reasonCode, inner == null ? "" : " (" + inner.Message + ")"), inner)
		{
			CompletionCode = completionCode;
			ReasonCode = reasonCode;
		}

		public int CompletionCode { get; private set; }

		public int ReasonCode { get; private set; }

		public int Reason
		{
			get { return ReasonCode; }
		}
	}
}
