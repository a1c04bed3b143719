// Stand-in for Apache.NMS (not served): the errors the client raises; a broker that cannot be reached or
// a connection that fails raises NMSConnectionException.
using System;

namespace Apache.NMS
{
	public class NMSException : Exception
	{
		public NMSException(string message) : base(message)
		{
		}

		public NMSException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	public class NMSConnectionException : NMSException
	{
		public NMSConnectionException(string message) : base(message)
		{
		}

		public NMSConnectionException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
