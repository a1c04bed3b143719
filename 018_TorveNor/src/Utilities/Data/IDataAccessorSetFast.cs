/*
 * Contract for getting and setting fields of a Type by a long key obtained from a field name.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public interface IDataAccessorSetFast
    {
        bool SetValueFast(Type t, long uniqueFieldNameHash, object value);
        bool GetValueFast(Type t, long uniqueFieldNameHash, out object result);
        long? GetUniqueFieldNameValueForFieldName(Type t, string fieldName);
    }
}
