// Stand-in for the .NET Framework's System.Configuration.Install (not served for .NET): an installer runs
// its before/after steps around the install or uninstall of each of its child installers.
using System.Collections;
using System.ComponentModel;

namespace System.Configuration.Install
{
	public class Installer : Component
	{
		private InstallContext context;

		public Installer()
		{
			Installers = new InstallerCollection(this);
		}

		public InstallerCollection Installers { get; private set; }

		public Installer Parent { get; set; }

		public InstallContext Context
		{
			get { return context ?? (Parent != null ? Parent.Context : null); }
			set { context = value; }
		}

		public virtual void Install(IDictionary stateSaver)
		{
			if (stateSaver == null)
				throw new ArgumentException("stateSaver");
			OnBeforeInstall(stateSaver);
			for (int i = 0; i < Installers.Count; i++)
			{
				Hashtable childState = new Hashtable();
				stateSaver["Installer" + i] = childState;
				Installers[i].Context = Context;
				Installers[i].Install(childState);
			}
			OnAfterInstall(stateSaver);
		}

		public virtual void Uninstall(IDictionary savedState)
		{
			OnBeforeUninstall(savedState);
			// children are taken away in the reverse order of their install
			for (int i = Installers.Count - 1; i >= 0; i--)
			{
				IDictionary childState = savedState == null ? null : savedState["Installer" + i] as IDictionary;
				Installers[i].Context = Context;
				Installers[i].Uninstall(childState);
			}
			OnAfterUninstall(savedState);
		}

		protected virtual void OnBeforeInstall(IDictionary savedState)
		{
			BeforeInstall?.Invoke(this, new InstallEventArgs(savedState));
		}

		protected virtual void OnAfterInstall(IDictionary savedState)
		{
			AfterInstall?.Invoke(this, new InstallEventArgs(savedState));
		}

		protected virtual void OnBeforeUninstall(IDictionary savedState)
		{
			BeforeUninstall?.Invoke(this, new InstallEventArgs(savedState));
		}

		protected virtual void OnAfterUninstall(IDictionary savedState)
		{
			AfterUninstall?.Invoke(this, new InstallEventArgs(savedState));
		}

		public event InstallEventHandler BeforeInstall;
		public event InstallEventHandler AfterInstall;
		public event InstallEventHandler BeforeUninstall;
		public event InstallEventHandler AfterUninstall;
	}
}
