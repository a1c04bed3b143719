/*
 * View models for the compact report viewer and its drill-downs. TextOutputMobileModel flattens
 * text-output items into ReportRow objects made of name/value pairs. It also collects the distinct
 * tile data headings and derives a grouping index from them. CompactTileViewModel copies its ids
 * from a ReportViewerPartCompactModel, which holds the part, ids and mode names of one compact
 * viewer. The drill-down and text-output classes are flat request holders with no logic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using TorveNor;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Filters;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using ZalvoVia.MVC.Host.Models.Home;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.ServiceLayer.Services.ContextData.MemberInfo;
using TorveNor.ServiceLayer.Services.Registration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Welnotec.Components.Page.ReportViewer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class CompactTileViewModel
    {
        public Tile[] Tiles { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public string InstanceId { get; set; }
        public string SortStyle { get; set; }

        public CompactTileViewModel(){}

        /// <summary>
        /// Copies the report, folder and instance ids from the compact model, whose ContextId
        /// becomes ReportContextId here; that model must be non-null.
        /// </summary>
        public CompactTileViewModel(Tile[] tiles, string sortStyle, ReportViewerPartCompactModel reportViewerPartCompactModel)
        {
            Tiles = tiles;
            ReportId = reportViewerPartCompactModel.ReportId;
            FolderId = reportViewerPartCompactModel.FolderId;
            ReportContextId = reportViewerPartCompactModel.ContextId;
            InstanceId = reportViewerPartCompactModel.InstanceId;
            SortStyle = sortStyle;
        }
    }

    public class TextOutputMobileModel
    {
        public string InstanceId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public int GroupNo { get; set; }
        public ReportRow[] ReportRows { get; set; }
        public TileData[] TileDatas { get; set; }

        /// <summary>
        /// items and every item's TileDataList must be non-null, because both are enumerated
        /// without a check.
        /// </summary>
        public TextOutputMobileModel(string instanceId, string folderId, string reportId, IEnumerable<ReportTextOutput> items, string defaultGroupName)
        {
            this.InstanceId = instanceId;
            this.FolderId = folderId;
            this.ReportId = reportId;
            // GroupNo stays int.MaxValue unless a non-empty default group name is given.
            GroupNo = Int32.MaxValue;
            List<ReportRow> reportRows = new List<ReportRow>();
            List<TileData> tileDatas = new List<TileData>();
            foreach (ReportTextOutput item in items)
            {
                // Every row starts with a "Text" pair holding the item text, placed before any
                // tile pairs.
                List<DataPair> datas = new List<DataPair>()
                {
                    new DataPair(){Name = "Text", OutputValue = item.ItemText}
                };
                // Each tile adds two pairs: its Title with its Name, and Title plus "_Data" with
                // its Data. Example: a tile titled "Status" adds "Status" holding its Name and
                // "Status_Data" holding its Data.
                foreach (TileData tileData in item.TileDataList)
                {
                    string name = tileData.Title;
                    datas.Add(new DataPair()
                    {
                        Name = name,
                        OutputValue = tileData.Name
                    });
                    name = String.Format("{0}_Data", name);
                    datas.Add(new DataPair()
                    {
                        Name = name,
                        OutputValue = tileData.Data
                    });
                    // Keeps the first tile data for each Title and TileDataType pair, so the
                    // headings appear in the order they are first seen across all items; two tiles
                    // with the same title but different types are both kept.
                    if (tileDatas.FirstOrDefault(existing => existing.Title == tileData.Title && existing.TileDataType == tileData.TileDataType) == null)
                    {
                        tileDatas.Add(tileData);
                    }
                }

                // EntityActions comes straight from the item, so each row keeps the actions of its
                // own item.
                ReportRow row = new ReportRow()
                {
                    Data = datas.ToArray(),
                    EntityActions = item.Actions
                };
                reportRows.Add(row);
            }

            if (!String.IsNullOrEmpty(defaultGroupName))
            {
                // GroupNo is the one-based position of the first heading whose Title equals the
                // default name. Example: headings Status, Owner with default "Owner" give 2. With
                // no match, FirstOrDefault yields null, IndexOf returns -1 and GroupNo becomes 0.
                GroupNo = (tileDatas.IndexOf(tileDatas.FirstOrDefault(item => item.Title == defaultGroupName))) + 1;
            }
            this.TileDatas = tileDatas.ToArray();
            this.ReportRows = reportRows.ToArray();
        }
    }

    public class ReportViewerPartCompactModel
    {
        /// <summary>
        /// These three names are the values DefaultSupportedViews returns.
        /// </summary>
        public const string DEFAULT_TILES_VIEW_NAME = "Tiles";
        public const string DEFAULT_TEST_VIEW_NAME = "Text";
        public const string DEFAULT_CALANDER_VIEW_NAME = "Calendar";

        public ReportViewerPartCompactModel()
        {
            
        }
        public ReportViewerPartCompactModel(ReportViewerPart reportViewerPart)
        {
            ReportViewerPart = reportViewerPart;
        }
        public ReportViewerPart ReportViewerPart { get; set; }
        public string InstanceId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public string ReportCellId { get; set; }
        public string Mode { get; set; }
        public string[] SupportedModes { get; set; }
        public bool IsDrillDownView { get; set; }
        public bool HasRuntimeFilters { get; set; }
        public string ReportName { get; set; }
        public string ContextId { get; set; }
        public ReportViewerPart InitialData { get; set; }
        public TileDrillDownModel TileDrillDownModel { get; set; }
        public bool IsFilteredData { get; set; }
        public string ComponentId { get; set; }
        /// <summary>
        /// Builds a new array of "Tiles", "Text" and "Calendar" on each read, so a caller that
        /// changes the returned array does not affect later reads.
        /// </summary>
        public string[] DefaultSupportedViews
        {
            get
            {
                return new[]{ DEFAULT_TILES_VIEW_NAME, DEFAULT_TEST_VIEW_NAME, DEFAULT_CALANDER_VIEW_NAME};
            }
        }
        public ReportViewContext ReportViewContext { get; set; }
        public string SerializedFilters { get; set; }
    }

    /// <summary>
    /// Identifies the tile a drill-down starts from, together with the report, context and
    /// component it belongs to.
    /// </summary>
    public class TileDrillDownModel
    {
        public string TileId { get; set; }
        public string TileName { get; set; }
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string TileType { get; set; }
        public string ReportContextId { get; set; }
        public string ComponentId { get; set; }
        /// <summary>
        /// for tags and tiles, drilldown to another tile view if need.
        /// (query string item “GroupingFields”: tile names separated with “,” )
        /// </summary>
        public string GroupingFields { get; set; }
        public string SortStyle { get; set; }
    }

    /// <summary>
    /// Holds the possible starting points of a drill-down, such as a matrix cell, tile, chart
    /// series or calendar range, next to the report and instance ids.
    /// </summary>
    public class ReportDrillDownModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string InstanceId { get; set; }
        public string MatrixCellId { get; set; }
        public string TileId { get; set; }
        public string TileType { get; set; }
        public string TileName { get; set; }
        public string ReportSearchKey { get; set; }
        public bool IsDrill { get; set; }
        public string DrillDownMode { get; set; }
        public string ComponentId { get; set; }
        /// <summary>
        /// for tags and tiles, drilldown to another tile view if need.
        /// (query string item “GroupingFields”: tile names separated with “,” )
        /// </summary>
        public string GroupingFields { get; set; }
        public string SortStyle { get; set; }
        public string ChartId { get; set; }
        public bool UseMatrixAsSource { get; set; }
        public string DrillDownFrom { get; set; }
        public string GridNavigationBehaviour { get; set; }
        public string ParentReportViewerInstanceId { get; set; }
        public bool IsDrillDownComplete { get; set; }
        // for VIEW_CALANDER_DRILL_DOWN
        public string CalendarStartDate { get; set; }
        public string CalendarEndDate { get; set; }

        public string ChartAvailableSeriesNames { get; set; }
        public ChartType ChartType { get; set; }

        public string SeriesNames { get; set; }

    }

    /// <summary>
    /// Flat set of paging, display, search and drill options for text output; each property is set
    /// on its own and none is derived here.
    /// </summary>
    public class TextOutputModel
    {
        public string id { get; set; }
        public string outputMode { get; set; }
        public string reportId { get; set; }
        public string folderId { get; set; }
        public bool showActionBar { get; set; }
        public bool showCellActionBar { get; set; }
        public int minPrimaryActions { get; set; }
        public int minSecondaryActions { get; set; }
        public string instanceID { get; set; }
        public string reportViewContext { get; set; }
        public bool isDrill { get; set; }
        public string searchString { get; set; }
        public int columnToDisplay { get; set; }
        public int pageIndex { get; set; }
        public int rowPerPage { get; set; }
        public bool usePaging { get; set; }
        public int groupNo { get; set; }
        public bool useMatrixAsSource { get; set; }
        public string reportSearchKey { get; set; }
        public bool isDrillForTile { get; set; }
        public string tileType { get; set; }
        public string TileID { get; set; }
        public string NoDataMessage { get; set; }

        public string groupingFields { get; set; }
        public bool isDrillDownLoaded { get; set; }
        public string ChartAvailableSeriesNames { get; set; }
        public ChartType ChartType { get; set; }
    }
}
