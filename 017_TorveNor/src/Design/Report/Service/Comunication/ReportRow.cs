/*
 * Carries one report row to the client: cell values, preview text, colors, selection parameters
 * and the entity actions offered on the row. Setting EntityActions also fills in missing image ids
 * by resolving each action's entity type and asking an image fetcher for a key, so assigning the
 * array changes the actions it contains. CellColorData turns the name/value color pairs into typed
 * entries, one per field.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace TorveNor.Design.Report.Service.Comunication
{
    [Writable]
    [DataContract]
    public class ReportRow
    {
        [WritableValue]
        [DataMember]
        public DataPair[] Data { get; set; }
        [WritableValue]
        [DataMember]
        public string PreviewText { get; set; }

        /// <summary>
        /// A backing field lets the setter enrich the actions on assignment. The getter returns the
        /// same array that was assigned.
        /// </summary>
        private EntityReportAction[] _entityActions;
        [DataMember]
        public EntityReportAction[] EntityActions
        {
            get
            {
                return this._entityActions;
            }
            set
            {
                this._entityActions = value;
                // Only actions whose EntityImageId is null or empty are touched, and only when the
                // type resolves and the factory returns an IPlatformImageFetcher; otherwise the id
                // stays empty.
                if (value != null)
                {
                    foreach (EntityReportAction entityReportAction in value)
                    {
                        if (string.IsNullOrEmpty(entityReportAction.EntityImageId))
                        {
                            Type t = TypeUtilities.FindTypeByFullName(entityReportAction.EntityTypeName, true);
                            if (t != null)
                            {
                                IPlatformImageFetcher instance = PlatformImageFetcherFactory.Instance.GetObject(t) as IPlatformImageFetcher;
                                if (instance != null)
                                {
                                    entityReportAction.EntityImageId = instance.GetPlatformImageKey(entityReportAction.EntityID, t);
                                }
                            }
                        }
                    }
                }
            }
        }
        [WritableValue]
        [DataMember]
        public ReportColors RowColors { get; set; }
        [PropertyHidden]
        [WritableValue]
        [DataMember]
        public DataPair[] CellColors { get; set; }

        /// <summary>
        /// Not a DataMember, so DataContract serialization skips it. It is rebuilt from CellColors
        /// on every read.
        /// </summary>
        public ReportRowCellColor[] CellColorData
        {
            get
            {
                // Null or empty CellColors give an empty array, never null.
                if (this.CellColors == null || this.CellColors.Length == 0)
                    return new ReportRowCellColor[0];
                // Pairs whose value is null or not a ReportColors are dropped. For example, pairs
                // (Price, some colors) and (Qty, null) give one entry, with FieldName Price.
                return this.CellColors.
                    Where<DataPair>(cc => cc.OutputValue != null && cc.OutputValue is ReportColors).
                    Select<DataPair, ReportRowCellColor>(scc => new ReportRowCellColor()
                    {
                        Color = (scc.OutputValue as ReportColors),
                        FieldName = scc.Name
                    }).ToArray<ReportRowCellColor>();
            }
        }

        [DataMember]
        public int RowId { get; set; }

        [DataMember]
        public DataPair[] SelectionParameters { get; set; }

        [DataMember]
        public string RowIdKey { get; set; }
    }

    /// <summary>
    /// Typed form of one CellColors entry: the pair's Name as the field name, and its ReportColors
    /// value.
    /// </summary>
    public class ReportRowCellColor
    {
        private string fieldName;
        private ReportColors color;

        public string FieldName
        {
            get
            {
                return this.fieldName;
            }
            set
            {
                this.fieldName = value;
            }
        }

        public ReportColors Color
        {
            get
            {
                return this.color;
            }
            set
            {
                this.color = value;
            }
        }
    }
}
