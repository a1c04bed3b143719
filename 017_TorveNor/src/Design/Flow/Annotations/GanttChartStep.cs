/*
 * Prepares a Gantt chart step by turning the date ranges in its "Gantt Data" input into whole day
 * offsets the renderer can draw. GetDisplayData writes the chart's total span, and each item's
 * start offset and length, back into the input object itself. It then passes that object on after
 * the base pairs. Title and bar margin are saved settings shown under "Chart Setup", and the extra
 * data always turns labels and values on.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Annotations
{
    [Writable]
    public class GanttChartStep : BaseChartStep
    {
        const string CHART_SETUP = "Chart Setup";

        [WritableValue]
        private string title;
        
        [WritableValue]
        private int barOuterMargin = 10;

        const string CHART_DATA_NAME = "Gantt Data";
        public override DataPair[] GetDisplayData(StepStartData data)
        {
            // The cast yields null when the entry is not a GanttChartInfo; the pair is still
            // emitted, carrying null.
            GanttChartInfo value = data[CHART_DATA_NAME] as GanttChartInfo;
            if (value is not null)
            {
                var startDate = value.StartDate;
                var endDate = value.EndDate;
                // The int cast truncates fractional days toward zero.
                value.TotalDuration = (int)(endDate - startDate).TotalDays;
                if(value.Data is not null)
                {
                    foreach (var dataItem in value.Data)
                    {
                        // Both numbers are clamped to the range 0 to TotalDuration. In a 30 day
                        // chart, an item starting 5 days before the chart start gets StartValue 0,
                        // and an item lasting 40 days gets Duration 30.
                        int startVal = Math.Min(Math.Max((int)(dataItem.StartDate - startDate).TotalDays, 0), value.TotalDuration);
                        int dur = Math.Min(Math.Max((int)(dataItem.EndDate - dataItem.StartDate).TotalDays, 0), value.TotalDuration);
                        dataItem.StartValue = startVal;
                        dataItem.Duration = dur;
                    }
                }
            }
            var myDataPair = new DataPair(CHART_DATA_NAME, value);
            return base.GetDisplayData(data).Concat(new DataPair[] { myDataPair }).ToArray();
        }

        [PropertyClassification(new[] { CHART_SETUP }, "Title", 1)]
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [PropertyClassification(new[] { CHART_SETUP }, "Bar Outer Margin", 2)]
        public int BarOuterMargin
        {
            get { return barOuterMargin; }
            set
            {
                barOuterMargin = value;
                OnPropertyChanged(nameof(BarOuterMargin));
            }
        }

        public override DataPair[] GetAdditionalData()
        {
            // ShowLabel and ShowValue are fixed at true, because this step has no settings for
            // them.
            return base.GetAdditionalData().Concat(new DataPair[]
            {
                new DataPair(nameof(Title), Title),
                new DataPair(nameof(BarOuterMargin), BarOuterMargin),
                new DataPair("ShowLabel", true),
                new DataPair("ShowValue", true),
            }).ToArray();
        }

        public override DataDescription[] InputData
        {
            get
            {
                var dataDescription = base.InputData.ToList();
                return dataDescription.Concat(new DataDescription[]{
                    new DataDescription(typeof(GanttChartInfo), CHART_DATA_NAME, false),
                }).ToArray();
            }
        }
    }
}
