/*
 * Event data that pairs a flow with an annotation; the parameterless constructor leaves both
 * properties null, and the private setters keep them fixed once built.
 */
using System;
using TorveNor.Design.Flow.Annotations;

namespace TorveNor.Design.Flow
{
    public sealed class FlowAnnotationEventArgs : EventArgs
    {
        public Flow Flow { get; private set; }
        public FlowAnnotation Annotation { get; private set; }

        public FlowAnnotationEventArgs(Flow flow, FlowAnnotation annotation)
        {
            Flow = flow;
            Annotation = annotation;
        }

        public FlowAnnotationEventArgs()
        {
        }
    }
}
