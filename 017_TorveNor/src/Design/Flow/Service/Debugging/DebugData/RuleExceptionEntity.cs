namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Exception entity for rule flow failures
    /// </summary>
    public class RuleExceptionEntity : AbstractRuleDebugDataEntity
    {
        /// <summary>
        /// Build rule exception entity
        /// </summary>
        /// <param name="name">rule name (for debug indexing)</param>
        /// <param name="start">when the exception occurred</param>
        /// <param name="parent">parent debug entity (using which we'll be able to group multiple rule execution steps by execution)</param>
        /// <param name="ex">the exception that occurred</param>
        public RuleExceptionEntity(string name, DateTime start, RuleDebugData parent, Exception ex)
            : this(name, start, parent, ex.Message, ex.StackTrace, ex.GetType().FullName)
        {
        }

        /// <summary>
        /// Build rule exception entity
        /// </summary>
        /// <param name="name">rule name (for debug indexing)</param>
        /// <param name="start">when the exception occurred</param>
        /// <param name="parent">parent debug entity (using which we'll be able to group multiple rule execution steps by execution)</param>
        /// <param name="exMessage">exception message</param>
        /// <param name="exStackTrace">exception stack trace</param>
        /// <param name="exType">exception type</param>
        public RuleExceptionEntity(string name, DateTime start, RuleDebugData parent, string exMessage, string exStackTrace, string exType) : base(name, start, parent)
        {
            // make sure we provide our exception message as a nicer entity name... in case JSON mapping doesn't show our unique property names
            this.Name = this.Message = exMessage;
            // Message, stack trace and type are kept as plain strings, so an entity built from the
            // string overload needs no live Exception object.
            this.StackTrace = exStackTrace;
            this.ExceptionType = exType;
        }

        /// <summary>
        /// Exception message
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Exception details (stack trace)
        /// </summary>
        public string StackTrace { get; private set; }

        /// <summary>
        /// Exception type name
        /// </summary>
        public string ExceptionType { get; private set; }

        /// <summary>
        /// Short name shown by the debugger for this entity type; every exception entity,
        /// step-level ones included, reports the same text.
        /// </summary>
        public override string GetEntityShortName()
        { return "Rule Data"; }

        public override string GetEntityDescription()
        { return ""; }

        /// <summary>
        /// Adds no actions of its own; a null result from the base is treated as an empty list, so
        /// the returned array is never null.
        /// </summary>
        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
        List<BaseActionType> actions = new List<BaseActionType>(base.GetEntityActions(userContext, types) ?? new BaseActionType[0]);
        return actions.ToArray();
        }
    }
}
