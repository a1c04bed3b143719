/*
 * Data-contract types for tile reports. A Tile pairs an ITileProvider with a list of TileData
 * groups. Each data row is mapped by the provider to a named TileData and merged into the group of
 * the same name, and the row is kept as a TileRow. A TileRow carries heading, subheading, entity
 * actions and a row icon derived from a ReportDefinition. DesignTileData bundles the tiles with
 * sort, group and stacking settings.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.Image;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Tiles
{
    [DataContract]
    public class Tile
    {
        public Tile()
        {

        }

        /// <summary>
        /// With a null provider every property stays null, including TileDataList. ProcessRow then
        /// returns early on the TileProvider check, so it never touches the list.
        /// </summary>
        public Tile(ITileProvider tileProvider, string name)
        {
            if(tileProvider != null)
            {
                this.Id = Guid.NewGuid().ToString();
                this.Name = name;
                this.SortDescription = tileProvider.SortDescription;
                this.TileProvider = tileProvider;
                this.TileDataList = new List<TileData>();
            }
        }

        public Tile(ITileProvider tileProvider, string name, ReportDefinition reportDefinition) : this(tileProvider, name)
        {
            this.ReportDefinition = reportDefinition;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string SortDescription { get; set; }
        /// <summary>
        /// Not a data member, so it is not serialized. TileRow construction reads it for every
        /// counted row.
        /// </summary>
        public ReportDefinition ReportDefinition { get; set; }
        [DataMember]
        public List<TileData> TileDataList { get; set; }

        /// <summary>
        /// Not serialized either, so a deserialized Tile has no provider and its ProcessRow does
        /// nothing.
        /// </summary>
        public ITileProvider TileProvider { get; set; }

        public void ProcessRow(DataRow row)
        {
            if (this.TileProvider == null)
            {
                return;
            }
            
            TileData tileData = this.TileProvider.ProcessRow(row);

            // Rows whose provider result has a null name are dropped entirely and are neither
            // counted nor listed.
            if(tileData.Name != null)
            {
                // Groups are matched by Name. The first TileData for a name becomes the group,
                // keeping its Data and Image, and later ones only increment its Count. For
                // example, rows giving "Today", "Today", "Yesterday" produce two groups with
                // counts 2 and 1.
                TileData mainTileData = this.TileDataList.FirstOrDefault(item => item.Name == tileData.Name);

                if(mainTileData == null)
                {
                    mainTileData = tileData;
                    tileData.Count = 1;
                    this.TileDataList.Add(tileData);
                }
                else
                {
                    mainTileData.Count += 1;
                }
                mainTileData.Rows.Add(new TileRow(row, this.ReportDefinition));
            }
        }   
    }


    [DataContract]
    public class TileRow
    {
        public TileRow()
        {
        }

        /// <summary>
        /// Heading and subheading come from the columns whose field names match the definition's
        /// heading fields. They stay null if the field is unset or no column matches.
        /// </summary>
        public TileRow(DataRow row, ReportDefinition reportDefinition)
        {
            this.Id = Guid.NewGuid().ToString();
            if (!String.IsNullOrEmpty(reportDefinition.ColumnHeadingField))
            {
                ReportColumn column = reportDefinition.Columns.FirstOrDefault(t => t.FieldData.Name == reportDefinition.ColumnHeadingField);

                if (column != null)
                {
                    this.Heading = this.GetFieldValue(row, column);
                }   
            }

            if (!String.IsNullOrEmpty(reportDefinition.ColumnSubHeadingField))
            {
                ReportColumn column = reportDefinition.Columns.FirstOrDefault(t => t.FieldData.Name == reportDefinition.ColumnSubHeadingField);

                if (column != null)
                {
                    this.SubHeading = this.GetFieldValue(row, column);
                }   
            }

            IEnumerable<IReportFilterActionProvider> actionProvider = ReportHelper.GetActionProviders(reportDefinition);

            this.EntityActions = ReportHelper.BuildEntityActions(row, actionProvider);

            // The first entity action supplies the id and type passed to each colour rule, and
            // both are null when there are no actions.
            string entityID = this.EntityActions.FirstOrDefault()?.EntityID;
            string entityType = this.EntityActions.FirstOrDefault()?.EntityTypeName;

            // Only non-null rules with a flow icon id or a rule id run. Each one that returns an
            // image overwrites RowImageInfo, so the last such rule decides the icon.
            foreach (var item in (reportDefinition.RowColorRules ?? new ReportRuleColor[0]).Where(rule => rule != null
                                  && ((rule.FlowExists && !string.IsNullOrWhiteSpace(rule.IconFlowId)) || (rule.RuleExists && !string.IsNullOrEmpty(rule.RuleId)))))
            {
                ImageInfo imageInfo = ReportHelper.RunReportColorRule(item, row, entityID, entityType, null)?.ImageInfo;
                if (imageInfo != null)
                {
                    // Non-URL images are stored in a cache and referenced by the returned id,
                    // while URL images are passed through as IconUrl.
                    if (imageInfo.ImageType != ImageInfoType.Url)
                    {
                        this.RowImageInfo = new TileIconImageInfo()
                        {
                            ImageId = ReportHelper.SaveImageInCache(imageInfo)
                        };
                    }
                    else
                    {
                        this.RowImageInfo = new TileIconImageInfo()
                        {
                            IconUrl = imageInfo.ImageUrl
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Numeric and date-time columns use the report's formatting, and any other column uses the
        /// raw value's ToString.
        /// </summary>
        private string GetFieldValue(DataRow row, ReportColumn column)
        {
            ReportColumnInfo formatInfo = new ReportColumnInfo(column);

            object value = row[column.FieldData.Name];

            string stringValue = (value != null) ? value.ToString() : null;

            if (value != null)
            {
                if(column.IsNumericType)
                {
                    stringValue = ReportHelper.GetFormattedNumericFieldValue(value, formatInfo, null);
                }
                else if(column.IsDateTimeType)
                {
                    stringValue = ReportHelper.GetFormattedDateTimeFieldValue(value, formatInfo);
                }
            }

            return stringValue;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Heading { get; set; }
        [DataMember]
        public string SubHeading { get; set; }
        [DataMember]
        public EntityReportAction[] EntityActions { get; set; }
        [DataMember]
        public TileIconImageInfo RowImageInfo { get; set; }
    }

    [DataContract]
    public class TileIconImageInfo
    {
        [DataMember]
        public string ImageId { get; set; }
        [DataMember]
        public string IconUrl { get; set; }
    }

    [DataContract]
    public class DesignTileData
    {
        public DesignTileData()
        {

        }

        public DesignTileData(Tile[] tiles, string sortBy, string groupBy, bool stackColumns)
        {
            this.Tiles = tiles;
            this.SortBy = sortBy;
            this.GroupBy = groupBy;
            this.StackColumns = stackColumns;
        }

        [DataMember]
        public Tile[] Tiles { get; set; }
        [DataMember]
        public string SortBy { get; set; }
        [DataMember]
        public string GroupBy { get; set; }
        [DataMember]
        public bool StackColumns { get; set; }
    }

    /// <summary>
    /// KnownType lets the data-contract serializer handle DateAgeTileData instances stored where
    /// TileData is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(DateAgeTileData))]
    public class TileData
    {
        public TileData()
        {
            this.Rows = new List<TileRow>();
        }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Title { get; set; }
        /// <summary>
        /// Set by Tile.ProcessRow to the number of rows merged into this group.
        /// </summary>
        [DataMember]
        public int Count { get; set; }
        /// <summary>
        /// Provider-specific value, for example age ticks, a DayOfWeek or the name string.
        /// </summary>
        [DataMember]
        public object Data { get; set; }
        [DataMember]
        public byte[] Image { get; set; }
        [DataMember]
        public TileDataType TileDataType { get; set; }
        [DataMember]
        public List<TileRow> Rows { get; set; }
    }

    public enum TileDataType
    {
        BaseTile,
        DateAgeTile,
        ValueTile
    }

    [DataContract]
    public class DateAgeTileData : TileData
    {
        public DateAgeTileData()
        {
            this.TileDataType = TileDataType.DateAgeTile;
        }

        [DataMember]
        public bool HasImage { get; set; }
    }
}
