using System;
using System.Linq;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Orders items so that each one comes after everything it depends on.
    /// </summary>
    public class GraphUtilities
    {
        /// <summary>
        /// Gets the topological order of a given dictionary<br />
        /// Each element is mapping to it's dependencies. <br />
        /// One can generate such a structure by finding 
        /// all points to a given element and mapping them as a dependency. <br />
        /// Input Order does not matter <br />
        /// Output should have all of it's dependencies sorted before 
        /// it's in the list.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string[] GetTopologicalOrder(Dictionary<string, HashSet<string>> source)
        {
            // from https://en.wikipedia.org/wiki/Topological_sorting

            // this algorithm is operating on a lowercased source, so we need 
            // to store the original name so we can reply in the original name
            Dictionary<string, string> originalName = new Dictionary<string, string>();

            // Node names are compared case-insensitively. When casings differ, the last casing
            // seen is the one returned.
            Dictionary<string, HashSet<string>> workingSource = new Dictionary<string, HashSet<string>>();
            foreach (var kp in source)
            {
                originalName[kp.Key.ToLower()] = kp.Key;

                HashSet<string> dependencies = new HashSet<string>();
                foreach (var dep in kp.Value)
                {
                    dependencies.Add(dep.ToLower());
                    originalName[dep.ToLower()] = dep;
                }

                workingSource[kp.Key.ToLower()] = dependencies;
            }

            // This check runs after the lowercasing pass; an empty source gives an empty result.
            if (source.Count == 0)
            {
                return new string[] { };
            }

            Dictionary<string, HashSet<string>> adjecentNodes = new Dictionary<string, HashSet<string>>();
            Dictionary<string, HashSet<string>> incomingLink = new Dictionary<string, HashSet<string>>();

            // build lookup dictionaries
            string[] keys = workingSource.Keys.ToArray();

            foreach (string nodeKey in keys)
            {
                // incomingLink holds each node's remaining unmet dependencies. It shrinks as
                // dependencies are emitted, and a node is queued once it is empty.
                incomingLink.Add(nodeKey, new HashSet<string>(workingSource[nodeKey]));

                adjecentNodes.Add(nodeKey, new HashSet<string>());

            }

            // doing it again, putting values in all arrays
            foreach (string nodeKey in keys)
            {
                foreach (string incomingNodeKey in workingSource[nodeKey])
                {
                    // A dependency that is never declared as a key still becomes a node with no
                    // dependencies. It is never queued, so anything depending on it is reported as
                    // cyclic.
                    if (!adjecentNodes.ContainsKey(incomingNodeKey))
                    {
                        adjecentNodes.Add(incomingNodeKey, new HashSet<string>());
                    }

                    // adjecentNodes maps a dependency to the nodes that need it; this is the
                    // reverse of the source map.
                    adjecentNodes[incomingNodeKey].Add(nodeKey);
                }
            }

            // now first step is to find all nodes with no dependencies and put them into the set S.
            // these will be all defined keys where the dependency list is empty
            HashSet<string> S = new HashSet<string>();
            foreach (string key in keys)
            {
                if (workingSource[key].Count == 0)
                {
                    S.Add(key);
                }
            }

            // some more error checking
            if (S.Count == 0)
            {
                throw new LoggedException("there's no root, graph is cyclic");
            }

            Queue<string> queue = new Queue<string>(S);
            List<string> returnValue = new List<string>();


            // remove node n from the set S
            // iterate the nodes in S
            while (queue.Count > 0)
            {
                var n = queue.Dequeue();
                // add n to the returned list
                returnValue.Add(n);

                // remove it from the dependencies of all nodes that depend on it.
                foreach (string depNodeKey in adjecentNodes[n])
                {
                    incomingLink[depNodeKey].Remove(n);

                    if (incomingLink[depNodeKey].Count == 0)
                    {
                        queue.Enqueue(depNodeKey);
                    }
                }
                adjecentNodes[n].Clear();
            }

            // A declared node with unmet dependencies left means a cycle, or a dependency that was
            // never declared.
            foreach (string key in keys)
            {
                if (incomingLink[key].Count != 0)
                {
                    throw new LoggedException("cannot run topological order in cyclic graph. Missing nodes: " + string.Join(",", incomingLink[key]));
                }
            }

            // convert to array and options back to the original name that is defined i nthe 
            // source parameter
            return returnValue.Select(x => originalName[x]).ToArray();
        }
    }
}
