/*
 * A static front end for DataGraph: serializing builds a graph from an object and returns its
 * OutputValue, and a null graph gives null. Deserializing builds a graph from bytes, which is read
 * inside the constructor, and returns its TopObject. Overloads without a policy pass Inherit,
 * which keeps the calling thread's current reference update policy.
 */
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage
{
    public static class ObjectGraphSerializer
    {
        public static byte[] Serialize(object graph)
        {
            if (graph == null)
                return null;

            DataGraph dg = new DataGraph(graph);
            return dg.OutputValue;
        }

        public static byte[] Serialize(object graph, bool index)
        {
            if (graph == null)
                return null;

            DataGraph dg = new DataGraph(graph, index);
            
            return dg.OutputValue;
        }

        public static byte[] SerializeWithStatOutput(object graph, bool index)
        {
            if (graph == null)
                return null;

            DataGraph dg = new DataGraph(graph, index);
            dg.LogStorageStats();
            return dg.OutputValue;
        }

        public static T Deserialize<T>(byte[] value)
        {
            return Deserialize<T>(value, DataGraph.ReferenceUpdatePolicy.Inherit);
        }
        public static object Deserialize(byte[] value)
        {
            return Deserialize(value, DataGraph.ReferenceUpdatePolicy.Inherit);
        }

        /// <summary>
        /// The known object is filled in place and returned, unless the top record was stored
        /// binary. In that case a new instance is returned instead.
        /// </summary>
        public static T Deserialize<T>(byte[] value, T knownObject)
        {
            return Deserialize(value, knownObject, DataGraph.ReferenceUpdatePolicy.Inherit);
        }
        public static object Deserialize(byte[] value, object knownObject)
        {
            return Deserialize(value, knownObject, DataGraph.ReferenceUpdatePolicy.Inherit);
        }

        /// <summary>
        /// The cast throws if the stored top object is not a T.
        /// </summary>
        public static T Deserialize<T>(byte[] value, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph dg = new DataGraph(value, forceReferenceUpdates);
            return (T) dg.TopObject;
        }
        public static object Deserialize(byte[] value, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph dg = new DataGraph(value, forceReferenceUpdates);
            return dg.TopObject;
        }

        public static T Deserialize<T>(byte[] value, T knownObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph dg = new DataGraph(value, knownObject, forceReferenceUpdates);
            return (T)dg.TopObject;
        }
        public static object Deserialize(byte[] value, object knownObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph dg = new DataGraph(value, knownObject, forceReferenceUpdates);
            return dg.TopObject;
        }

        /// <summary>
        /// A deep copy made by serializing and reading back with NoUpdate. Shared references inside
        /// the source stay shared in the copy.
        /// </summary>
        public static object Clone(object source)
        {
            return ObjectGraphSerializer.Deserialize(ObjectGraphSerializer.Serialize(source), DataGraph.ReferenceUpdatePolicy.NoUpdate);
        }

        public static T Clone<T>(T source)
        {
            return ObjectGraphSerializer.Deserialize<T>(ObjectGraphSerializer.Serialize(source), DataGraph.ReferenceUpdatePolicy.NoUpdate);
        }
    }
}
