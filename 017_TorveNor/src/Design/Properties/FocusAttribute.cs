/*
 * Parameterless marker attribute that stores no values.
 */
using System;

namespace TorveNor.Design.Properties
{
    public class FocusAttribute : Attribute
    {
        public FocusAttribute()
        { 

        }
    }
}
