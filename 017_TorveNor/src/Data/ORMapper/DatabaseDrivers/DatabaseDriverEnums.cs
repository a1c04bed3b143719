/*
 * Holds enumerations and a delegate shared by the database drivers. DataBaseFieldType names the
 * logical field types that drivers map to provider types. The smaller enums name recovery models,
 * date parts, sort directions and string comparisons, and the delegate types a connection-string
 * change notice that carries both the old and the new value. No member sets an explicit value, so
 * each integer is the member's position; inserting or reordering members renumbers every later one
 * wherever values are stored or cast.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Nullable variants are separate members, so t_Int32 and t_Nullable_Int32 are distinct values;
    /// t_String, t_Date, t_Enum and the binary types have no nullable partner here.
    /// </summary>
    public enum DataBaseFieldType
    {
        t_bool,
        t_byte,
        t_char,
        t_DateTime,
        t_Date,
        t_TimeSpan,
        t_decimal,
        t_double,
        t_Int16,
        t_Int32,
        t_Int64,
        t_SByte,
        t_Single,
        t_String,
        t_NonUnicode_String,
        t_Enum,
        t_UInt16,
        t_UInt32,
        t_UInt64,
        t_Guid,
        t_byteArray,
        t_binary,
        t_Nullable_bool,
        t_Nullable_byte,
        t_Nullable_char,
        t_Nullable_DateTime,
        t_Nullable_TimeSpan,
        t_Nullable_decimal,
        t_Nullable_double,
        t_Nullable_Int16,
        t_Nullable_Int32,
        t_Nullable_Int64,
        t_Nullable_SByte,
        t_Nullable_Single,
        t_Nullable_UInt16,
        t_Nullable_UInt32,
        t_Nullable_UInt64,
        t_Nullable_Guid,
        t_Text,
        t_PK_Field,
        t_XML,
        t_Time
    }

    public enum DatabaseRecoveryModelEnum
    {
        Simple,
        Full
    }

    /// <summary>
    /// Used with an int amount by IORMDatabaseInterface.GetDateAddExpression; for example, Days
    /// with 7 asks for an expression seven days past the column's value.
    /// </summary>
    public enum DatePartForSQLDate
    {
        Quarters,
        Years,
        Months,
        Weeks,
        Days,
        Hours,
        Minutes,
        Seconds,
        Millis
    }

    public enum SortType
    {
        Unsorted,
        Ascending,
        Descending
    }

    /// <summary>
    /// Overlaps QueryMatchType but adds Matches and MatchesWithoutCase, and has none of the
    /// ordering comparisons.
    /// </summary>
    public enum StringCondition
    {
        Equals,
        EqualsWithoutCase,
        Matches,
        MatchesWithoutCase,
        StartsWith,
        EndsWith,
        Contains,
        NotEqualTo,
        IsNull,
        IsNotNull
    }

    /// <summary>
    /// Handlers get both strings, so a subscriber can tell what changed without keeping its own
    /// copy.
    /// </summary>
    public delegate void StringConnectionChangedEventHandler(string oldConnectionString, string newConnectionString);
}
