/*
 * Maps a flow's output data descriptions onto a stored data structure, a generated type tied to a
 * definition folder, and saves or reads form entries of that type. GetTypeForDefinition finds or
 * creates the structure, adds or updates one member per description, writes it only when something
 * changed, then resolves the runtime type by its full name. SaveData and GetDataForId both go
 * through that method before fetching an entity by id. Type and member names pass through
 * GetNameToLength, whose results are cached in a static concurrent dictionary shared by every
 * caller.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.DataForm
{
    public static class DataFormUtility
    {
        /// <summary>
        /// This name and the next are output data names that GetEndDataDescriptions leaves out of
        /// the saved set.
        /// </summary>
        public static string DATA_FORM_FOLDER_ID = "DataFormFolderId";
        public static string DATA_FORM_ENTITY_ID = "DataFormEntityId";

        private static ORM<Folder> folderOrm = new ORM<Folder>();
        private static DynamicORM orm = new DynamicORM();
        /// <summary>
        /// Serves GetDefaultTypeName, while folderOrm serves GetTypeNamespace.
        /// </summary>
        private static ORM<Folder> fORM = new ORM<Folder>();
        /// <summary>
        /// Maps each proposed name to its shortened form and each final name to itself, so later
        /// calls skip the shortening loop and a name that was already shortened comes back
        /// unchanged.
        /// </summary>
        private static ConcurrentDictionary<string, string> shortNames = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Builds "DataForm." plus the folder's entity name with invalid characters stripped, e.g.
        /// entity name "My Form" gives a namespace starting "DataForm." followed by the stripped
        /// name.
        /// </summary>
        public static string GetTypeNamespace(string definitionFolderId)
        {
            if (definitionFolderId == null)
            {
                throw new LoggedException("definition folder id is required");
            }

            var folder = DataFormUtility.folderOrm.Fetch(definitionFolderId, includeDeleted: false);
            return "DataForm." + StringUtils.StripInvalidCharactersFromVariableName(folder.EntityName);
        }

        public static Type GetTypeForDefinition(string definitionFolderId, string typeName, DataDescription[] defintions)
        {
            if (definitionFolderId == null)
            {
                throw new LoggedException("definition folder id is required");
            }

            // The structure is matched on the stripped type name, which is also what a new
            // structure stores as DataTypeName, so repeat calls with the same typeName reuse one
            // structure.
            var structure = Folder.GetEntitiesInFolder<DataFormStructure>(definitionFolderId).FirstOrDefault(d => d.DataTypeName == StringUtils.StripInvalidCharactersFromVariableName(typeName));
            var needToSave = false;
            if (structure == null)
            {
                // A new structure keeps the raw typeName as its entity name but uses the stripped
                // form as the type name.
                structure = new DataFormStructure();
                structure.DataTypeNameSpace = DataFormUtility.GetTypeNamespace(definitionFolderId);
                structure.DataTypeName = StringUtils.StripInvalidCharactersFromVariableName(typeName);
                structure.EntityName = typeName;
                structure.EntityFolderID = definitionFolderId;
                needToSave = true;
            }

            foreach (var dd in defintions)
            {
                // Matching uses the GetFieldName result, the same name a new member takes, so a
                // name that gains a "Data" suffix or gets shortened still matches on later calls.
                var field = structure.Children.FirstOrDefault(c => c.RelationshipName == DataFormUtility.GetFieldName(dd.Name));
                // A description with no matching member gets a new join-table member; Children can
                // be null on a fresh structure, hence the fallback to an empty array before
                // appending.
                if (field == null)
                {
                    needToSave = true;
                    field = new TorveNor.Design.DataStructure.DefinedDataTypeDataMember();
                    field.RelationshipName = DataFormUtility.GetFieldName(dd.Name);
                    field.RelatedToDataType = dd.Type.GetTypeName();
                    field.IsList = dd.IsList;
                    field.UseJoinTable = true;
                    structure.Children = (structure.Children ?? new TorveNor.Design.DataStructure.DefinedDataTypeDataMember[0]).Concat(new[] { field }).ToArray();
                }
                else if (
                    field.RelationshipName != DataFormUtility.GetFieldName(dd.Name)
                    || field.RelatedToDataType != dd.Type.GetTypeName()
                    || field.IsList != dd.IsList
                )
                {
                    // An existing member is rewritten when its related type or list flag no longer
                    // matches the description; members whose names are absent from the
                    // descriptions stay as they are.
                    needToSave = true;
                    field.RelationshipName = DataFormUtility.GetFieldName(dd.Name);
                    field.RelatedToDataType = dd.Type.GetTypeName();
                    field.IsList = dd.IsList;
                    field.UseJoinTable = true;
                }
            }

            // Writing only on change means a call with an unchanged definition set does not touch
            // the stored structure.
            if (needToSave)
            {
                TorveNor.Design.DataStructure.DataStructureService.AddOrUpdateDataStructure(structure);
            }
            // The type is looked up by full name after any save; callers treat a null result as an
            // error.
            return Utilities.TypeUtilities.FindTypeByFullName(structure.DataTypeFullName, true);
        }

        public static string SaveData(string definitionFolderId, string typeName, DataDescription[] defintions, string entityName, string entityId, string folderId, DataPair[] data, string flowEditId)
        {
            // Drops data pairs whose names have no description, e.g. pairs A, B, X with
            // descriptions A, B leave A and B, so both member values and the serialized copy hold
            // only defined names.
            data = data.Where(d => defintions.FirstOrDefault(dd => dd.Name == d.Name) != null).ToArray();
            var type = DataFormUtility.GetTypeForDefinition(definitionFolderId, typeName, defintions);
            if (type == null)
            {
                throw new LoggedException("Type cannot be null");
            }
            DataFormBaseType entity = null;
            if (!string.IsNullOrEmpty(entityId))
            {
                entity = orm.Fetch(type, entityId) as DataFormBaseType;
            }
            if (entity == null)
            {
                // Used when entityId is null or empty or no stored entity has that id, so the save
                // creates a new row.
                entity = Activator.CreateInstance(type) as DataFormBaseType;
            }

            foreach (var def in defintions)
            {
                var userDataVal = data.FirstOrDefault(d => d.Name == def.Name);
                if (userDataVal != null)
                {
                    // The member is found under the GetFieldName result, the same name
                    // GetTypeForDefinition gave it; a name with no accessor is skipped.
                    var accessor = DataUtilities.GetDataMemberAccessor(type, DataFormUtility.GetFieldName(def.Name));
                    if (accessor != null)
                    {
                        accessor.SetValue(entity, userDataVal.OutputValue);
                    }
                }
            }

            entity.Id = entityId;
            entity.EntityFolderID = folderId;
            entity.EntityName = entityName;
            entity.AutoEditFlowId = flowEditId;
            // The filtered pairs are also stored whole as FlowStateData, which GetDataForId reads
            // back instead of the individual members.
            entity.AllDataValuesSerialized = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(new FlowStateData(data));
            entity.Store();
            return entity.Id;
        }

        /// <summary>
        /// Appends "Data" when the name already resolves to a member of DataFormBaseType, so form
        /// values are not written into the base type's own members, then strips invalid characters
        /// and shortens.
        /// </summary>
        private static string GetFieldName(string name)
        {
            if (DataUtilities.GetDataMemberAccessor(typeof(DataFormBaseType), name) != null)
            {
                name += "Data";
            }

            return DataFormUtility.GetNameToLength(StringUtils.StripInvalidCharactersFromVariableName(name));
        }

        /// <summary>
        /// Also runs GetTypeForDefinition, so a read can create or update the structure; returns an
        /// empty array when the id is empty or no entity is found.
        /// </summary>
        public static DataPair[] GetDataForId(string definitionFolderId, string typeName, DataDescription[] defintions, string entityId)
        {
            var type = DataFormUtility.GetTypeForDefinition(definitionFolderId, typeName, defintions);
            if (type == null)
            {
                throw new LoggedException("Type cannot be null");
            }
            DataFormBaseType entity = null;
            if (!string.IsNullOrEmpty(entityId))
            {
                entity = orm.Fetch(type, entityId) as DataFormBaseType;
            }
            if (entity == null)
            {
                return new DataPair[0];
            }
            else
            {

                return TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Read<FlowStateData>(entity.AllDataValuesSerialized, TorveNor.Design.ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate).ToDataPairs();
            }
        }

        /// <summary>
        /// Walks every step's outcome scenarios in order and keeps the first description for each
        /// name, so a later output with the same name but another type is ignored; constant names,
        /// the two id keys and PreviousStepID are skipped.
        /// </summary>
        public static List<DataDescription> GetEndDataDescriptions(Flow flow)
        {
            var steps = flow.Steps;
            var res = new List<DataDescription>();
            foreach (var s in steps)
            {
                if (s.OutcomeScenarios != null)
                {
                    foreach (var os in s.OutcomeScenarios)
                    {
                        if (os.OutputData != null)
                        {
                            foreach (var d in os.OutputData)
                            {
                                if (!Flow.IsConstantName(d.Name)
                                    && d.Name != DATA_FORM_FOLDER_ID
                                    && d.Name != DATA_FORM_ENTITY_ID
                                    && d.Name != "PreviousStepID"
                                    && res.FirstOrDefault(ed => ed.Name == d.Name) == null
                                )
                                {
                                    res.Add(d);
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Joins the parent folder's name, or "DataForm" when it is null, with the flow's folder
        /// name, e.g. "Sales" and "Orders" give "Sales_Orders", then shortens the result.
        /// </summary>
        public static string GetDefaultTypeName(Flow flow)
        {
            var folder = DataFormUtility.fORM.Fetch(flow.FolderId, includeDeleted: false);
            var proposedName = (folder.GetFolder().FolderName ?? "DataForm") + "_" + folder.FolderName;
            return DataFormUtility.GetNameToLength(proposedName);
        }

        /// <summary>
        /// A name whose database field form is 30 characters or fewer is kept as is; a longer one
        /// is shortened until its field form fits.
        /// </summary>
        private static string GetNameToLength(string proposedName)
        {
            string shortened = null;
            if (shortNames.TryGetValue(proposedName, out shortened))
            {
                return shortened;
            }
            if (StringUtils.GetDataBaseFieldNameFromPropertyName(proposedName).Length > 30)
            {
                var shorterName = proposedName;
                var len = 30;
                while (StringUtils.GetDataBaseFieldNameFromPropertyName(shorterName).Length > 30)
                {
                    // Each pass shortens the original proposedName, not the previous attempt, with
                    // the target length dropping by one, starting at 30.
                    shorterName = StringUtils.CreateShortVariableName(proposedName, len, 5, len - 5, false);
                    len--;
                }
                // Both the long name and its short form are cached, the short form mapping to
                // itself through the line below.
                shortNames[proposedName] = shorterName;
                proposedName = shorterName;
            }

            shortNames[proposedName] = proposedName;
            return proposedName;
        }
    }
}
