/*
 * Collects export choices for a page or a report and passes them to whoever subscribed to the
 * print, email or download events. The report constructor first runs the page constructor, then
 * switches to report mode and fills the view list. Each action button reads the checked format,
 * the selected view, template, page size and orientation into a PrintExportSettings, and closes
 * the dialog only when its handler returns true. The first time a format button is checked,
 * LoadTemplateList is started through SilverDispatcher.StartSafeThread and posts the template list
 * back to the combo box.
 */
namespace NorbeTix.UI.Export
{

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using TorveNor;
using TorveNor.Design.Page;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

using NorbeTix.UI.Controls;
using NorbeTix.UI.XamlConverters;
using System.Windows.Controls.Primitives;

/// <summary>
/// Interaction logic for PrintExportDialog.xaml
///	Choose the export format
///	Select the page orientation/size of a PDF
///	Print, Email, or Download the page/report
/// </summary>
public partial class PrintExportDialog : SilverChildWindow
{
    /// <summary>
    /// Passed unchanged into every PrintExportSettings the dialog builds.
    /// </summary>
    private string folderId;
    /// <summary>
    /// If <see cref="isPage"/>, this is the page folder ID. Otherwise, it is the report context ID.
    /// </summary>
    private string pageOrReportContextId;
    /// <summary>
    /// True after the page constructor; the report constructor sets it to false after chaining to
    /// it.
    /// </summary>
    private bool isPage;

    /// <summary>
    /// Defaults to false, so the CSV button starts hidden and disabled.
    /// </summary>
    private bool supportsCSVExport = false;
    public bool SupportsCSVExport
    {
        get { return this.supportsCSVExport; }
        // An equal value returns early without notification; a real change raises the notification
        // that drives the Visibility and IsEnabled bindings placed on rbCSV in the constructor.
        set
        {
            if (this.supportsCSVExport == value)
                return;
            this.supportsCSVExport = value;
            this.OnPropertyChanged( "SupportsCSVExport" );
        }
    }

    /// <summary>
    /// Each handler receives the collected settings; returning true closes the dialog, and false
    /// leaves it open. With no subscriber, the matching button does nothing.
    /// </summary>
    public event Func<PrintExportSettings, bool> ShouldPrint;
    public event Func<PrintExportSettings, bool> ShouldSendEmail;
    public event Func<PrintExportSettings, bool> ShouldDownload;

    public PrintExportDialog( string folderId, string pageOrReportContextId, PrintExporterType defaultExportType = PrintExporterType.Html )
    {
        this.InitializeComponent();

        this.folderId = folderId;
        this.isPage = true;
        this.pageOrReportContextId = pageOrReportContextId;

        // Page mode shows one plain string entry, and because it is not a Tuple the action
        // handlers send an empty view ID.
        this.cmbView.ItemsSource = new [] { "Page" };
        this.cmbView.SelectedIndex = 0;

        // A type outside these four leaves every format button unchecked by this code.
        if ( defaultExportType == PrintExporterType.Html )
            this.rbHTML.IsChecked = true;
        else if ( defaultExportType == PrintExporterType.PDF )
            this.rbPDF.IsChecked = true;
        else if ( defaultExportType == PrintExporterType.XLS )
            this.rbXLS.IsChecked = true;
        else if ( defaultExportType == PrintExporterType.CSV )
            this.rbCSV.IsChecked = true;

        this.rbCSV.SetBinding( VisibilityProperty, new Binding( "SupportsCSVExport" ) { Source = this, Converter = new BooleanToVisibilityConverter() } );
        this.rbCSV.SetBinding( Button.IsEnabledProperty, new Binding( "SupportsCSVExport" ) { Source = this } );

        // Index 0 is the "[Default]" entry, which the handlers turn into null; any other entry is
        // parsed back into a PDFPageOrientation by its name.
        this.cmbPageOrientation.ItemsSource = new [] { "[Default]" }.Concat( EnumUtility.GetNames( typeof( PDFPageOrientation ) ) );
        this.cmbPageOrientation.SelectedIndex = 0;

        this.cmbPageSize.ItemsSource = new [] { "[Default]" }.Concat( EnumUtility.GetNames( typeof( PDFPageSize ) ) );
        this.cmbPageSize.SelectedIndex = 0;
    }

