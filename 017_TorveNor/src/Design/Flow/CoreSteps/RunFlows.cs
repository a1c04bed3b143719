/*
 * Starts a configurable number of copies of a flow by feeding the list-running base step a
 * generated list of integers, one per thread. The constructor switches runs to thread jobs. The
 * overridden input members hide the list type and declare no inputs, since Run supplies the list
 * itself.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Run flow transform that takes in the thread count and starts that many flows.
    /// </summary>
    [AutoRegisterStep("Run (Start) Multiple Flows", "Flow Management", "Iteration")]
    public class RunFlows : RunTransformFlowForList, IStepWithDefaultShapeSettings
    {
        public RunFlows()
        {
            // Each generated list item becomes a separate thread job rather than an in-line run.
            RunBehavior = TransformFlowRunBehavior.ThreadJob;
        }

        [PropertyHidden]
        public override String ListTypeName
        {
            get
            {
                return base.ListTypeName;
            }
            set
            {
                base.ListTypeName = value;
            }
        }

        [PropertyHidden]
        public override DecisionsType InputType
        {
            get
            {
                // Items of the generated list are ints, so the child flow's input is declared as
                // int.
                return new QuameVex(typeof(int));
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[0];
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // This is our "input list", just a way to trigger one run per thread
            List<int> inputIdentifiers = new List<int>();
            int count = 1;
            // For Threads = 3 this yields [1, 2, 3], and a Threads value of zero or less yields an
            // empty list; the values only count the runs.
            while (inputIdentifiers.Count < (int)Threads)
            {
                inputIdentifiers.Add(count++);
            }
            data["InputList"] = inputIdentifiers.ToArray();

            // Now Run this
            return base.Run(data);
        }

        public FlowStepShapeSettings DefaultShapeSettings
        {
            get
            {
                return BaseLinkedFlowStep.CreateFlowShape(false);
            }
        }
    }
}
