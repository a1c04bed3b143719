using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a flow behavior as one that design patterns can be based on; with
    /// AllowDerivativeBehaviors the behaviors derived from it can be too.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class)]
    public class BehaviorDesignPatternAttribute : Attribute
    {
        public bool AllowDerivativeBehaviors { get; set; }
    }
}
