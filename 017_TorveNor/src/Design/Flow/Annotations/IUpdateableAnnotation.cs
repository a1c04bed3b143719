/*
 * Contract for an annotation that takes new values from another FlowAnnotation.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public interface IUpdateableAnnotation
    {
        void Update(FlowAnnotation updated);
    }
}
