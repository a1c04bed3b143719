namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    using System;

    /// <summary>
    /// Exception entity for rule execution failures
    /// </summary>
    public class RuleStepExceptionEntity : RuleExceptionEntity
    {
        /// <summary>
        /// Build rule execution exception entity
        /// </summary>
        /// <param name="name">owner-specified name</param>
        /// <param name="start">when the exception occurred</param>
        /// <param name="parent">parent debug entity (using which we'll be able to group multiple rule execution steps by execution)</param>
        /// <param name="ex">the exception that occurred</param>
        public RuleStepExceptionEntity(string name, DateTime start, RuleDebugData parent, string stepId, Exception ex)
            : this(name, start, parent, stepId, ex.Message, ex.StackTrace, ex.GetType().FullName)
        {
        }

        /// <summary>
        /// Build rule execution exception entity
        /// </summary>
        /// <param name="name">owner-specified name</param>
        /// <param name="start">when the exception occurred</param>
        /// <param name="parent">parent debug entity (using which we'll be able to group multiple rule execution steps by execution)</param>
        /// <param name="exMessage">exception message</param>
        /// <param name="exStackTrace">exception stack trace</param>
        /// <param name="exType">exception type</param>
        public RuleStepExceptionEntity(string name, DateTime start, RuleDebugData parent, string stepId, string exMessage, string exStackTrace, string exType) : base(name, start, parent, exMessage, exStackTrace, exType)
        {
            // StepId is set only after the base has copied the exception details, and the entity's
            // Name is left as the exception message set by the base.
            this.StepId = stepId;
        }

        /// <summary>
        /// The ID of the step exception
        /// </summary>
        public string StepId { get; private set; }

    }
}
