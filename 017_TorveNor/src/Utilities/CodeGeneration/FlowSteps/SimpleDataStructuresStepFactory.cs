/*
 * Offers create, edit, selective-update, delete, get-all, get-by-id and edit-copy toolbox steps,
 * plus one step per access pattern, for database-stored simple data structures under User Defined
 * Types > Database Structures. Browsing calls GetSubCategories, which lists the structures and
 * records in cachedDefinedDataTypes the full type name behind each three-level path.
 * GetStepsInformation then reads that cache for the chosen leaf and builds step ids of the form
 * prefix$full name, with a third pattern-id part for access steps. CreateStep checks the path
 * again, reads the prefix, and returns the matching generic step over SimpleDataStructure. Nothing
 * else is shared between calls.
 */
#region

using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

#endregion

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// The path cache lives per instance and starts empty.
    /// </summary>
    public class SimpleDataStructuresStepFactory : BaseFlowEntityFactory
    {
        private const string SUB = "User Defined Types";
        private const string ROOT = "Database Structures";

        /// <summary>
        /// Separates the parts of a step id; CreateStep splits on its first character.
        /// </summary>
        private const string SEPERATOR = "$";
        /// <summary>
        /// These are the action prefixes of step ids. They are always compared with SEPERATOR
        /// appended, so a prefix is matched only as a whole first part of the id.
        /// </summary>
        private const string CREATE_DEFINED = "createsd";
        private const string EDIT_DEFINED = "editsd";
        private const string SELECTIVE_UPDATE_DEFINED = "defniedEntityselectiveUpdatesd";
        private const string DELETE_DEFINED = "deletesd";
        private const string GET_ALL_DEFINED = "getAllsd";
        private const string GET_BY_ID_DEFINED = "getByIdsd";
        private const string ACCESS_DEFINED = "accesssd";
        private const string EDIT_COPY_OF_DEFINED = "editcopydd";

        /// <summary>
        /// Maps a path (SUB, ROOT, display name) to the structure's full type name, which is later
        /// used as the Fetch key.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;


        public SimpleDataStructuresStepFactory()
        {
            // StringArrayComparer replaces reference equality for the keys, so a path array built
            // for a lookup can find one stored earlier.
            this.cachedDefinedDataTypes = new Dictionary<string[], string>(new StringArrayComparer());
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

            // Any deeper path must pass through ROOT as its second level.
            if (((nodes.Length >= 2) && (nodes[1] != ROOT))) {
                return new string[] { };
            }

            // SUB has ROOT as its only child.
            if (nodes.Length == 1) {
                return new string[] { ROOT };
            }

            // Only ROOT lists children. A three-level path is a leaf and returns empty.
            if (nodes[nodes.Length - 1] == ROOT) {
                ORM<SimpleDataStructure> mapper = new ORM<SimpleDataStructure>();
                // Only simple structures whose storage option is DatabaseStored are listed.
                var simpleDataTypes
                    = (mapper.Fetch(new WhereCondition[]
                                    {
                            new FieldWhereCondition("storage_option", QueryMatchType.Equals, StorageOption.DatabaseStored)
                                    },
                                    false, false));
                List<string> outnames = new List<string>();
                // This deferred query is only enumerated inside the null guard below, at each
                // Contains call, so a null fetch never reaches it.
                IEnumerable<string> namesWithDups =
                    from x in simpleDataTypes
                    group x by x.DataTypeName into g
                    where g.Count() > 1
                    select g.Key;

                // A null or empty fetch lists nothing and caches nothing.
                if (simpleDataTypes != null && simpleDataTypes.Length > 0) {
                    foreach (SimpleDataStructure sds in simpleDataTypes) {
                        // A shared name is labelled with its namespace; for example, Invoice in
                        // App.Sales and App.Billing shows as "Invoice [App.Sales]" and "Invoice
                        // [App.Billing]". The label becomes the last path part of the cache key.
                        // Records with identical name and namespace produce the same key, and the
                        // later full name wins.
                        if (!namesWithDups.Contains(sds.DataTypeName))
                        {
                            outnames.Add(sds.DataTypeName);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { sds.DataTypeName }).ToArray()] = sds.DataTypeFullName;
                        }
                        else {
                            string newname = sds.DataTypeName + " [" + sds.DataTypeNameSpace + "]";
                            outnames.Add(newname);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { newname }).ToArray()] = sds.DataTypeFullName;
                        }
                    }
                }
                return outnames.ToArray();
            }

            return new string[] { };
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Only a three-level leaf under SUB and ROOT has steps.
            if ((nodes == null) || (nodes.Length != 3) || (nodes[0] != SUB) || (nodes[1] != ROOT)) {
                return new FlowStepToolboxInformation[0];
            }

            // The leaf must have been listed by GetSubCategories on this instance, or no steps are
            // returned.
            if (!this.cachedDefinedDataTypes.ContainsKey(nodes)) {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> returnSteps = new List<FlowStepToolboxInformation>();
            string dataTypeId = cachedDefinedDataTypes[nodes];

            // The cached full type name is used as the key for fetching the structure.
            if (!string.IsNullOrEmpty(dataTypeId)) {
                // get the simple data structure from the database via the ORM
                ORM<SimpleDataStructure> mapper = new ORM<SimpleDataStructure>();
                SimpleDataStructure sds = mapper.Fetch(dataTypeId, false, false);
                
                if (sds != null) {
                    // Seven fixed steps follow, each with an id of the form prefix$full name, for
                    // example "createsd$App.Sales.Invoice".
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Create {0}", sds.DataTypeName), nodes, CREATE_DEFINED + SEPERATOR + sds.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Edit {0}", sds.DataTypeName), nodes, EDIT_DEFINED + SEPERATOR + sds.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Selective Update {0}", sds.DataTypeName), nodes, SELECTIVE_UPDATE_DEFINED + SEPERATOR + sds.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Delete {0}", sds.DataTypeName), nodes, DELETE_DEFINED + SEPERATOR + sds.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get All {0}", sds.DataTypeName), nodes, GET_ALL_DEFINED + SEPERATOR + sds.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get {0} By Id", sds.DataTypeName), nodes, GET_BY_ID_DEFINED + SEPERATOR + sds.DataTypeFullName));


                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get Edit Copy Of {0}", sds.DataTypeName), nodes, EDIT_COPY_OF_DEFINED + SEPERATOR + sds.DataTypeFullName));

                    ORM<DefinedDataAccessPattern> dataAccessMapper = new ORM<DefinedDataAccessPattern>();
                    // Access patterns are matched by data_type_name against the full type name.
                    // Each one adds a step whose id ends in "$" and the pattern id.
                    DefinedDataAccessPattern[] dataTypes = (dataAccessMapper.Fetch(new WhereCondition[] {
                                                                                                            new FieldWhereCondition("data_type_name", 
                                                                                                                                    QueryMatchType.Equals, dataTypeId)
                                                                                                        },
                                                                                                        false, false));


                    if (dataTypes != null && dataTypes.Length > 0) {
                        foreach (DefinedDataAccessPattern dataType in dataTypes) {
                            returnSteps.Add(new FlowStepToolboxInformation(dataType.AccessStepName, nodes, ACCESS_DEFINED + SEPERATOR + sds.DataTypeFullName + SEPERATOR + dataType.DefinedDataAccessPatternId));
                        }
                    }
                }
            }

            return returnSteps.ToArray();
        }


        /// <summary>
        /// No steps are offered from a data description.
        /// </summary>
        public override FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // A null stepId splits into a single empty part and is rejected below.
            string[] stepData = (stepId ?? string.Empty).Split(SEPERATOR[0]);

            if (stepData.Length < 2) {
                return null;
            }

            // The path is checked again, so a well-formed step id is refused outside the proper
            // leaf.
            if ((nodes == null) || (nodes.Length != 3) || (nodes[0] != SUB) || (nodes[1] != ROOT)) {
                return null;
            }

            // The second part is the full type name, which each step receives as its identifier.
            string dataTypeId = stepData[1];

            // The prefix checks run in order, and the first match returns its step. An id with no
            // matching prefix gets null.
            if (stepId.StartsWith(CREATE_DEFINED + SEPERATOR)) {
                return new CreateDefinedEntityStep<SimpleDataStructure>(dataTypeId);
            }
            else if (stepId.StartsWith(EDIT_DEFINED + SEPERATOR)) {
                return new EditDefinedEntityStep<SimpleDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(SELECTIVE_UPDATE_DEFINED + SEPERATOR)) {
                return new SelectiveUpdateDefinedEntityStep<SimpleDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(DELETE_DEFINED + SEPERATOR)) {
                return new DeleteDefinedEntityStep<SimpleDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(GET_ALL_DEFINED + SEPERATOR)) {
                return new GetAllDefinedEntitiesStep<SimpleDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(GET_BY_ID_DEFINED + SEPERATOR)) {
                return new GetByIdDefinedEntityStep<SimpleDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(ACCESS_DEFINED + SEPERATOR)) {
                // The third part of an access id, always present in ids from GetStepsInformation,
                // is the access pattern id.
                return new DefinedDataAccessPatternStep<SimpleDataStructure>(stepData[2], dataTypeId);
            }

            if (stepId.StartsWith(EDIT_COPY_OF_DEFINED + SEPERATOR)) {
                return new GetEditCopyOfEntity<SimpleDataStructure>(dataTypeId);
            }

            return null;
        }

        /// <summary>
        /// Searching returns no steps from this factory.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[] { };
        }
    }
}
