/*
 * Hosts an Editor that works on an IContextProvider; SetEditorContext hands the provider to it,
 * and Close passes null to its SetContextBuilder.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.PropertyGrid;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Themes
{
	/// <summary>
	/// Interaction logic for DeviceProfilesPanel.xaml
	/// </summary>
	public partial class DeviceProfilesPanel : UserControl
	{
		public DeviceProfilesPanel()
		{
			InitializeComponent();
		}

		public void SetEditorContext(IContextProvider editorContext)
		{
			Editor.Context = editorContext;
		}

		public void Close()
		{
			Editor.SetContextBuilder(null);
		}
	}
}
