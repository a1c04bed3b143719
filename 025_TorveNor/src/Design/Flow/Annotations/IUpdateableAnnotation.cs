/*
 * Contract for annotations that accept an updated FlowAnnotation through Update.
 */
namespace TorveNor.Design.Flow.Annotations
{
	public interface IUpdateableAnnotation
	{
		void Update(FlowAnnotation updated);
	}
}
