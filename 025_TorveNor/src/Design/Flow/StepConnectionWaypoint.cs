/*
 * One bend point on a connection's drawn route, stored as integer X and Y.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{
  [Writable]
  public sealed class StepConnectionWaypoint
  {
    [WritableValue]
    public int X { get; set; }

    [WritableValue]
    public int Y { get; set; }
  }
}
