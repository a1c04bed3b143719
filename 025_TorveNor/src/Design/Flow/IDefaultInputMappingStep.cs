/*
 * A step exposing its default input mappings as an array.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
	public interface IDefaultInputMappingStep
	{
		IInputMapping[] DefaultInputs { get; }
	}
}
