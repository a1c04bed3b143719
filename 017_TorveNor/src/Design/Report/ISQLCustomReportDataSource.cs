namespace TorveNor.Design.Report;


/// <summary>
/// You have the choice of writing the SQL data driver yourself as well, for more complex situations.
/// </summary>
/// <remarks>
/// DESIGN CONSIDERATIONS
/// Make sure you have these features available:
/// * handle column name wrapping
/// * handle table prefix appending
///     Note, prefixes only necessary when multiple tables with same name are open, like when user does a join.
/// * handle how to do paging
///     e.g Top (X), Limit(X)
/// * how to wrap strings
///     Check how the base SqlReportDataSourceBase.FormatColumnName() handles bad SQL characters.
/// * needs to how to clean values properly, to prevent SQL Injection
///     Having built in Report Filters is helpful for this purpose.
/// * any connection strings needed
///
/// </remarks>
public interface ISQLCustomReportDataSource : ICustomReportDataSource
{
    /// <returns>
    /// Full SQL including optional WHERE etc, suitable for using within something like
    /// [SELECT COL1, COL2 FROM TABLE WHERE X=1]
    /// If you are using a query parameterized replacement, the format is [{PAGINGINFO}] or [{PAGING}]
    /// </returns>
    public string GetSql();
}
