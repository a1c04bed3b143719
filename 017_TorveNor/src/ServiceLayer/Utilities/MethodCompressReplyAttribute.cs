/*
 * Parameterless marker attribute, allowed only on methods, carrying no data.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodCompressReplyAttribute : Attribute
    {
        public MethodCompressReplyAttribute()
        {

        }
    }
}
