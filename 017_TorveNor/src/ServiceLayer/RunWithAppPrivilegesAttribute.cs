using System;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Marks a class whose work runs with the application's privileges.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RunWithAppPrivilegesAttribute : Attribute
    {
        public RunWithAppPrivilegesAttribute()
        {
        }
    }
}
