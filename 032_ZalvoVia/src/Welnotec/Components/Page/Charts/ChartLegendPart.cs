namespace Welnotec.Components.Page.Charts
{
    using TorveNor;
    using TorveNor.Design;
    using TorveNor.Design.Properties;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Page;
    using TorveNor.Design.Page.Layouts;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.Utilities;
    using NorbeTix.UI.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Legend part tied to one chart part by its Guid, kept under its own stream name.
    /// </summary>
    public class ChartLegendPart : NorbeTix.UI.Controls.SilverPart, IWritable, IPrintExport 
    {
        #region Serialization
        // Stream names
        private const string ChartPartStreamName = "ChartPartId";

        [PropertyHidden]
        public Guid ChartID { get; set; }

        /// <summary>
        /// The base state is read first, then the chart id. An older stream without the key leaves
        /// ChartID unchanged.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            base.Read(stream);

            if (stream.ContainsValue(ChartPartStreamName))
            {
                ChartID = stream.GetValue<Guid>(ChartPartStreamName);
            }
        }

        void IWritable.Save(WriteStream stream)
        {
            base.Save(stream);
            // ChartID is saved, so a ChartID set in code is persisted too.
            stream.Add(ChartPartStreamName, ChartID);
        }

        #endregion
        #region Print Export

        public ExportElement Export(PrintExportContext context)
        {
            // The export carries only the chart id as a string, so an unset Guid exports as all
            // zeros.
            return new ExportChartLegend()
            {
                ChartPartId = ChartID.ToString(),
            };
        }

        #endregion
    
    }
}
