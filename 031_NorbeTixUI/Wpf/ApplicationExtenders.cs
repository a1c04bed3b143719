// Silverlight's Application.RootVisual and Application.Host on WPF: the main window's content, and the portal address the client works with
using System;
using System.Windows;
using TorveNor.Utilities.RESTServices;

namespace NorbeTix.UI
{
	public static class ApplicationExtenders
	{
		extension(Application application)
		{
			/// <summary>
			/// The application's root element: the content of its main window.
			/// </summary>
			public UIElement RootVisual
			{
				get { return application.MainWindow != null ? application.MainWindow.Content as UIElement : null; }
			}

			/// <summary>
			/// Where the client was served from: the portal's SilverBin folder under the base address of
			/// the platform's service clients (BaseRestService.DefaultServiceBaseUrl, set by the program).
			/// </summary>
			public SilverlightHost Host
			{
				get { return new SilverlightHost(BaseRestService.DefaultServiceBaseUrl); }
			}
		}
	}

	public sealed class SilverlightHost
	{
		public SilverlightHost(string portalBaseUrl)
		{
			Source = portalBaseUrl == null ? null : new Uri(portalBaseUrl.TrimEnd('/') + "/SilverBin/");
		}

		public Uri Source { get; private set; }
	}
}
