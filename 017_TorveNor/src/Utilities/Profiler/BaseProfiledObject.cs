/*
 * Marks each instance's lifetime for the profiler: the constructor reports its creation and the
 * finalizer reports it when the garbage collector finalizes it.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Profiler
{
    [ReflectionSize]
    [DataContract]
    public class BaseProfiledObject
    {
        public BaseProfiledObject()
        {
            ProfilerService.ObjectCreated(this);
        }


        ~BaseProfiledObject()
        {
            ProfilerService.ObjectDisposed(this);
        }

    }
}
