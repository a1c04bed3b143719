/*
 * Plain data holder describing one column check failure: the column, its table, a backup table
 * name, and the error message with its stack trace.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class CheckTypeColumnErrorInfo
	{
        public string ColumnName { get; set; }
        public string TableName { get; set; }
        public string BackupTableName { get; set; }
        public string ErrorMessage { get; set; }
        public string StackTrace { get; set; }
	}
}
