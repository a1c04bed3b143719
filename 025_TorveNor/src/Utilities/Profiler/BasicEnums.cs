#region Using Directives


#endregion

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// Describes the type of profiler activity this event describes.<para/>
    /// 1 - Info: This indicates that the event describes information pertaining to profiling like a state transition.<para/>
    /// 2 - Sql Statement: This indicates that the event describes the details of a SQL call to a database like the statement and the data paramters passed in.
    /// </summary>
    public enum ProfilerDetailType
    {
        /// <summary>
        /// ErrorLogMessage is 0, so a default-initialized detail type reads as an error log entry
        /// rather than Info.
        /// </summary>
        ErrorLogMessage = 0,
        Info = 1,
        SqlStatement = 2
    }

    /// <summary>
    /// Describes what type of event this profiler data is measuring.
    /// </summary>
    public enum ProfilerType
    {
        /// <summary>
        /// Values are explicit, so new kinds can be appended without renumbering stored profiler
        /// records.
        /// </summary>
        Flow = 0,
        FlowStep = 1,
        Rule = 2,
        RuleStep = 3,
        Report = 4,
        Job = 5,
        Service = 6,
        Method = 7,
        Database = 8,
        BootStep = 9,
        FlowRuleSet = 10,
        ORM = 11,
        General = 12,
        Usage = 13,
        ApplicationStartup = 14,
        Count = 15
    }
    /// <summary>
    /// Describes what should happen to the thread profile data after it has completed.
    /// </summary>
    public enum ThreadProfileEndBehavior
    {
        /// <summary>
        /// WriteToLog is 0 and therefore the default when no behavior is set.
        /// </summary>
        WriteToLog = 0,
        WriteToDatabase = 1,
        DoNothing = 2
    }
}
