// Stand-in for Rebex (not served): the base of the client sessions.
using System;

namespace Rebex.Net
{
	public abstract class NetworkSession : IDisposable
	{
		public abstract void Disconnect();

		public abstract void Dispose();
	}
}
