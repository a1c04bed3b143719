// Stand-in for the .NET Framework's System.Configuration.Install (not served for .NET): the state passed to install events.
using System.Collections;

namespace System.Configuration.Install
{
	public class InstallEventArgs : EventArgs
	{
		public InstallEventArgs()
		{
		}

		public InstallEventArgs(IDictionary savedState)
		{
			SavedState = savedState;
		}

		public IDictionary SavedState { get; private set; }
	}
}
