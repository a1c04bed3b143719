/*
 * Static entry points over DataGraph: Serialize builds a graph from a root and returns its
 * OutputValue (null for null input), Deserialize builds a graph from bytes and casts TopObject,
 * and Clone chains the two into a deep copy.
 */
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.ConfigurationStorage
{
    public static class ObjectGraphSerializer
    {
        #region serialize

        public static byte[] Serialize(object graph)
        {
            if (graph == null)
                return null;

            DataGraph g = new DataGraph(graph);

            return g.OutputValue;
        }

        /// <summary>
        /// With index false the data carries a "NeedsIndexing" marker, and indexing happens when it
        /// is loaded.
        /// </summary>
        public static byte[] Serialize(object graph, bool index)
        {
            if (graph == null)
                return null;

            DataGraph g = new DataGraph(graph, index);
                        
            return g.OutputValue;
        }

        public static byte[] SerializeWithStatOutput(object graph, bool index)
        {
            if (graph == null)
                return null;

            DataGraph g = new DataGraph(graph, index);
            g.LogStorageStats();
            return g.OutputValue;
        }

        public static T Deserialize<T>(byte[] value)
        {
            DataGraph g = new DataGraph(value);
            return (T)g.TopObject;            
        }

        public static object Deserialize(byte[] value)
        {
            DataGraph g = new DataGraph(value);
            return g.TopObject;            
        }

        /// <summary>
        /// knownObject is filled in place unless the root was stored in binary form, in which case
        /// a new instance is returned.
        /// </summary>
        public static T Deserialize<T>(byte[] value, T knownObject)
        {
            DataGraph g = new DataGraph(value, knownObject);
            return (T)g.TopObject;
        }

        public static object Deserialize(byte[] value, object knownObject)
        {
            DataGraph g = new DataGraph(value, knownObject);
            return g.TopObject;
        }

        #endregion

        /// <summary>
        /// References shared within the source graph stay shared in the copy, because each object
        /// is written once under one id.
        /// </summary>
        public static object Clone(object source)
        {
            return Deserialize(Serialize(source));
        }

        public static T Clone<T>(T source)
        {
            return Deserialize<T>(Serialize(source));
        }
    }
}
