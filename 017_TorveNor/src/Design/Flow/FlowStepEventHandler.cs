namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This defines a delegate for handling flow events related to modifying st flow objects
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void FlowStepEventHandler<StepType>(object sender, FlowStepEventArgs<StepType> args)
        where StepType : AbstractFlowStep;
}
