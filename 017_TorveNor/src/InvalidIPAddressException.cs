/*
 * Invalid IP address exception; as a LoggedException, creating it writes a debug entry.
 */
namespace TorveNor
{
	public class InvalidIPAddressException : LoggedException
	{
		public InvalidIPAddressException (string message) : base(message) { }
	}
}
