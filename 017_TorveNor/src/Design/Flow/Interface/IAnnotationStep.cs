namespace TorveNor.Design.Flow.Interface;

/// <summary>
/// Marks a step that only annotates a flow (text, shapes, charts): it needs no name and takes no
/// part in the flow's paths.
/// </summary>
public interface IAnnotationStep
{
}