    /// <summary>
    /// Each view shows Item1 in the list, and Item2 is the view ID sent in the settings.
    /// </summary>
    public PrintExportDialog( string folderId, string reportContextId, Tuple<string,string>[] views, Tuple<string,string> selectedView, PrintExporterType defaultExportType = PrintExporterType.Html )
        : this( folderId, string.Empty, defaultExportType )
    {
        this.isPage = false;
        this.pageOrReportContextId = reportContextId;

        // A null views array gives an empty list and selection -1, so the handlers send an empty
        // view ID.
        this.cmbView.ItemsSource = views ?? new Tuple<string,string>[ 0 ];
        this.cmbView.DisplayMemberPath = "Item1";
        if ( selectedView != null )
            this.cmbView.SelectedItem = selectedView;
        else this.cmbView.SelectedIndex = ( views != null && views.Length > 0 ) ? 0 : -1;
    }

    private void OnCancelButtonClick( object sender, RoutedEventArgs e )
    {
        this.Close();
    }

    private void OnPrintButtonClick( object sender, RoutedEventArgs e )
    {
        if ( this.ShouldPrint != null )
        {
            // Html is the fallback when none of the PDF, XLS or CSV buttons is checked.
            PrintExporterType exportType = PrintExporterType.Html;
            if ( this.rbPDF.IsChecked == true )
                exportType = PrintExporterType.PDF;
            else if ( this.rbXLS.IsChecked == true )
                exportType = PrintExporterType.XLS;
            else if ( this.rbCSV.IsChecked == true )
                exportType = PrintExporterType.CSV;

            // Stays empty unless the selected item is a Tuple, which only happens in report mode.
            string viewId = string.Empty;
            Tuple<string,string> selectedView = this.cmbView.SelectedItem as Tuple<string,string>;
            if ( selectedView != null )
                viewId = selectedView.Item2;

            // Example: cmbPageSize at index 0 gives a null size, while picking the entry at index
            // 3 parses that name case-sensitively into a PDFPageSize; the same holds for
            // orientation.
            if ( this.ShouldPrint( new PrintExportSettings( this.folderId, this.isPage, this.pageOrReportContextId, exportType, viewId, this.GetPrintTemplateID(), this.cmbPageSize.SelectedIndex != 0 ? (PDFPageSize?)Enum.Parse( typeof( PDFPageSize ), (string)this.cmbPageSize.SelectedItem, false ) : null, this.cmbPageOrientation.SelectedIndex != 0 ? (PDFPageOrientation?)Enum.Parse( typeof( PDFPageOrientation ), (string)this.cmbPageOrientation.SelectedItem, false ) : null ) ) )
                this.Close();
        }
    }

    /// <summary>
    /// Gathers settings the same way as printing, but raises ShouldSendEmail.
    /// </summary>
    private void OnEmailButtonClick( object sender, RoutedEventArgs e )
    {
        if ( this.ShouldSendEmail != null )
        {
            PrintExporterType exportType = PrintExporterType.Html;
            if ( this.rbPDF.IsChecked == true )
                exportType = PrintExporterType.PDF;
            else if ( this.rbXLS.IsChecked == true )
                exportType = PrintExporterType.XLS;
            else if ( this.rbCSV.IsChecked == true )
                exportType = PrintExporterType.CSV;

            string viewId = string.Empty;
            Tuple<string,string> selectedView = this.cmbView.SelectedItem as Tuple<string,string>;
            if ( selectedView != null )
                viewId = selectedView.Item2;

            // This call sends the page size and orientation, as print and download do.
            if ( this.ShouldSendEmail( new PrintExportSettings( this.folderId, this.isPage, this.pageOrReportContextId, exportType, viewId, this.GetPrintTemplateID(), this.cmbPageSize.SelectedIndex != 0 ? (PDFPageSize?)Enum.Parse( typeof( PDFPageSize ), (string)this.cmbPageSize.SelectedItem, false ) : null, this.cmbPageOrientation.SelectedIndex != 0 ? (PDFPageOrientation?)Enum.Parse( typeof( PDFPageOrientation ), (string)this.cmbPageOrientation.SelectedItem, false ) : null ) ) )
                this.Close();
        }
    }

