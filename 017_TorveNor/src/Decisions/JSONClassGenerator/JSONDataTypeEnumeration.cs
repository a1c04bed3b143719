using System;

namespace Decisions.JSONClassGenerator
{
    /// <summary>
    /// These are all of the possible data types we can output in a JSON Object.
    /// </summary>
    public enum JSONDataTypeEnumeration
    {
        /// <summary>
        /// No explicit values: Anything is 0 and NonConstrained is 16, so inserting a member
        /// renumbers every later one.
        /// </summary>
        Anything,
        String,
        Boolean,
        Integer,
        Long,
        Float,
        Date,
        NullableInteger,
        NullableLong,
        NullableFloat,
        NullableBoolean,
        NullableDate,
        Object,
        Array,
        Dictionary,
        NullableSomething,
        NonConstrained,
    }
}
