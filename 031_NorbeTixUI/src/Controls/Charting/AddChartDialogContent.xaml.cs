/*
 * Lets the user choose a chart type, a title and the fields to chart, then turns those choices
 * into a ChartInfo. Every constructor ends in the four-argument one, which wraps the field
 * definitions in a ChartFieldsViewModel used as DataContext and fills the type combo from
 * key/label pairs. Validate rejects a blank title on confirmation, and ChartInfo reads the
 * controls afresh on each call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorveNor.Design.Report;
using NorbeTix.UI.Dialogs;
using TorveNor.Design.Report.SubcalcFields;

namespace NorbeTix.UI.Controls.Charting
{
	public partial class AddChartDialogContent : UserControl, IValidableEditor
	{
		ChartFieldsViewModel viewModel;

        TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] fieldDefinitions;

		public AddChartDialogContent()
		{
			InitializeComponent();
		}

        public AddChartDialogContent(TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] fieldDefinitions)
            : this(ChartType.None, fieldDefinitions, true)
        {
        }

        public AddChartDialogContent(TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] fieldDefinitions, IEnumerable<KeyValuePair<ChartType, string>> knownCharts)
            : this(ChartType.None, fieldDefinitions, knownCharts, true)
        {
        }

        public AddChartDialogContent(ChartType chartType, TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] fieldDefinitions, bool canChangeChartType = false)
            : this(chartType, fieldDefinitions, ChartHost.KnownCharts, canChangeChartType)
        {
        }

		/// <summary>
		/// The combo lists knownCharts, and the initial selection is looked up in
		/// knownCharts; First throws if chartType has no entry there.
		/// </summary>
		public AddChartDialogContent(ChartType chartType, TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] fieldDefinitions, IEnumerable<KeyValuePair<ChartType, string>> knownCharts, bool canChangeChartType = false)
			: this()
		{
			this.fieldDefinitions = fieldDefinitions;

			// Built before the combo gets its items and selection, because a selection change runs
			// OnChartTypeChanged, which dereferences viewModel and fieldDefinitions.
			viewModel = new ChartFieldsViewModel(this.fieldDefinitions);
			DataContext = viewModel;
			comboChartType.ItemsSource = knownCharts;
			comboChartType.DisplayMemberPath = "Value";
			comboChartType.SelectedItem = knownCharts.First(kvp => kvp.Key == chartType);
			if (canChangeChartType)
			{
				txtChartType.Visibility = Visibility.Collapsed;
				comboChartType.Visibility = Visibility.Visible;
			}
			else
			{
				comboChartType.Visibility = Visibility.Collapsed;
				txtChartType.Visibility = Visibility.Visible;
			}
		}

		public ChartInfo ChartInfo
		{
			get
			{
				// Unboxing the selected pair throws when nothing is selected, unlike
				// OnChartTypeChanged, which returns early on null.
				var chartType = ((KeyValuePair<ChartType, string>)comboChartType.SelectedItem).Key;
				var chartInfo = ChartInfo.BuildChartInfo(chartType);
				// Copies each view-model field into a fresh SubCalcFieldDefinition, so callers get
				// a new array on every read.
				chartInfo.FieldsDefinition = viewModel.Fields.Select(@field => new SubCalcFieldDefinition
				{
					FieldName = @field.FieldName,
					OutputName = @field.OutputName,
					TypeOfCalc = @field.TypeOfCalc
				}).ToArray();
				chartInfo.Title = txtChartTitle.Text;
				return chartInfo;
			}
		}

		public string[] Validate(bool? dialogResult)
		{
			// Only a true result is checked; false or null always passes, and null means no
			// errors.
			if (dialogResult == true)
			{
				if (string.IsNullOrWhiteSpace(txtChartTitle.Text))
					return new[] { "Chart title cannot be empty" };
			}
			return null;
		}
		
		private void OnAddSeriesClick(object sender, RoutedEventArgs e)
		{
			this.viewModel.Model.AddNewChartField();
		}

		private void OnChartTypeChanged(object sender, SelectionChangedEventArgs e)
		{
			if (comboChartType.SelectedItem == null)
				return;

			var chartType = ((KeyValuePair<ChartType, string>)comboChartType.SelectedItem).Key;
			// Multiple fields are enabled only when the type supports several series and more than
			// one definition exists; with a single definition this stays false for any type.
			viewModel.Model.UseMultipleFields = ChartHost.DoesChartSupportsMultipleSeries(chartType) && fieldDefinitions.Length > 1;
		}
	}
}
