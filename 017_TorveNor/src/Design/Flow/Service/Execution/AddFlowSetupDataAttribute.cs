using System;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Marks a service whose calls hand flow setup data to the client.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
    public class AddFlowSetupDataAttribute : Attribute
    {
    }
}
