/*
 * Hosts a ContextEditor form and forwards the print, email and download buttons to Action fields
 * set by the caller. Setting ContextId to a new value gives the editor a RemoteContextBuilder for
 * that ID. Once the editor reports its first context, the dialog hooks its own Closing event, so
 * closing without a true DialogResult cancels the edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using TorveNor;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Export
{
	/// <summary>
	/// Interaction logic for PrintExportDialogEx.xaml
	/// </summary>
	public partial class PrintExportDialogEx : SilverChildWindow
	{
		readonly ContextEditor editor;
		string contextId;
		string folderId;
		string pageOrReportContextId;

		public PrintExportDialogEx( string folderId, string pageOrReportContextId, PrintExporterType defaultExportType = PrintExporterType.Html )
		{
			this.InitializeComponent();
			// The editor is created as a form without its own OK/Cancel buttons and kept in a
			// readonly field for the dialog's lifetime.
			this.editorPlaceholder.Content = editor = new ContextEditor { HideFirstLevel = true, ShowOkCancelButtons = false, EditorType = PropertyEditorType.Form };
			editor.ContextCreated += this.OnEditorContextCreated;
			this.folderId = folderId;
			this.pageOrReportContextId = pageOrReportContextId;
		}

		void OnEditorContextCreated( object sender, ContextCreatedEventArgs args )
		{
			// Unsubscribing here attaches the Closing handler only once, even if the editor raises
			// ContextCreated again.
			editor.ContextCreated -= this.OnEditorContextCreated;
			this.Closing += this.OnDialogClosing;
		}

		public PrintExportDialogEx( string folderId, string reportContextId, string defaultTemplateId, FlowReference[] outputHandlers, ReportView[] exportViews )
			: this( folderId, string.Empty, PrintExporterType.Html )
		{
			this.pageOrReportContextId = reportContextId;
		}

		public string ContextId
		{
			get { return contextId; }
			set
			{
				// An equal value is ignored, so assigning the same ID again does not rebuild the
				// context.
				if( contextId != value )
				{
					contextId = value;
					CreateContext();
				}
			}
		}

		public Action PrintHandler;
		public Action SendEmailHandler;
		public Action DownloadHanlder;

		void OnDialogClosing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			// Any close without a true DialogResult, including the Close button, reports Canceled
			// to the editor's context.
			if( DialogResult != true && editor.Context != null )
				editor.Context.EditComplete( EditCompleteType.Canceled );
		}

		void CreateContext()
		{
			editor.SetContextBuilder( new RemoteContextBuilder( contextId, false ) );
		}

		private void OnCloseButtonClick( object sender, RoutedEventArgs e )
		{
			this.Close();
		}

		/// <summary>
		/// Invokes PrintHandler only if set; unlike PrintExportDialog, the dialog stays open
		/// afterwards.
		/// </summary>
		private void OnPrintButtonClick( object sender, RoutedEventArgs e )
		{
			if( PrintHandler != null )
			{
				PrintHandler();
			}
		}

		private void OnEmailButtonClick( object sender, RoutedEventArgs e )
		{
			if( SendEmailHandler != null )
			{
				SendEmailHandler();
			}
		}

		private void OnDownloadButtonClick( object sender, RoutedEventArgs e )
		{
			if( DownloadHanlder != null )
			{
				DownloadHanlder();
			}
		}
	}
}
