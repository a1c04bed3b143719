/*
 * An output mapping that writes nothing into flow state and instead raises the static
 * ReferenceEvent with the step name, step id and step data, whenever StepName is set.
 */
using System;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    public class ReferenceOutputMapping : IOutputMapping
    {
        /// <summary>
        /// Static, so every instance raises to the same shared subscribers.
        /// </summary>
        public static event EventHandler<REPEventArgs> ReferenceEvent;

        public string OutcomeName { get; set; }

        public string StepName { get; set; }

        #region IOutputMapping Members

        public string OutputScenarioName
        {
          get ; set ;
        }

        public string OutputDataName
        {
          get ; set ;
        }

        public string OutputDataTypeName
        {
            get;
          set;
        }

        public bool OutputDataIsList
        {
            get;
          set;
        }

        public void DoMapping(string inputName, FlowStateData input, ResultData output, string flowId, string stepId, DataPair[] data)
        {
            if (ReferenceEvent != null && !string.IsNullOrEmpty(this.StepName))
            {
              // Subscribers run in parallel with the flow id as sender, so their order is not
              // fixed; DoMapping returns once all of them finish.
              System.Threading.Tasks.Parallel.ForEach(ReferenceEvent.GetInvocationList(),(ZRefEvent) => { (ZRefEvent as EventHandler<REPEventArgs>)(flowId, new REPEventArgs { StepName = this.StepName, StepId = stepId, Data = data }); });
            }
        }

        #endregion
    }
}
