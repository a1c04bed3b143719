namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This defines a delegate for handling flow annotation events related to modifying st flow objects
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void FlowAnnotationEventHandler(object sender, FlowAnnotationEventArgs args);
}
