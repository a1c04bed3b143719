/*
 * Simulation outcome path: fixed, or taken from the flow.
 */
namespace TorveNor.Design.Flow
{
    public enum SimulationOutcomePathType
    {
        Fixed,
        FromFlow,
    }
}
