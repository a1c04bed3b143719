/*
 * Delegate shapes for converting a T to and from bytes (read from a start index) and to and from
 * JSON strings.
 */
namespace TorveNor.Design.ConfigurationStorage.Converters
{
    public delegate T FromBytesConverter<T>(byte[] value, int startIndex);
    public delegate byte[] ToBytesConverter<T>(T value);
    public delegate T FromJsonStringConverter<T>(string s);
    public delegate string ToJsonStringConverter<T>(T value);
}
