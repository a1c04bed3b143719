using System;

namespace TorveNor.Design.Report.Service.Attributes
{
    /// <summary>
    /// Marker on a service method whose caller's user context is checked; only its presence
    /// counts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class UserCheckAttribute : Attribute
    {
    }
}
