/*
 * Offers create, edit, selective-update, delete, get-all, get-by-id and edit-copy toolbox steps,
 * plus one step per access pattern, for database-stored leased data structures under User Defined
 * Types > Database Structures [Leased]. GetSubCategories lists the structures and fills
 * cachedDefinedDataTypes, which maps each three-level path to the structure's full type name.
 * GetStepsInformation depends on that cache being filled first on the same instance. Each step id
 * is an action prefix joined by "$" to the full type name, with a pattern id added for access
 * steps. CreateStep reads the prefix and returns the matching generic step over
 * LeasedDataStructure.
 */
#region

using TorveNor;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

#endregion

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// Instances hold their own cache, so the steps for a path come only from the instance that
    /// listed it.
    /// </summary>
    public class LeasedDataStructuresStepFactory : BaseFlowEntityFactory
    {
        private const string SUB = "User Defined Types";
        private const string ROOT = "Database Structures [Leased]";

        /// <summary>
        /// Joins the parts of a step id; CreateStep splits on its first character.
        /// </summary>
        private const string SEPERATOR = "$";
        /// <summary>
        /// These are the action prefixes of step ids. Each is matched with SEPERATOR appended, so a
        /// prefix that begins another, such as editdd and editcopydd, cannot be confused with it.
        /// </summary>
        private const string CREATE_DEFINED = "createdd";
        private const string EDIT_DEFINED = "editdd";
        private const string SELECTIVE_UPDATE_DEFINED = "defniedEntityselectiveUpdatedd";
        private const string DELETE_DEFINED = "deletedd";
        private const string GET_ALL_DEFINED = "getAlldd";
        private const string GET_BY_ID_DEFINED = "getByIddd";
        private const string ACCESS_DEFINED = "accessdd";
        private const string EDIT_COPY_OF_DEFINED = "editcopydd";

        /// <summary>
        /// Maps a category path (SUB, ROOT, display name) to the structure's full type name.
        /// GetStepsInformation later passes that name to Fetch as the key.
        /// </summary>
        protected Dictionary<string[], string> cachedDefinedDataTypes;


        public LeasedDataStructuresStepFactory()
        {
            // Keys are compared through StringArrayComparer rather than by array identity, so a
            // freshly built path can match a stored one.
            this.cachedDefinedDataTypes = new Dictionary<string[], string>(new StringArrayComparer());
        }


        public override string[] GetRootCategories(string flowId, string folderId)
        {
            return new string[] { SUB };
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // A null path, or one top level that is not SUB, has no children.
            if ((nodes == null) || ((nodes.Length == 1) && (nodes[0] != SUB))) {
                return new string[] { };
            }

            // Paths of two or more levels must have ROOT as their second level.
            if (((nodes.Length >= 2) && (nodes[1] != ROOT))) {
                return new string[] { };
            }

            if (nodes.Length == 1) {
                return new string[] { ROOT };
            }

            // Only ROOT lists children. Leaf paths end in a structure name and fall through to the
            // empty result.
            if (nodes[nodes.Length - 1] == ROOT) {
                ORM<LeasedDataStructure> mapper = new ORM<LeasedDataStructure>();
                // Only leased structures whose storage option is DatabaseStored are listed.
                var leasedDataTypes
                    = (mapper.Fetch(new WhereCondition[]
                                    {
                            new FieldWhereCondition("storage_option", QueryMatchType.Equals, StorageOption.DatabaseStored)
                                    },
                                    false, false));
                List<string> outnames = new List<string>();
                // The query is declared before the null check but is deferred, so it is enumerated
                // only inside that guard, once per Contains call.
                IEnumerable<string> namesWithDups =
                    from x in leasedDataTypes
                    group x by x.DataTypeName into g
                    where g.Count() > 1
                    select g.Key;

                // A null or empty fetch lists nothing and leaves the cache unchanged.
                if (leasedDataTypes != null && leasedDataTypes.Length > 0) {
                    foreach (LeasedDataStructure ldt in leasedDataTypes) {
                        // A name used by more than one structure gets its namespace appended; for
                        // example, Customer in App.A and App.B becomes "Customer [App.A]" and
                        // "Customer [App.B]". The label then extends the path to form the cache
                        // key. If two records share both name and namespace, the later full name
                        // overwrites the earlier one.
                        if (!namesWithDups.Contains(ldt.DataTypeName))
                        {
                            outnames.Add(ldt.DataTypeName);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { ldt.DataTypeName }).ToArray()] = ldt.DataTypeFullName;
                        }
                        else {
                            string newname = ldt.DataTypeName + " [" + ldt.DataTypeNameSpace + "]";
                            outnames.Add(newname);
                            this.cachedDefinedDataTypes[nodes.Concat(new string[] { newname }).ToArray()] = ldt.DataTypeFullName;
                        }
                    }
                }
                return outnames.ToArray();
            }

            return new string[] { };
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            // Steps are offered only for a leaf path of exactly SUB, ROOT and a name.
            if ((nodes == null) || (nodes.Length != 3) || (nodes[0] != SUB) || (nodes[1] != ROOT)) {
                return new FlowStepToolboxInformation[0];
            }

            // A path not cached by GetSubCategories on this instance gives no steps.
            if (!this.cachedDefinedDataTypes.ContainsKey(nodes)) {
                return new FlowStepToolboxInformation[0];
            }

            List<FlowStepToolboxInformation> returnSteps = new List<FlowStepToolboxInformation>();
            string dataTypeId = cachedDefinedDataTypes[nodes];

            // The cached value is a full type name, so the Fetch below looks the structure up by
            // that name.
            if (!string.IsNullOrEmpty(dataTypeId)) {
                // get the leased data structure from the database via the ORM
                ORM<LeasedDataStructure> mapper = new ORM<LeasedDataStructure>();
                LeasedDataStructure ldt = mapper.Fetch(dataTypeId, false, false);
                
                if (ldt != null) {
                    // Seven fixed steps follow, each with an id of the form prefix$full name, for
                    // example "createdd$App.Models.Customer".
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Create {0}", ldt.DataTypeName), nodes, CREATE_DEFINED + SEPERATOR + ldt.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Edit {0}", ldt.DataTypeName), nodes, EDIT_DEFINED + SEPERATOR + ldt.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Selective Update {0}", ldt.DataTypeName), nodes, SELECTIVE_UPDATE_DEFINED + SEPERATOR + ldt.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Delete {0}", ldt.DataTypeName), nodes, DELETE_DEFINED + SEPERATOR + ldt.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get All {0}", ldt.DataTypeName), nodes, GET_ALL_DEFINED + SEPERATOR + ldt.DataTypeFullName));
                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get {0} By Id", ldt.DataTypeName), nodes, GET_BY_ID_DEFINED + SEPERATOR + ldt.DataTypeFullName));

                    returnSteps.Add(new FlowStepToolboxInformation(string.Format("Get Edit Copy Of {0}", ldt.DataTypeName), nodes, EDIT_COPY_OF_DEFINED + SEPERATOR + ldt.DataTypeFullName));

                    ORM<DefinedDataAccessPattern> dataAccessMapper = new ORM<DefinedDataAccessPattern>();
                    // Access patterns whose data_type_name equals the cached full name each add
                    // one step. Their ids carry the pattern id as a third part.
                    DefinedDataAccessPattern[] dataTypes = (dataAccessMapper.Fetch(new WhereCondition[] {
                                                                                                            new FieldWhereCondition("data_type_name", 
                                                                                                                                    QueryMatchType.Equals, dataTypeId)
                                                                                                        },
                                                                                                        false, false));


                    if (dataTypes != null && dataTypes.Length > 0) {
                        foreach (DefinedDataAccessPattern dataType in dataTypes) {
                            returnSteps.Add(new FlowStepToolboxInformation(dataType.AccessStepName, nodes, ACCESS_DEFINED + SEPERATOR + ldt.DataTypeFullName + SEPERATOR + dataType.DefinedDataAccessPatternId));
                        }
                    }
                }
            }

            return returnSteps.ToArray();
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            // A null stepId becomes empty and yields one part, which is rejected below.
            string[] stepData = (stepId ?? string.Empty).Split(SEPERATOR[0]);

            if (stepData.Length < 2) {
                return null;
            }

            // The path must also be a valid leaf, so a well-formed step id alone is not enough.
            if ((nodes == null) || (nodes.Length != 3) || (nodes[0] != SUB) || (nodes[1] != ROOT)) {
                return null;
            }

            // The full type name from the id becomes the identifier passed to each step.
            string dataTypeId = stepData[1];

            // Prefixes are tested in order and the first match wins. An unknown prefix returns
            // null.
            if (stepId.StartsWith(CREATE_DEFINED + SEPERATOR)) {
                return new CreateDefinedEntityStep<LeasedDataStructure>(dataTypeId);
            }
            else if (stepId.StartsWith(EDIT_DEFINED + SEPERATOR)) {
                return new EditDefinedEntityStep<LeasedDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(SELECTIVE_UPDATE_DEFINED + SEPERATOR)) {
                return new SelectiveUpdateDefinedEntityStep<LeasedDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(DELETE_DEFINED + SEPERATOR)) {
                return new DeleteDefinedEntityStep<LeasedDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(GET_ALL_DEFINED + SEPERATOR)) {
                return new GetAllDefinedEntitiesStep<LeasedDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(GET_BY_ID_DEFINED + SEPERATOR)) {
                return new GetByIdDefinedEntityStep<LeasedDataStructure>(dataTypeId);
            }

            if (stepId.StartsWith(ACCESS_DEFINED + SEPERATOR)) {
                // Ids built by GetStepsInformation for access steps always have three parts, the
                // third being the access pattern id.
                return new DefinedDataAccessPatternStep<LeasedDataStructure>(stepData[2], dataTypeId);
            }

            if (stepId.StartsWith(EDIT_COPY_OF_DEFINED + SEPERATOR)) {
                return new GetEditCopyOfEntity<LeasedDataStructure>(dataTypeId);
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
