/*
 * Attribute class that carries no data and has no members of its own.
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
