// Stand-in for the .NET Framework's System.Configuration.Install (not served for .NET): the handler of install events.
namespace System.Configuration.Install
{
	public delegate void InstallEventHandler(object sender, InstallEventArgs e);
}
