using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Page.Layouts;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Designers.Forms.Containers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components.Page.Charts
{
    public class ChartLegendPart : SilverPart, IWritable, IPrintExport
    {
        private const string ChartPartStreamName = "ChartPartId";

        //Part with the actual property.
        private Guid chartPartId;
        //Part to show in the PropertyEditor.
        private string partId;

        //Variable to store the Chart Parts.
        // So we don't have to iterate over the form surface look for Chart Parts when we scope to a different level
        // since form surface does not update the chart Scope is level.
        DataPair[] allChartParts;

        [PropertyHidden]
        public Guid ChartID { get; set; }

        #region Writable

        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);

            // If the stream has no stored key, ChartID and chartPartId keep Guid.Empty.
            if (stream.ContainsValue(ChartPartStreamName))
            {
                this.ChartID = stream.GetValue<Guid>(ChartPartStreamName);
                // ChartID is set only by Read; the PartId and ChartPartId setters
                // change chartPartId alone.
                this.chartPartId = ChartID;
            }
        }

        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);
            // Written under the same key Read looks up, so a saved legend reloads its chart.
            stream.Add(ChartPartStreamName, this.chartPartId);
        }

        #endregion

        #region IPrintExport Members

        public ExportElement Export(PrintExportContext context)
        {
            ExportChartLegend exportChartLegend = new ExportChartLegend();
            exportChartLegend.ChartPartId = this.chartPartId.ToString();
            return exportChartLegend;
        }

        #endregion

        public ChartLegendPart()
        {
            this.Title = "Chart Legend";
        }

        /// <summary>
        /// Display value for ChartPart property editor
        /// </summary>
        [ChartPartPickerEditor("AllChartParts")]
        [PropertyClassification(0, "Chart", new string[] { "Settings" })]
        public string PartId
        {
            get
            {
                return this.chartPartId.ToString();
            }

            set
            {
                // Compared against partId, which only this setter assigns, not against the current
                // chartPartId.
                if (this.partId != value)
                {
                    this.partId = value;
                    // new Guid throws on null or text that is not a GUID.
                    this.chartPartId = new Guid(value);
                    // The event name is the stream key, which matches the ChartPartId property
                    // name.
                    OnPropertyChanged(ChartPartStreamName);
                }
            }
        }

        /// <summary>
        /// Actual property to write to the stream.
        /// </summary>
        [PropertyHidden]
        public Guid ChartPartId
        {
            get
            {
                return this.chartPartId;
            }

            set
            {
                this.chartPartId = value;
                OnPropertyChanged(ChartPartStreamName);
            }
        }

        [PropertyHidden]
        public DataPair[] AllChartParts
        {
            get
            {
                // Without a surface, the last cached array is returned; it is null until first
                // computed or assigned.
                if(Surface != null)
                {
                    allChartParts = GetAllCharts(Surface).ToArray();
                }
                
                return allChartParts;
            }
            
            set
            {
                allChartParts = value;
            }
        }

        /// <summary>
        /// Method to get all the Chart parts for Chart Part picker
        /// </summary>
        /// <param name="surface">the forms surface</param>
        /// <returns>chartIds and the chart name</returns>
        public List<DataPair> GetAllCharts(IFormSurface surface)
        {
            List<DataPair> chartList = new List<DataPair>();
            // Gauge, win/loss bar, counter, counters and bubble charts are never offered in the
            // picker.
            var allCharts = surface.FilterChildren<ChartPart>().Where(item => !(item is GaugesChartPart)
                && !(item is WinLooseBarsChartPart) && !(item is CounterChartPart) && !(item is CountersChartPart) && !(item is BubblesChartPart));

            // With no matching charts, the result is an empty list, never null.
            if (allCharts.Count() != 0)
                chartList.AddRange(allCharts.Select(item => new DataPair(item.ComponentName, item.ComponentId)));
            
            return chartList;
        }
    }
}
