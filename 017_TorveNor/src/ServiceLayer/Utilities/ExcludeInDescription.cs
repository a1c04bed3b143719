/*
 * Marker attribute for properties only; it carries no data.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludeInDescription : Attribute
    {
        public ExcludeInDescription()
        {

        }
    }
}
