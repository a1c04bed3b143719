/*
 * Names five value types, String through DateTime, numbered 0 to 4.
 */
using System;

namespace CSVModifier.HelperClass
{
    public enum ValidationType
    {
        String, Boolean, Float, Integer, DateTime
    }
}
