/*
 * Lists the BPMN step kinds, each tagged with a BPMNCategory attribute naming one of three groups:
 * Level 1, Level 2 or Other. The members of each group sit together, so their implicit integer
 * values run 0 to 16 for Level 1, 17 to 41 for Level 2 and 42 to 52 for Other.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Annotations
{
    /// <summary>
    /// No values are set explicitly, so inserting or reordering members shifts the number of every
    /// later member; anything that stores these numbers would then read a different step kind.
    /// </summary>
    public enum BPMNSTepType {
        [BPMNCategory("Level 1")]
        Start,
        [BPMNCategory("Level 1")]
        Message,
        [BPMNCategory("Level 1")]
        Timer,
        [BPMNCategory("Level 1")]
        End,
        [BPMNCategory("Level 1")]
        RedMessage,
        [BPMNCategory("Level 1")]
        Terminate,
        [BPMNCategory("Level 1")]
        Task,
        [BPMNCategory("Level 1")]
        UserTask,
        [BPMNCategory("Level 1")]
        ServiceTask,
        [BPMNCategory("Level 1")]
        Subprocess,
        [BPMNCategory("Level 1")]
        Parallel,
        [BPMNCategory("Level 1")]
        Exclusive,
        [BPMNCategory("Level 1")]
        DataObject,
        [BPMNCategory("Level 1")]
        DataStorage,
        [BPMNCategory("Level 1")]
        BlackBox,
        [BPMNCategory("Level 1")]
        Pool,
        [BPMNCategory("Level 1")]
        Note,
        [BPMNCategory("Level 2")]
        ReceiveTask,
        [BPMNCategory("Level 2")]
        SendTask,
        [BPMNCategory("Level 2")]
        BusinessRuleTask,
        /// <summary>
        /// This is a separate member from UserTask (value 20 against 7), so the two kinds carry
        /// different categories.
        /// </summary>
        [BPMNCategory("Level 2")]
        Level2UserTask,
        [BPMNCategory("Level 2")]
        AdhocSubprocess,
        [BPMNCategory("Level 2")]
        TransactionalSubprocess,
        [BPMNCategory("Level 2")]
        LoopingActivity,
        [BPMNCategory("Level 2")]
        MultiInstanceActivity,
        [BPMNCategory("Level 2")]
        CallSubprocess,
        [BPMNCategory("Level 2")]
        Inclusive,
        [BPMNCategory("Level 2")]
        EventGateway,
        [BPMNCategory("Level 2")]
        ConditionalStart,
        [BPMNCategory("Level 2")]
        SignalStart,
        [BPMNCategory("Level 2")]
        SignalEnd,
        [BPMNCategory("Level 2")]
        Error,
        [BPMNCategory("Level 2")]
        Escalation,
        [BPMNCategory("Level 2")]
        CatchLink,
        [BPMNCategory("Level 2")]
        ThrowLink,
        [BPMNCategory("Level 2")]
        CatchMessage,
        [BPMNCategory("Level 2")]
        ThrowMessage,
        [BPMNCategory("Level 2")]
        CatchConditional,
        [BPMNCategory("Level 2")]
        CatchTimer,
        [BPMNCategory("Level 2")]
        ThrowEscalation,
        [BPMNCategory("Level 2")]
        CatchSignal,
        [BPMNCategory("Level 2")]
        ThrowSignal,
        /// <summary>
        /// The Other group begins here at value 42, after the 25 Level 2 members.
        /// </summary>
        [BPMNCategory("Other")]
        Cancel,
        [BPMNCategory("Other")]
        Compensation,
        [BPMNCategory("Other")]
        Multiple,
        [BPMNCategory("Other")]
        Manual,
        [BPMNCategory("Other")]
        Script,
        [BPMNCategory("Other")]
        SendMsg,
        [BPMNCategory("Other")]
        Service,
        [BPMNCategory("Other")]
        Complex,
        [BPMNCategory("Other")]
        ExclusiveStart,
        [BPMNCategory("Other")]
        ParallelStart,
        /// <summary>
        /// The third user task kind, value 52, in the Other group. It is the last member, so
        /// appending after it leaves all existing values unchanged.
        /// </summary>
        [BPMNCategory("Other")]
        OtherUserTask

    }
}
