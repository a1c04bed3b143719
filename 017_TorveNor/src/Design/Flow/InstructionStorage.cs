/*
 * Holds stored instructions in a synchronized dictionary keyed by top-level flow tracking id, with
 * each value a singly linked chain. Push prepends a link under a lock. Removal and cleaning build
 * a fresh chain of new links rather than editing old ones, so a reader walking a chain without the
 * lock still sees a complete list. Stale links are cleared by the InstructionStackCleaner job when
 * that type can be found, otherwise inline during a push at most once a minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    public static class InstructionStorage
    {
        private static SyncDictionary<string, FlowInstructionLink> instructions = new SyncDictionary<string, FlowInstructionLink>();
        private static object lockObject = new object();
        private static DateTime nextCleanTime = DateTime.MinValue;

        /// <summary>
        /// Once a link is stored, this class never changes its next field.
        /// </summary>
        internal class FlowInstructionLink
        {
            internal FlowExecutionStateInstruction instruction;
            internal FlowInstructionLink next;
            public FlowInstructionLink(FlowExecutionStateInstruction instruction)
            {
                this.instruction = instruction;
            }

        }

        private static Type instructionStorageCleanerType = null;
        /// <summary>
        /// If the cleaner type is found by its full name, it is cached and cleaning is left to that
        /// job, so later calls return at once.
        /// </summary>
        internal static void TryCleanLinks()
        {
            if(InstructionStorage.instructionStorageCleanerType != null)
            {
                // Special functionality handles cleaning.
                return;
            }

            InstructionStorage.instructionStorageCleanerType = TypeUtilities.FindTypeByFullName("TorveNor.Design.Flow.InstructionStackCleaner", true);

            if (InstructionStorage.instructionStorageCleanerType != null)
            {
                // Special functionality handles cleaning.
                return;
            }

            // The outer test avoids taking the lock on most pushes. The inner test stops two
            // threads that both passed it from cleaning twice, and the next time moves a minute
            // ahead before cleaning starts.
            if (DateTime.Now > nextCleanTime)
            {
                lock (lockObject)
                {
                    if (DateTime.Now > nextCleanTime)
                    {
                        nextCleanTime = DateTime.Now.AddMinutes(1);
                        CleanLinks();
                    }
                }
            }
        }

        /// <summary>
        /// Copies the keys under the lock, then rebuilds each flow's chain from live links and
        /// removes keys left empty.
        /// </summary>
        internal static void CleanLinks()
        {
            string[] keys = null;
            lock (InstructionStorage.lockObject)
            {
                keys = InstructionStorage.instructions.Keys.ToArray();
            }

            // An instruction flagged as being processed is dropped once its timestamp is more than
            // one minute old; any other instruction is dropped after ten minutes. For example, a
            // link stamped five minutes ago survives if it is unflagged but is dropped if it is
            // flagged.
            DateTime checkForBeingProcessedAstaleDate = DateUtilities.Now().Subtract(TimeSpan.FromMinutes(1));
            DateTime cleaningTooOldLinks = DateUtilities.Now().Subtract(TimeSpan.FromMinutes(10));
            foreach (string key in keys)
            {
                FlowInstructionLink oldChain = null;
                FlowInstructionLink newChain = null;
                if (instructions.TryGetValue(key, out oldChain))
                {

                    while (oldChain != null)
                    {
                        if (oldChain.instruction.BeingProcessed && oldChain.instruction.InstructionDateTime < checkForBeingProcessedAstaleDate)
                        { // it's stuck in a activity that is running too long, just let it go.
                        }
                        else if (!oldChain.instruction.BeingProcessed && oldChain.instruction.InstructionDateTime < cleaningTooOldLinks)
                        {
                            // Just Ignore this link. It's too old.
                        }
                        else
                        {
                            // Each kept link becomes the new head, so the rebuilt chain lists the
                            // kept instructions in reverse order.
                            FlowInstructionLink fill = new FlowInstructionLink(oldChain.instruction);
                            if (newChain != null)
                            {
                                fill.next = newChain;
                            }
                            newChain = fill;
                        }

                        oldChain = oldChain.next;
                    }
                }

                // A key removed meanwhile, or whose links were all dropped, ends up absent.
                if (newChain != null)
                {
                    instructions[key] = newChain;
                }
                else
                {
                    instructions.Remove(key);
                }
            }
        }

        /// <summary>
        /// Walks the top flow's chain in order and collects the user's instructions; an unknown
        /// flow gives an empty array, never null.
        /// </summary>
        public static FlowExecutionStateInstruction[] GetInstructionsForUserAndFlow(string userid, string flowId, bool includeCompleted = false)
        {
            flowId = FlowEngine.GetTopFlowTrackingId(flowId);
            FlowInstructionLink chain = null;
            if (InstructionStorage.instructions.TryGetValue(flowId, out chain))
            {
                List<FlowExecutionStateInstruction> instructions = new List<FlowExecutionStateInstruction>();
                while (chain != null)
                {
                    if (chain.instruction.InstructionForUser == userid)
                    {
                        if (!includeCompleted && !chain.instruction.BeingProcessed)
                        {
                            instructions.Add(chain.instruction);
                        }
                        else
                        {
                            instructions.Add(chain.instruction);
                        }
                    }
                    chain = chain.next;
                }
                return instructions.ToArray();
            }

            return new FlowExecutionStateInstruction[0];
        }

        /// <summary>
        /// Same walk as above, without the user filter.
        /// </summary>
        public static FlowExecutionStateInstruction[] GetInstructionsForFlow(string flowId, bool includeCompleted = false)
        {
            flowId = FlowEngine.GetTopFlowTrackingId(flowId);
            FlowInstructionLink chain = null;
            if (InstructionStorage.instructions.TryGetValue(flowId, out chain))
            {
                List<FlowExecutionStateInstruction> instructions = new List<FlowExecutionStateInstruction>();
                while (chain != null)
                {
                    if (!includeCompleted && !chain.instruction.BeingProcessed)
                    {
                        instructions.Add(chain.instruction);
                    }
                    else
                    {
                        instructions.Add(chain.instruction);
                    }

                    chain = chain.next;
                }
                return instructions.ToArray();
            }

            return new FlowExecutionStateInstruction[0];
        }


        /// <summary>
        /// Cleaning runs before the lock is taken. The new link points at the current head, so the
        /// newest instruction comes first until a rebuild reverses the chain.
        /// </summary>
        public static void PushInstruction(FlowExecutionStateInstruction instruction)
        {
            InstructionStorage.TryCleanLinks();

            string flowId = FlowEngine.GetTopFlowTrackingId(instruction.FlowTrackingId);

            FlowInstructionLink newLink = new FlowInstructionLink(instruction);
            lock (lockObject)
            {
                FlowInstructionLink oldLink = null;
                if (instructions.TryGetValue(flowId, out oldLink))
                {
                    newLink.next = oldLink;
                }
                instructions[flowId] = newLink;
            }
        }

        /// <summary>
        /// Matches by reference, so a distinct but equal instruction object is not removed. Every
        /// link to the same object is dropped, and an emptied chain removes the key.
        /// </summary>
        public static void RemoveInstruction(FlowExecutionStateInstruction instruction)
        {
            FlowInstructionLink oldChain = null;
            FlowInstructionLink newChain = null;
            string flowId = FlowEngine.GetTopFlowTrackingId(instruction.FlowTrackingId);

            lock (lockObject)
            {
                if (instructions.TryGetValue(flowId, out oldChain))
                {

                    while (oldChain != null)
                    {
                        if (object.ReferenceEquals(oldChain.instruction, instruction))
                        {
                        }
                        else
                        {
                            FlowInstructionLink fill = new FlowInstructionLink(oldChain.instruction);
                            if (newChain != null)
                            {
                                fill.next = newChain;
                            }
                            newChain = fill;
                        }

                        oldChain = oldChain.next;
                    }

                    if (newChain != null)
                    {
                        instructions[flowId] = newChain;
                    }
                    else
                    {
                        instructions.Remove(flowId);
                    }
                }
            }
        }
    }
}
