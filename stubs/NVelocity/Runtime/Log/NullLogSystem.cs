// Stand-in for NVelocity (not served): the log system that keeps the engine's messages to itself.
namespace NVelocity.Runtime.Log
{
	public class NullLogSystem
	{
	}
}
