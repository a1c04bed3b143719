namespace Welnotec.Components
{
    /// <summary>
    /// How a start flow button finds its flow: picked in the designer or read from a data name.
    /// </summary>
    public enum StartFlowType
    {
        DirectReference,
        FlowReference
    }
}
