/*
 * Marker attribute allowed only on properties, with no members of its own.
 */
using System;

namespace TorveNor.Design.Flow
{
    [AttributeUsage (AttributeTargets.Property)]
    public class FlowEngineCacheKeyAttribute : Attribute
    {
    }
}
