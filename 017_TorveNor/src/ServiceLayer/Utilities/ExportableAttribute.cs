/*
 * Marker attribute for classes; it carries no data.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExportableAttribute : Attribute
    {
        public ExportableAttribute()
        {

        }
    }
}
