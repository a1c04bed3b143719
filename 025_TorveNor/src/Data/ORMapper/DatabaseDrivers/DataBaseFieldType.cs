/*
 * Database-neutral field types: value types, Nullable forms of most of them, binary, text and XML,
 * and a primary-key marker.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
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
		t_String, // Technically Unicode string.
		t_NonUnicode_String,
		t_Enum,
		t_UInt16,
		t_UInt32,
		t_UInt64,
		t_Guid,

		t_byteArray,
		t_binary,

		/// <summary>
		/// No Nullable form exists for Date, the two string types or Enum.
		/// </summary>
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
        /// <summary>
        /// Values are implicit, so new members go at the end to keep every earlier number
        /// unchanged.
        /// </summary>
        t_XML,
        t_Time,
    }
}
