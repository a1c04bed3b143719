/*
 * Supplies flow toolbox entries that serialize and deserialize the data types of stored JSON
 * schema structures. The toolbox tree is "User Defined Types", then "Json Schema Structures", then
 * one node per structure. GetSubCategories reads structures from the database and caches each full
 * node path against the structure's id. GetStepsInformation finds steps only for paths that this
 * cache already holds, so it depends on an earlier GetSubCategories call on the same factory
 * instance. CreateStep parses step ids of the form "jsserialize$<id>" or "jsdeserialize$<id>" into
 * JSON serialize or deserialize steps for the resolved type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Json;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	public class JsonSchemaStructuresStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// The top-level category name, which must be node 0 of any path this factory handles.
        /// </summary>
        private const string SUB = "User Defined Types";
        /// <summary>
        /// The second-level category name, which must be node 1 of any path this factory handles.
        /// </summary>
        private const string ROOT = "Json Schema Structures";

        /// <summary>
        /// Keyed by the full node path and compared through StringArrayComparer, so a freshly built
        /// path array can match a cached key that has the same strings.
        /// </summary>
        protected Dictionary<string[], string> cachedJsonStructureTypes = null;

        public JsonSchemaStructuresStepFactory() : base()
        {
            cachedJsonStructureTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
				return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// A single root is returned, and GetSubCategories accepts only that root as the first
        /// node.
        /// </summary>
        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { SUB };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            if (nodes == null)
                return new string[0];
            // Paths that do not start with SUB, or whose second node is not ROOT, have no
            // children.
            if (nodes.Length == 1 && nodes[0] != SUB)
                return new string[0];
            if (nodes.Length >= 2 && nodes[1] != ROOT)
                return new string[0];

            // A path of SUB alone yields ROOT, and a path ending in ROOT yields the structure
            // names; deeper paths fall through to an empty result.
            if (nodes.Length == 1)
            {
                return new string[] { ROOT };
            }
            else if (nodes[nodes.Length - 1] == ROOT)
            {
                //First sub-folder level - for json data structures, get the category from the database
                ORM<JsonSchemaDataStructure> uDs = new ORM<JsonSchemaDataStructure>();
                List<string> categoryRes = new List<string>();

                JsonSchemaDataStructure[] dataStructures = uDs.Fetch(false, false) ?? new JsonSchemaDataStructure[0];
                // Names that occur more than once are found by grouping, so each of those entries
                // can be given its namespace to keep it distinct.
                IEnumerable<string> names = dataStructures.GroupBy(x => x.EntityName).Where(g => g.Count() > 1).Select(g => g.Key); //Determine which entity names have more than one entry

                foreach (JsonSchemaDataStructure ds in dataStructures)
                {
                    if (!names.Contains(ds.EntityName))
                    {
                        categoryRes.Add(ds.EntityName);
							// Each cache key is the parent path plus the displayed name, e.g.
							// ["User Defined Types", "Json Schema Structures", "Order"].
							cachedJsonStructureTypes[nodes.Concat(new string[] { ds.EntityName }).ToArray()]
                            = ds.JsonSchemaDataStructureId;
                    }
                    else //This entity name has another one with the same name, have to add "[namespace]" to it
                    {
                        // Duplicated names get their namespace appended, e.g. two "Order"
                        // structures in namespaces A and B become "Order [A]" and "Order [B]".
                        string name = ds.EntityName + " [" + ds.DataTypeNamespace + "]";
                        categoryRes.Add(name);
							cachedJsonStructureTypes[nodes.Concat(new string[] { name}).ToArray()]
                            = ds.JsonSchemaDataStructureId;
                    }
                }

                return categoryRes.ToArray();
            }

            return new string[0];
        }

		public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
		{
            // Only leaf paths of exactly three nodes under SUB and ROOT can hold steps.
            if (nodes == null || nodes.Length != 3 || nodes[0] != SUB || nodes[1] != ROOT)
                return new FlowStepToolboxInformation[0];
            // A path that no earlier GetSubCategories call has cached returns no steps, even if
            // the structure exists.
            if (!cachedJsonStructureTypes.ContainsKey(nodes))
                return new FlowStepToolboxInformation[0];

			List<FlowStepToolboxInformation> stepMatches = new List<FlowStepToolboxInformation>();
			string id = cachedJsonStructureTypes[nodes]; //Cached from GetSubCategories

            if (!string.IsNullOrEmpty(id))
            {
                JsonSchemaDataStructure structure = new ORM<JsonSchemaDataStructure>().Fetch(id);

                if (structure != null)
                {
                    ORM<SimpleFlowStructure> uStructure = new ORM<SimpleFlowStructure>();
                    if (structure.DefinedDataStructureIDs != null)
                    {
                        // Each defined data structure id produces two toolbox entries, one for
                        // serialize and one for deserialize.
                        foreach (string s in structure.DefinedDataStructureIDs)
                        {
                            SimpleFlowStructure temp = uStructure.Fetch(s);
                            // The "JsonStructures." prefix is removed from the display name, and
                            // the step id is built as the action prefix, "$" and the defined
                            // structure id, which CreateStep later splits.
                            stepMatches.Add(new FlowStepToolboxInformation("Serialize " + temp.DataTypeName.Replace("JsonStructures.", ""), nodes, "jsserialize$" + s));
                            stepMatches.Add(new FlowStepToolboxInformation("Deserialize " + temp.DataTypeName.Replace("JsonStructures.", ""), nodes, "jsdeserialize$" + s));
                        }
                    }
                }
            }

			return stepMatches.ToArray();
		}

		public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
		{
            // A null id becomes empty, and splitting on '$' turns "jsdeserialize$42" into
            // ["jsdeserialize", "42"]. An id with no '$' returns null.
            string[] splt = (stepId ?? String.Empty).Split('$');
            if (splt.Length < 2)
                return null;
            string typeString = splt[1];

            ORM<SimpleFlowStructure> uStructure = new ORM<SimpleFlowStructure>();
            SimpleFlowStructure structure = uStructure.Fetch(typeString);
            if (structure == null)
                return null;

            Type t = TypeUtilities.FindTypeByFullName(structure.DataTypeFullName, true);
            // The prefix selects the step kind; any other prefix leads to the null at the end.
            if (stepId.StartsWith("jsserialize$"))
            {
                return new JsonSerializeStep(new QuameVex(t));
            }

            if (stepId.StartsWith("jsdeserialize$"))
            {
                return new JsonDeserializeStep(new QuameVex(t));
            }

            return null;
		}

		/// <summary>
		/// Searching is not offered by this factory, and it always returns an empty list.
		/// </summary>
		public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
		{
            return new FlowStepToolboxInformation[0];
        }
	}
}
