/*
 * Generic delegate shapes for converting a value to and from bytes and JSON strings.
 */
namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public delegate byte[] ToBytesConverter<T>( T value );
    public delegate T FromBytesConverter<T>( byte[] value, int startIndex );
    public delegate string ToJsonStringConverter<T>( T value);
    public delegate T FromJsonStringConverter<T>(string s);
}
