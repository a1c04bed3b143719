using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An attribute to add onto methods to make the flow engine aware of 
    /// what exceptions a given method could throw in the flow.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ThrowsExceptionAttribute : System.Attribute
    {
    }
}
