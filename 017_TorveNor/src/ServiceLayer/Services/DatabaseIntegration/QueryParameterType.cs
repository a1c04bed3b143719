/*
 * Twelve parameter types with implicit values 0 to 11; reordering the members changes their
 * numeric values.
 */
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    public enum QueryParameterType
    {
        String,
        Char,
        Logical,
        Byte,
        Int16,
        Int32,
        UInt64,
        Int64,
        Decimal,
        Double,
        DateTime,
        Guid
    } // enum QueryParameterType
}
