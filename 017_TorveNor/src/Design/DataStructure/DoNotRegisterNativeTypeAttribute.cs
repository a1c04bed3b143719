/*
 * An empty marker attribute with no members or usage limits, so it conveys meaning only by being
 * present on an element.
 */
using System;

namespace TorveNor.Design.DataStructure
{
    public class DoNotRegisterNativeTypeAttribute : Attribute
    {
    }
}
