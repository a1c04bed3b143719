// Silverlight's Application.RootVisual on WPF: the main window's content
using System.Windows;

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
		}
	}
}
