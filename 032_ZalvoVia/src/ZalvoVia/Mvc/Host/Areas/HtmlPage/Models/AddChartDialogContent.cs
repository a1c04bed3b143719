/*
 * Holds the state of an add-chart dialog. It wraps a set of sub-calc field definitions in a
 * ChartFieldsViewModel and turns the fields currently chosen there back into a ChartInfo. Each
 * constructor that takes definitions chains down to the four-argument one, which stores the array
 * and builds the view model from it. The parameterless constructor sets neither, so ViewModel and
 * FieldDefinitins return null and ChartInfo cannot be read after it.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class AddChartDialogContent
    {
        ChartFieldsViewModel viewModel;
        SubCalcFieldDefinition[] fieldDefinitions;

        public string InstanceId { get; set; }
        public string ReportId { get; set; }
        public string GroupBy { get; set; }
        public string ComponentId { get; set; }

        public AddChartDialogContent()
        {
        }

        /// <summary>
        /// Gets a <see cref="ChartInfo"/> instance representing chart type and field selection.
        /// </summary>
        public ChartInfo ChartInfo
        {
            get
            {
                // The chart type is fixed at Areas here, whatever type a constructor was given.
                var result = ChartInfo.BuildChartInfo(ChartType.Areas);
                // Fields comes from Model.Items, so in single-field mode at most the first chosen
                // field is copied. Each copy is a new SubCalcFieldDefinition carrying only
                // FieldName, OutputName and TypeOfCalc.
                result.FieldsDefinition = this.viewModel.Fields
                    .Select(@field => new SubCalcFieldDefinition() { FieldName = @field.FieldName, OutputName = @field.OutputName, TypeOfCalc = @field.TypeOfCalc })
                    .ToArray();
                return result;
            }
        }

        public ChartFieldsViewModel ViewModel
        {
            get { return this.viewModel; }
        }

        public SubCalcFieldDefinition[] FieldDefinitins
        {
            get { return fieldDefinitions; }
        }

        public AddChartDialogContent(SubCalcFieldDefinition[] fieldDefinitions)
            : this(ChartType.Areas, fieldDefinitions, true)
        { }

        public AddChartDialogContent(SubCalcFieldDefinition[] fieldDefinitions, IEnumerable<KeyValuePair<ChartType, string>> knownCharts)
            : this(ChartType.Areas, fieldDefinitions, knownCharts, true)
        { }

        public AddChartDialogContent(ChartType chartType, SubCalcFieldDefinition[] fieldDefinitions, bool canChangeChartType = false)
            : this(chartType, fieldDefinitions, ChartHost.KnownCharts, canChangeChartType)
        { }

        public AddChartDialogContent(ChartType chartType, SubCalcFieldDefinition[] fieldDefinitions, IEnumerable<KeyValuePair<ChartType, string>> knownCharts, bool canChangeChartType = false)
            : this()
        {
            this.fieldDefinitions = fieldDefinitions;
            this.viewModel = new ChartFieldsViewModel(this.fieldDefinitions);
        }
    }
}
