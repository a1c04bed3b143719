/*
 * Keeps per-flow instructions for users and hands them out by priority. Push drops or deduplicates
 * completion-type instructions, stores the rest in InstructionStorage, then forwards them through
 * a shared communication object. Pop and GetInstructionsById read from storage by the top-level
 * flow tracking id, so instructions from nested flows share one queue. Pop only flags the chosen
 * instruction and leaves it stored; removal happens through RemoveInstructionById or the bulk
 * removal methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using System.Collections;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    public static class InstructionStack
    {
        /// <summary>
        /// Each thread has its own copy, so marking one worker as background does not change other
        /// threads.
        /// </summary>
        [ThreadStatic]
        static bool isBackground = false;
        [ThreadStatic]
        internal static bool ExpectingResult = false;

        /// <summary>
        /// Setting true also clears ExpectingResult on the current thread; setting false leaves
        /// ExpectingResult as it was.
        /// </summary>
        public static bool IsBackground
        {
            get
            {
                return isBackground;
            }
            set
            {
                isBackground = value;

                if(isBackground)
                {
                    ExpectingResult = false;
                }
            }
        }

        private static InstructionStackCommunication comm = new InstructionStackCommunication();
        public static void Push(FlowExecutionStateInstruction instruction)
        {
            if(instruction == null)
            {
                throw new ArgumentNullException("instruction");
            }

            // Completion instructions raised on a background thread are dropped before storage and
            // sending.
            if(IsBackground && instruction is FlowCompletedInstruction)
            {
                // Don't care about instructions about completion in the background.
                return;
            }

            // At most one close-session or flow-completed instruction is kept per user and top
            // flow. For example, a flow-completed pushed after a stored close-session for the same
            // user is discarded and not sent.
            if (instruction is CloseFormSessionInstruction || instruction is FlowCompletedInstruction)
            {
                var pendingInstructions = InstructionStorage.GetInstructionsForUserAndFlow(
                    instruction.InstructionForUser,
                    instruction.TopFlowTrackingId);

                if(pendingInstructions.Length > 0)
                {
                    bool foundCloseInstruction = pendingInstructions.Any(
                        x => x is CloseFormSessionInstruction || x is FlowCompletedInstruction);

                    if (foundCloseInstruction)
                    {
                        return;
                    }
                }

            }
            
            InstructionStorage.PushInstruction(instruction);

            // The instruction is already stored by this point, so a send that throws still leaves
            // it in storage.
            comm.SendInstruction(instruction);
        }

        /// <summary>
        /// Searches the top-level flow's instructions for all users and returns the first one whose
        /// step tracking id matches. It returns null when the flow has none, none match, or the
        /// match is not a FlowExecutionStateInstruction.
        /// </summary>
        public static FlowExecutionStateInstruction GetInstructionsById(string flowTrackingId, string stepTrackingId)
        {
            flowTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
            var instructions = InstructionStorage.GetInstructionsForFlow(flowTrackingId, true);
            
            if (instructions.Length == 0)
            {
                return null;
            }
            else
            {
                return instructions
                    .OfType<IFormInstructionWithStepTrackingId>()
                    .FirstOrDefault(i => i.StepTrackingId == stepTrackingId) 
                    as FlowExecutionStateInstruction;
            }
        }

        /// <summary>
        /// Returns the removed instruction, or null when nothing matched, in which case storage is
        /// unchanged.
        /// </summary>
        public static FlowExecutionStateInstruction RemoveInstructionById(string flowTrackingId, string stepTrackingId)
        {
            var instruction = GetInstructionsById(flowTrackingId, stepTrackingId);
            if (instruction != null)
            {
                InstructionStorage.RemoveInstruction(instruction);
            }
            
            return instruction;
        }

        /// <summary>
        /// Picks the highest-priority instruction for the user in the top flow without removing it.
        /// Unless onlyPeek is set, the pick is flagged BeingProcessed, and cleaning then drops it
        /// about one minute after its timestamp instead of ten.
        /// </summary>
        public static FlowExecutionStateInstruction Pop(string userId, string flowTrackingId, bool onlyPeek = false)
        {
            flowTrackingId = FlowEngine.GetTopFlowTrackingId(flowTrackingId);
            FlowExecutionStateInstruction[] instructions = InstructionStorage.GetInstructionsForUserAndFlow(userId, flowTrackingId);
            FlowExecutionStateInstruction result = null;

            if (instructions.Length == 0)
            {
                return null;
            }
            else if (instructions.Length == 1)
            {
                result = instructions[0];
            }
            else
            {
                // An exception result ranks first, then next-form, suggest-next-form, end-form,
                // then any other type. For example, a suggest-next-form pushed earlier loses to a
                // later exception result, and of two suggest-next-form instructions the older
                // wins.
                Array.Sort(instructions, new CompareInstructions());

                result = instructions[0];
            }

            if(result != null && !onlyPeek)
            {
                result.BeingProcessed = true;
            }

            // If the suggested step has no run data in the top flow, a new close-session
            // instruction is returned instead. It carries the flow's outputs as pairs when flow
            // data exists, and none otherwise. The suggestion itself stays stored with its flag.
            if(result is SuggestNextFormInSessionInstruction)
            {
                SuggestNextFormInSessionInstruction suggestInstructions = (SuggestNextFormInSessionInstruction)result;

                PrimaryFlowTrackingData flowData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
                var stepData = flowData?.GetFlowStepRunData(flowTrackingId, suggestInstructions.StepTrackingId, false);

                if (stepData == null)
                {
                    if (flowData != null)
                    {
                        return new CloseFormSessionInstruction()
                        {
                            FlowOutputs = flowData.FlowOutputData.Select(d => new DataPair(d.Key, d.Value)).ToArray()
                        };
                    }
                    return new CloseFormSessionInstruction();
                }
            }

            return result;
        }

        /// <summary>
        /// Orders by type rank, then by InstructionDateTime from oldest to newest.
        /// </summary>
        private class CompareInstructions : IComparer, IComparer<FlowExecutionStateInstruction>
        {
            public int Compare(FlowExecutionStateInstruction x, FlowExecutionStateInstruction y)
            {
                int xInt = 2;

                if (x is ExceptionResultInstruction)
                {
                    xInt = 0;
                }
                else if (x is NextFormInSessionInstruction)
                {
                    xInt = 1;
                }
                else if (x is SuggestNextFormInSessionInstruction)
                {
                    xInt = 2;
                }
                else if (x is EndFormInstruction)
                {
                    xInt = 3;
                }
                else
                {
                    // Unranked types sort after all ranked ones, and among themselves by time.
                    xInt = int.MaxValue;
                }

                int yInt = 2;

                if (y is ExceptionResultInstruction)
                {
                    yInt = 0;
                }
                else if (y is NextFormInSessionInstruction)
                {
                    yInt = 1;
                }
                else if (y is SuggestNextFormInSessionInstruction)
                {
                    yInt = 2;
                }
                else if (y is EndFormInstruction)
                {
                    yInt = 3;
                }
                else
                {
                    yInt = int.MaxValue;
                }

                if (xInt != yInt)
                {
                    return xInt.CompareTo(yInt);
                }
                else
                {
                    return x.InstructionDateTime.CompareTo(y.InstructionDateTime);
                }
            }

            /// <summary>
            /// If either argument is not an instruction, the pair counts as equal.
            /// </summary>
            public int Compare(object x, object y)
            {
                if (x is FlowExecutionStateInstruction && y is FlowExecutionStateInstruction)
                {
                    return Compare((FlowExecutionStateInstruction)x, (FlowExecutionStateInstruction)y);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Counts the user's stored instructions in the top flow, including ones already flagged as
        /// being processed.
        /// </summary>
        public static int GetCount(string userId, string flowTrackingId)
        {
            FlowExecutionStateInstruction[] instructions = InstructionStorage.GetInstructionsForUserAndFlow(userId, flowTrackingId);
            return instructions.Length;
        }

        /// <summary>
        /// Each removal rebuilds the flow's chain, so removing n instructions costs n rebuilds.
        /// </summary>
        public static void RemoveInstructionsForFlow(string flowTrackingId)
        {
            FlowExecutionStateInstruction[] instructions = InstructionStorage.GetInstructionsForFlow(flowTrackingId, true);

            if (instructions.Length == 0)
            {
                return;
            }

            Array.ForEach(instructions, (f) => { InstructionStorage.RemoveInstruction(f); });
        }

        /// <summary>
        /// Will remove all target instruction from the Instruction Stack that is targeted to this user and flow.
        /// </summary>
        public static void RemoveInstructionsByUserAndFlow(string accountId, string flowTrackingId)
        {
            FlowExecutionStateInstruction[] instructions = InstructionStorage.GetInstructionsForUserAndFlow(accountId, flowTrackingId);

            if (instructions.Length == 0)
            {
                return;
            }

            // Instructions for other users in the same flow stay stored.
            Array.ForEach(instructions, (f) => { InstructionStorage.RemoveInstruction(f); });
        }

    }
}
