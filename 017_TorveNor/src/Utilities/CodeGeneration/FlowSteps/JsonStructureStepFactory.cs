/*
 * Offers Serialize and Deserialize toolbox steps for JSON data structures that have
 * classes_to_generate_factories set, under the path User Defined Types > Json Structures.
 * GetSubCategories lists the structures and fills cachedJsonStructureTypes, which maps each
 * three-level path to a structure id. GetStepsInformation reads that cache, so it returns nothing
 * for a path that GetSubCategories has not listed on the same instance. Each step id packs the
 * action, the structure id and a class name joined by "$". CreateStep splits the id apart again,
 * resolves the class to a runtime Type through the data type tables, and builds the matching JSON
 * step.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Json;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.DataStructure;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// Each instance keeps its own path cache, which starts empty, so browsing and step listing
    /// must go through the same factory object.
    /// </summary>
    public class JsonStructureStepFactory : BaseFlowEntityFactory
    {
        private const string SUB = "User Defined Types";
        private const string ROOT = "Json Structures";

        // Dictionary of category paths to the id of the entity it represents
        protected Dictionary<string[], string> cachedJsonStructureTypes;

        public JsonStructureStepFactory()
        {
            // The dictionary compares keys through StringArrayComparer instead of by array
            // identity, so a path array built later for a lookup can still find the entry stored
            // under an earlier array.
            this.cachedJsonStructureTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            // No favourites are offered; steps are reached only by browsing the category tree.
            return new FlowStepToolboxInformation[0];
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { SUB };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // A null path, or a single top level other than SUB, has no children.
            if ((nodes == null) || ((nodes.Length == 1) && (nodes[0] != SUB))) {
                return new string[] { };
            }

            // Any path of two or more levels must have ROOT as its second level.
            if (((nodes.Length >= 2) && (nodes[1] != ROOT))) {
                return new string[] { };
            }

            // SUB alone has ROOT as its only child.
            if (nodes.Length == 1) {
                return new string[] { ROOT };
            }

            // Only the ROOT level lists children. A three-level path ends in a structure name, not
            // ROOT, so it falls through to the empty result as a leaf.
            if (nodes[nodes.Length - 1] == ROOT) {
                ORM<JsonDataStructure> mapper = new ORM<JsonDataStructure>();
                JsonDataStructure[] jsonSchemaTypes = mapper.Fetch(new WhereCondition[] { new FieldWhereCondition("classes_to_generate_factories", QueryMatchType.IsNotNull, null) }, false, false);
                // Holds the entity names shared by two or more fetched structures. The query is
                // deferred, so it is evaluated again at each Contains call below.
                IEnumerable<string> namesWithDups =
                    from x in jsonSchemaTypes
                    group x by x.EntityName into g
                    where g.Count() > 1
                    select g.Key;

                List<string> outnames = new List<string>();
                // A unique name is shown as it is, and a shared one gets its namespace appended;
                // for example, two structures named Order in App.A and App.B show as "Order
                // [App.A]" and "Order [App.B]". In both cases the display name extends the path to
                // form the cache key, so a later choice maps back to the structure id. If two
                // records share both name and namespace, the later id replaces the earlier one.
                foreach (JsonDataStructure isv in jsonSchemaTypes) {
                    if (!namesWithDups.Contains(isv.EntityName)) {
                        outnames.Add(isv.EntityName);
                        this.cachedJsonStructureTypes[nodes.Concat(new string[] { isv.EntityName }).ToArray()] = isv.JsonDataStructureId;
                    }
                    else {
                        string newname = isv.EntityName + " [" + isv.DataTypeNamespace + "]";
                        outnames.Add(newname);
                        this.cachedJsonStructureTypes[nodes.Concat(new string[] { newname }).ToArray()] = isv.JsonDataStructureId;
                    }
                }
                return outnames.ToArray();
            }

            return new string[] { };
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Steps exist only on a leaf whose path is exactly SUB, ROOT and a structure name.
            if ((nodes == null) || (nodes.Length != 3) || (nodes[0] != SUB) || (nodes[1] != ROOT)) {
                return new FlowStepToolboxInformation[0];
            }

            // Only GetSubCategories fills the cache, so a leaf it has not listed on this instance
            // yields no steps.
            if (!this.cachedJsonStructureTypes.ContainsKey(nodes)) {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> returnSteps = new List<FlowStepToolboxInformation>();
            string dataTypeId = cachedJsonStructureTypes[nodes];

            if (!string.IsNullOrEmpty(dataTypeId)) {
                // get the json data structure from the database via the ORM
                ORM<JsonDataStructure> mapper = new ORM<JsonDataStructure>();
                JsonDataStructure sds = mapper.Fetch(dataTypeId, false, false);
                
                if (sds != null) {
                    // Each generated class adds two steps. The id "serialize$<structure
                    // id>$<class>" carries everything CreateStep needs, so creating a step does
                    // not depend on the cache.
                    foreach (string clazz in sds.ClassesToGenerateFactories) {
                        returnSteps.Add(new FlowStepToolboxInformation(string.Format("Serialize {0}", clazz), nodes, "serialize" + SEPERATOR + sds.JsonDataStructureId + SEPERATOR + clazz));
                        returnSteps.Add(new FlowStepToolboxInformation(string.Format("Deserialize {0}", clazz), nodes, "deserialize" + SEPERATOR + sds.JsonDataStructureId + SEPERATOR + clazz));
                    }
                }
            }

            return returnSteps.ToArray();
        }

        private const string SEPERATOR = "$";

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // A null stepId becomes empty and splits into one part, which fails the check below.
            // Well-formed ids split into action, structure id and class name.
            string[] stepData = (stepId ?? string.Empty).Split(SEPERATOR[0]);

            if (stepData.Length < 3) {
                return null;
            }

            string dataTypeId = stepData[1];
            string className = stepData[2];


            ORM<JsonDataStructure> mapper = new ORM<JsonDataStructure>();
            // An unknown structure id gives null, which skips straight to returning null.
            JsonDataStructure dataType = mapper.Fetch(dataTypeId, false, false);

            if (dataType != null) {
                string folderId = dataType.DataStructuresFolderId;

                ORM<NativeDataType> nativeTypeMapper = new ORM<NativeDataType>();
                // Looks first for a native data type registered in the structure's folder under
                // the class name. A null result from Fetch counts as no rows.
                AbstractDataType definedForFolder
                    = (nativeTypeMapper.Fetch(
                                       new WhereCondition[]
                                       {
                                            new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId),
                                            new FieldWhereCondition("data_type_name", QueryMatchType.Equals, className)
                                       }, false, false) ?? new NativeDataType[0])
                    .FirstOrDefault();

                // The full name joins the structure's namespace with the generated class equal to
                // the requested name, or else the first one ending in it; when none matches, the
                // part after the dot is empty.
                string typeFullName = dataType.DataTypeNamespace + "." + (dataType.ClassesToGenerateFactories.FirstOrDefault(c => c == className) ?? dataType.ClassesToGenerateFactories.FirstOrDefault(c => c.EndsWith(className)));
                // If the folder lookup finds nothing, the full name is tried next as a simple data
                // structure and then as a simple flow structure; for example, namespace App.Models
                // with class Order gives "App.Models.Order".
                if (definedForFolder == null) {
                    ORM<SimpleDataStructure> simpleDataTypeMapper = new ORM<SimpleDataStructure>();
                    definedForFolder = simpleDataTypeMapper.Fetch(typeFullName, false, false);
                }
                if (definedForFolder == null) {
                    ORM<SimpleFlowStructure> flowStructureTypeMapper = new ORM<SimpleFlowStructure>();
                    definedForFolder = flowStructureTypeMapper.Fetch(typeFullName, false, false);
                }
                if (definedForFolder == null) {
                    // A class that resolves in none of the three tables raises an error instead of
                    // returning a null step.
                    throw new LoggedException("Invalid Class Name for Json Data Structure");
                }

                // The runtime Type is taken from the full name of whichever table entry matched.
                Type nativeType = TypeUtilities.FindTypeByFullName(definedForFolder.DataTypeFullName, true);
                // The action prefix set in GetStepsInformation picks the step kind, and both kinds
                // wrap the type in a QuameVex. Any other prefix falls through to null.
                if (stepId.StartsWith("serialize" + SEPERATOR)) {
                    return new JsonSerializeStep(new QuameVex(nativeType));
                }
                else if (stepId.StartsWith("deserialize" + SEPERATOR)) {
                    return new JsonDeserializeStep(new QuameVex(nativeType));
                }
            }
            return null;
        }


        /// <summary>
        /// Searching yields no steps from this factory.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[] { };
        }
    }
}
