/*
 * Shows a fixed 320×250 OK/Cancel dialog for adding a chart. Each public ShowDialog overload
 * builds a new content panel from the given definitions, and a shared helper installs that panel
 * and opens the window. ChartInfo reads the result back from the panel.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using System.Collections.Generic;
using NorbeTix.UI.Dialogs;

namespace NorbeTix.UI.Controls.Charting
{
	public class AddChartDialog : OKCancelDialog
	{
		private AddChartDialogContent content;

		public void ShowDialog( SubCalcFieldDefinition[] definitions )
		{
			this.content = new AddChartDialogContent( definitions );
			ShowDialog();
		}

        public void ShowDialog(SubCalcFieldDefinition[] definitions, IEnumerable<KeyValuePair<ChartType, string>> knownCharts)
        {
            this.content = new AddChartDialogContent(definitions, knownCharts);
			ShowDialog();
        }

		public void ShowDialog( ChartType chartType, SubCalcFieldDefinition[] definitions )
        {
			this.content = new AddChartDialogContent( chartType, definitions, false );
			ShowDialog();
        }

		private void ShowDialog()
		{
			SetupDialog( "Add chart", null, "Add chart", content, null, new System.Windows.Size( 320, 250 ) );
			Show();
		}

		public ChartInfo ChartInfo
		{
			// Throws if read before any ShowDialog call, because content is only assigned there.
			get { return this.content.ChartInfo; }
		}
	}
}
