/*
 * Contracts and enums for metric tiles. IMetricDataHandler has a Name and FetchStatistics, whose
 * ClientStatistic array is the last argument of every other calculation, so one fetch can serve
 * the counts, percentage, times and data check for the same folder, date range and metric.
 * ITileReturnService is a WCF service contract returning tile data by metric list, single metric
 * or business flow, each taking a handler name override. The remaining enums set tile layout,
 * actions and indicators.
 */
using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Microsoft.Extensions.DependencyInjection;

namespace TorveNor.Design.Flow.CoreSteps.Metro;

public interface IMetricDataHandler
{
    string Name { get; }
    ClientStatistic[] FetchStatistics(string folderId, ReportDateRange reportDateRange, MetricDefinition metric);
    int GetCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    int GetPercentage(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    int GetCurrentCount(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    TimeSpan GetMinTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    TimeSpan GetMaxTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    TimeSpan GetAvgTime(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
    bool HasData(string folderId, ReportDateRange reportDateRange, MetricDefinition metric, ClientStatistic[] statistics);
}

[ServiceContract]
public interface ITileReturnService
{
    [OperationContract]
    AbstractTileReturn[] GetTileDataForMetrics(AbstractUserContext userContext, string[] metrics, string folderId, ReportDateRange reportDateRange, string overrideTileHandlerName);

    [OperationContract]
    TileReturn[] GetTileDataForBusinessFlow(AbstractUserContext userContext, string folderId, ReportDateRange reportDateRange, string businessFlowId, string overrideTileHandlerName);

    [OperationContract]
    AbstractTileReturn[] GetTileData(AbstractUserContext userContext, string metricId, string folderId, ReportDateRange reportDateRange, string overrideTileHandlerName);

    /// <summary>
    /// Returns handler names as plain strings, the same type the other operations take as
    /// overrideTileHandlerName.
    /// </summary>
    [OperationContract]
    string[] GetTileHandlerNames(AbstractUserContext userContext);
}

public enum IndicatorType
{
    None,
    Negative,
    Nuetral,
    Postive
}

/// <summary>
/// No member has value 0, so default(RollingDateRangeTimePeriodType) matches no named member;
/// Quarters is hidden from browsing.
/// </summary>
public enum RollingDateRangeTimePeriodType
{
    Days = 1,
    Weeks = 2,
    Months = 3,
    [Browsable(false)]
    Quarters = 4,
    Years = 5,
}

public enum RollingDateRangeType
{
    Last = 1,
    Next = 2,
}

public enum TileBulletStyle
{
    Bullet,
    Dash,
    Number,
    None
}

/// <summary>
/// Same names and numbers as TileImageHorizontalAlign, so a cast between the two keeps the meaning.
/// </summary>
public enum TileHorizontalAlign
{
    Left = 0,
    Right = 1,
    Center = 2,
}

public enum TileImageHorizontalAlign
{
    Left = 0,
    Right = 1,
    Center = 2,
}

public enum TileImageLocation
{
    Left,
    Right,
    Center,
}

public enum TileImageVerticalAlign
{
    Top,
    Center,
    Bottom,
}

public enum TileLineType
{
    Text,
    ProgressBar
}

public enum TileReturnActionType
{
    None,
    URL,
    NavigatePortal,
    EntityActions,
    RunFlow,
    PushDataToControls
}

public enum TileVerticalAlign
{
    Top,
    Center,
    Bottom
}
