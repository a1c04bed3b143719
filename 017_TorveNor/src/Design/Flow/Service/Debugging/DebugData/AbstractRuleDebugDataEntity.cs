namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using System;

    /// <summary>
    /// Base class for rule debug entities
    /// </summary>
    public abstract class AbstractRuleDebugDataEntity : AbstractDebugEntity
    {

        /// <summary>
        /// Build a rule debug entity
        /// </summary>
        /// <param name="name">entity name (what our debugger will display as the Rule name for these entities)</param>
        /// <param name="start">when this step executed</param>
        /// <param name="parent">other rule entity, if this entity is beneath another</param>
        public AbstractRuleDebugDataEntity(string name, DateTime start, RuleDebugData parent) : base(name, parent, start, null)
        {
            // this is a new flow or rule element (dirty will remain this way until something sets it to blank)
            this.IsDirty = true;
        }

        /// <summary>
        /// Flag tracking clean/dirty state (set after data transmission to client)
        /// </summary>
        public bool IsDirty { get; internal set; }

    }
}
