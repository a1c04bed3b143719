// Stand-in for the .NET Framework's System.Configuration.Install (not served for .NET): the child installers of an installer.
using System.Collections.ObjectModel;

namespace System.Configuration.Install
{
	public class InstallerCollection : Collection<Installer>
	{
		private readonly Installer owner;

		internal InstallerCollection(Installer owner)
		{
			this.owner = owner;
		}

		public void AddRange(Installer[] value)
		{
			foreach (Installer installer in value)
				Add(installer);
		}

		protected override void InsertItem(int index, Installer item)
		{
			item.Parent = owner;
			base.InsertItem(index, item);
		}
	}
}
