using System;
using System.Xml.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Service.Execution
{
    public interface IFormInstructionWithStepTrackingId
    {
        /// <summary>
        /// The tracking ids are read-only here. InstructionPushed gets the tracking data so the
        /// push can be recorded.
        /// </summary>
        String FlowTrackingId { get; }
        String StepTrackingId { get; }

        /// <summary>
        /// This gets called when the instruction is pushed to a client, this give you an
        /// opportunity to do logging and updateing the data object to reflect what is happening
        /// </summary>
        void InstructionPushed(AbstractFlowTrackingData data);
    }
}