    /// <summary>
    /// Gathers settings the same way as printing, but raises ShouldDownload.
    /// </summary>
    private void OnDownloadButtonClick( object sender, RoutedEventArgs e )
    {
        if ( this.ShouldDownload != null )
        {
            PrintExporterType exportType = PrintExporterType.Html;
            if ( this.rbPDF.IsChecked == true )
                exportType = PrintExporterType.PDF;
            else if ( this.rbXLS.IsChecked == true )
                exportType = PrintExporterType.XLS;
            else if ( this.rbCSV.IsChecked == true )
                exportType = PrintExporterType.CSV;

            string viewId = string.Empty;
            Tuple<string,string> selectedView = this.cmbView.SelectedItem as Tuple<string,string>;
            if ( selectedView != null )
                viewId = selectedView.Item2;

            // The dialog closes only when the download handler returns true.
            if ( this.ShouldDownload( new PrintExportSettings( this.folderId, this.isPage, this.pageOrReportContextId, exportType, viewId, this.GetPrintTemplateID(), this.cmbPageSize.SelectedIndex != 0 ? ( PDFPageSize? )Enum.Parse( typeof( PDFPageSize ), ( string )this.cmbPageSize.SelectedItem, false ) : null, this.cmbPageOrientation.SelectedIndex != 0 ? ( PDFPageOrientation? )Enum.Parse( typeof( PDFPageOrientation ), ( string )this.cmbPageOrientation.SelectedItem, false ) : null ) ) )
                this.Close();
        }
    }

    /// <summary>
    /// For whichever RadioButton raised the event, the template label and combo follow its checked
    /// state, while page size and orientation follow only rbPDF.
    /// </summary>
    private void OnPDFCheckStateChanged( object sender, RoutedEventArgs e )
    {
        RadioButton rb = sender as RadioButton;
        if ( rb == null )
            return;

        if( rb.IsChecked == true )
        {
            if( !this.templateListLoaded )
            {
                // The flag is set before the load starts, so a later check never starts a second
                // query, even when the first one returned no templates.
                this.templateListLoaded = true;
                TorveNor.SL.SilverDispatcher.StartSafeThread( this.LoadTemplateList );
            }

            this.lblTemplate.Visibility = Visibility.Visible;
            this.cmbTemplate.Visibility = Visibility.Visible;
        }
        else
        {
            this.lblTemplate.Visibility = Visibility.Collapsed;
            this.cmbTemplate.Visibility = Visibility.Collapsed;
        }

        if( rb == this.rbPDF && rb.IsChecked == true )
        {
            this.lblPageOrientation.Visibility = Visibility.Visible;
            this.lblPageSize.Visibility        = Visibility.Visible;
            this.cmbPageOrientation.Visibility = Visibility.Visible;
            this.cmbPageSize.Visibility        = Visibility.Visible;
        }
        else if( rb == this.rbPDF )
        {
            this.lblPageOrientation.Visibility = Visibility.Collapsed;
            this.lblPageSize.Visibility        = Visibility.Collapsed;
            this.cmbPageOrientation.Visibility = Visibility.Collapsed;
            this.cmbPageSize.Visibility        = Visibility.Collapsed;
        }
    }

    private bool templateListLoaded = false;
    /// <summary>
    /// Searches configurations that match both filters at once: element type
    /// PrintPageTemplateElement and sub-type "PrintPageTemplate".
    /// </summary>
    private void LoadTemplateList()
    {
        var service = SilverServices.ConfigSerivce;
        var context = SilverServices.Context;

        ElementRegistration[] templates;
        templates = service.SearchConfigurationsByQuery( context, new IntersectFilter()
        {
            FilterList = new BaseElementRegistrationFilter[]
            {
                new ElementTypeFilter()
                {
                    Attributes = new[]{ ElementType.PrintPageTemplateElement }
                },
                new SubElementTypeFilter("PrintPageTemplate")
            }
        } );

		// The result is handed to SilverDispatcher.Send and the combo box is only touched inside
		// that callback; a null or empty result disables the combo, so GetPrintTemplateID then
		// returns null.
		TorveNor.SL.SilverDispatcher.Send( x=>{
			if( x == null || x.Length == 0 )
				this.cmbTemplate.IsEnabled = false;
			else
			{
				this.cmbTemplate.DisplayMemberPath = "Name";
				this.cmbTemplate.ItemsSource = x;
			}
		}, templates );
    }

    /// <summary>
    /// Returns the ComponentRegistrationId of the selected template, or null when nothing is
    /// selected or the list was never loaded.
    /// </summary>
    private string GetPrintTemplateID()
    {
        if( this.cmbTemplate.SelectedItem is ElementRegistration )
            return ((ElementRegistration)this.cmbTemplate.SelectedItem).ComponentRegistrationId;

        return null;
    }
}
}
