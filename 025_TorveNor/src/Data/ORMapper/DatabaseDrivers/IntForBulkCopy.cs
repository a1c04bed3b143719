namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Settings for a bulk copy run; a new instance has every value at its type default, while
    /// Default sets the timeout to 120.
    /// </summary>
    public class BulkCopyOptions
    {
        /// <summary>
        /// Enables or disables server-side processing of insert triggers for the SqlBulkCopy instance.
        /// </summary>
        /// <remarks>
        /// By default, SqlBulkCopy operations don't fire insert triggers on the destination table. Setting it to True causes SqlBulkCopy operations to fire insert triggers.
        /// </remarks>
        public bool FireTriggers { get; set; }

        /// <summary>
        /// The number of rows in each batch.
        /// </summary>
        /// <remarks>
        /// At the end of each batch, the rows in the batch are sent to the server.
        /// The default is 0. Zero indicates all rows in the data source will be copied to the destination
        /// in a single batch.
        /// </remarks>
        public int BatchSize { get; set; }

        /// <summary>
        /// Number of seconds for the operation to complete before it times out.
        /// </summary>
        /// <remarks>
        /// The default is 120. Zero indicates no limit. An InvalidOperationException
        /// will be generated if the timeout period is exceeded.
        /// </remarks>
        public int BulkCopyTimeout { get; set; }

        /// <summary>
        /// If true destination tables without columns in source will be copied with empty (null) columns
        /// by-default (false) ArgumentException will be thrown if table not exists
        /// </summary>
        public bool SkipMissingColumns { get; set; }

        /// <summary>
        /// Returns a fresh object each time, so callers may change it without affecting others.
        /// </summary>
        public static BulkCopyOptions Default
        {
            get
            {
                return new BulkCopyOptions()
                {
                    FireTriggers = false,
                    BulkCopyTimeout = 120,
                    BatchSize = 0
                };
            }
        }
    }

    /// <summary>
    /// Describes one column that failed while being modified, with the table, backup table, and
    /// error details.
    /// </summary>
    public class CheckTypeColumnErrorInfo
    {
        /// <summary>
        /// Name of problematic column
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Name of table containing problematic column
        /// </summary>
        public string TableName { get; set; }
        /// <summary>
        /// Name of backup table containly updating column
        /// </summary>
        public string BackupTableName { get; set; }

        /// <summary>
        /// Error messgae which occurs during modification of richtext column
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Stack trace of Error occures during modification of richtext column
        /// </summary>
        public string StackTrace { get; set; }
    }
}
