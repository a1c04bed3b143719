/*
 * Marker attribute with no members; it declares no AttributeUsage, so the defaults apply.
 */
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    public class IgnoreAccessRestrictionsAttribute : Attribute
    {

    }
}
