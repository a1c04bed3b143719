/*
 * Declares a WCF service contract for defining, storing, finding and editing data structures:
 * defined structures, enum types, XML, XSD and JSON structures, and registered native types. It
 * extends IAuthenticatedService and IInitializableService, and every operation takes an
 * AbstractUserContext first. Operations fall into two groups. Direct calls pass whole structure
 * objects or name strings. Session-based calls pass a sessionId string and get back session value
 * or info objects. Many lookups accept either one full name or a namespace and name pair.
 */
using TorveNor.Design.DataStructure.CaseEditor;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.ServiceModel;

namespace TorveNor.Design.DataStructure
{
    [ServiceContractAttribute]
    public interface IDataStructureService : IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// The add, update and save operations take a whole DefinedDataStructure and return
        /// nothing. SaveAndGetDefinedDataStructure takes the same type and returns one.
        /// </summary>
        [OperationContract]
        void AddDataStructure(AbstractUserContext user, DefinedDataStructure data);

        [OperationContract]
        void UpdateDataStructure(AbstractUserContext user, DefinedDataStructure data);

        /// <summary>
        /// The enum structure is given as loose parts: namespace, name, value strings and folder
        /// id. AddEnumStructureObj takes a ready EnumDataType instead.
        /// </summary>
        [OperationContract]
        void AddEnumStructure(AbstractUserContext user, string namespaceName, string name, string[] values, string folderID);

        [OperationContract]
        void AddEnumStructureObj(AbstractUserContext userContext, EnumDataType data);

        /// <summary>
        /// Takes the values as a string array, like AddEnumStructure, but without a folder id.
        /// </summary>
        [OperationContract]
        void ChangeEnumValues(AbstractUserContext user, string namespaceName, string name, string[] values);

        [OperationContract]
        void SaveDataStructure(AbstractUserContext user, DefinedDataStructure data);

        [OperationContract]
        DefinedDataStructure SaveAndGetDefinedDataStructure(AbstractUserContext userContext, DefinedDataStructure data);

        /// <summary>
        /// The XML, XSD and JSON saves each take an edit object and return the matching saved
        /// structure type, unlike the void saves of defined structures.
        /// </summary>
        [OperationContract]
        XmlDataStructure SaveXmlDataStructure(AbstractUserContext userContext, XmlDataStructureEditObject editObject);

        [OperationContract]
        XSDDataStructure SaveXsdDataStructure(AbstractUserContext userContext, XSDDataStructureEditObject editObject);

        [OperationContract]
        JsonDataStructure SaveJsonDataStructure(AbstractUserContext userContext, JsonDataStructureEditObject editObject);

        [OperationContract]
        void SaveEnumStructure(AbstractUserContext user, EnumDataType enumType);

        [OperationContract]
        EnumDataType SaveAndGetEnumStructure(AbstractUserContext user, EnumDataType enumType);

        /// <summary>
        /// Removal names a structure either by one full name string or by namespace and name apart.
        /// The same pairing recurs in the lookups below.
        /// </summary>
        [OperationContract]
        void RemoveDataStructureByName(AbstractUserContext user, string fullname);

        [OperationContract]
        void RemoveDataStructureByNamespaceAndName(AbstractUserContext user, string namespaceName, string name);

        [OperationContract]
        AbstractDataType GetDataStructureByName(AbstractUserContext user, string fullName);

        [OperationContract]
        AbstractDataType GetDataStructureByNamespaceAndName(AbstractUserContext user, string namespaceName, string name);

        /// <summary>
        /// Both registrations take a namespace, name and folder id.
        /// </summary>
        [OperationContract]
        void RegisterNativeType(AbstractUserContext user, string namespaceName, string name, string folderID);

        [OperationContract]
        void RegisterNativeTypeWithClientImplementation(AbstractUserContext user, string namespaceName, string name, string folderID);

        /// <summary>
        /// Listing returns plain name strings, except ListAllDataStructuresForEditor, which returns
        /// DataTypeInfo records.
        /// </summary>
        [OperationContract]
        string[] ListAllDataStructures(AbstractUserContext user);

        [OperationContract]
        DataTypeInfo[] ListAllDataStructuresForEditor(AbstractUserContext user);

        [OperationContract]
        string[] ListAllDataStructuresInNamespace(AbstractUserContext user, string namespaceName);

        [OperationContract]
        string[] FindDataStructures(AbstractUserContext user, string searchString);

        /// <summary>
        /// Child structures can be requested by DecisionsDefinedType, by full name, or by namespace
        /// and name; each form returns a ContainedDataInfo array.
        /// </summary>
        [OperationContract]
        ContainedDataInfo[] GetChildDataStructuresByDecisionsType(AbstractUserContext user, DecisionsDefinedType type);

        [OperationContract]
        ContainedDataInfo[] GetChildDataStructuresByName(AbstractUserContext user, string fullName);

        [OperationContract]
        ContainedDataInfo[] GetChildDataStructuresByNamespaceAndName(AbstractUserContext user, string namespaceName, string name);

        [OperationContract]
        String[] GetAllUnRegisteredDotNetTypes(AbstractUserContext user); 

        [OperationContract]
        string[] GetAllFolderEntityTypes(AbstractUserContext userContext);

        [OperationContract]
        string[] GetEnumValuesByName(AbstractUserContext userContext, string fullName);

        [OperationContract]
        string[] GetEnumValuesByNamespaceAndName(AbstractUserContext userContext, string namespaceName, string name);

        /// <summary>
        /// Returns FileData. Besides the full name it takes an array of contained type names and
        /// three bool include flags.
        /// </summary>
        [OperationContract]
        TorveNor.Data.DataTypes.FileData GenerateStubbedSolutionFromDataStructure(AbstractUserContext user, string fullName, string[] containedTypesToGenerate, bool includeWindowsAction, bool includeSilverLightAction, bool inlcudeWin32Action);

        /// <summary>
        /// Validates a whole DefinedDataStructure passed in directly. The session-based checks
        /// further down return DataStructureSessionInfo instead.
        /// </summary>
        [OperationContract]
        ValidationIssue[] GetDefinedDataStructureValidationIssues(AbstractUserContext user, DefinedDataStructure dataStructure);

        /// <summary>
        /// This and GetDecisionsTypeFullName map in opposite directions between a full-name string
        /// and a DecisionsType.
        /// </summary>
        [OperationContract]
        DecisionsType GetDecisionsTypeByFullName(AbstractUserContext user, string fullName);

        [OperationContract]
        DefinedDataStructureDto GetDataStructureByExtensionFolderId(AbstractUserContext user, string extentionFolderId);

        [OperationContract]
        string GetDecisionsTypeFullName(AbstractUserContext user, DecisionsType type);

        [OperationContract]
        DefinedTypeInfo GetDefinedDataStructureInfo(AbstractUserContext user, string fullName);

        [OperationContract]
        bool Exists(AbstractUserContext user, string fullName);

        [OperationContract]
        DecisionsType[] GetDecisionsSimpleTypesAndUserDefineTypeInFolder(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Each of these returns a DecisionsType array, either from a folder id or from a given
        /// XML, XSD, JSON, defined or enum structure object.
        /// </summary>
        [OperationContract]
        DecisionsType[] GetXmlDataDtructureTypeFromFolder(AbstractUserContext userContext, string folderId);

        [OperationContract]
        DecisionsType[] GetDecisionsTypesFromXmlDataStructure(AbstractUserContext userContext, XmlDataStructure xmlStructure);

        [OperationContract]
        DecisionsType[] GetDecisionsTypesFromXsdDataStructure(AbstractUserContext userContext, XSDDataStructure xsdStructure);

        [OperationContract]
        DecisionsType[] GetDecisionsTypesFromJsonDataStructure(AbstractUserContext userContext, JsonDataStructure jsonDataStructure);

        [OperationContract]
        DecisionsType[] GetDecisionsTypesFromDefinedDataStructure(AbstractUserContext userContext, DefinedDataStructure ddStructure);

        [OperationContract]
        DecisionsType[] GetDecisionsTypesFromEnumDataStructure(AbstractUserContext userContext, EnumDataType enumStructure);

        [OperationContract]
        string GetDecisionsTypeFriendlyName(AbstractUserContext userContext, DecisionsType type);

        [OperationContract]
        DataPair[] GetDecisionsTypeFriendlyNames(AbstractUserContext userContext);

        /// <summary>
        /// From here on, most operations take a sessionId. They return DataStructureSessionValue
        /// for the structure, DataMemberSessionValue for a single member, or
        /// DataStructureSessionInfo for removals and validation checks.
        /// </summary>
        [OperationContract]
        DataStructureSessionInfo RemoveDataMemberById(AbstractUserContext user, string sessionId, string id);

        /// <summary>
        /// Starts from a folder id and a type name with no sessionId.
        /// CreateOwnedDefinedDataStructure takes an existing sessionId instead.
        /// </summary>
        [OperationContract]
        DataStructureSessionValue CreateDefinedDataStructure(AbstractUserContext user, string folderId, string dataStructureTypeName);

        [OperationContract]
        DataStructureSessionValue CreateOwnedDefinedDataStructure(AbstractUserContext user, string sessionId, bool isEnumList);

        [OperationContract]
        DataStructureSessionValue EditDefinedDataStructure(AbstractUserContext user, string sessionId, string entityType);

        [OperationContract]
        DataStructureSessionValue EditDefinedDataStructureByName(AbstractUserContext user, string id, string entityType);

        /// <summary>
        /// Commit and the two cancel operations take only a sessionId and return nothing, so no
        /// session value comes back from them.
        /// </summary>
        [OperationContract]
        void CommitDataStructureEditSession(AbstractUserContext context, string sessionId);

        [OperationContract]
        void CancelDefinedDataStructureEdit(AbstractUserContext user, string sessionId);

        [OperationContract]
        void CancelDataStructureOwnedSessionEdit(AbstractUserContext user, string sessionId);

        [OperationContract]
        void ChangeDataStructureName(AbstractUserContext user, string sessionId, string newName);

        [OperationContract]
        DataMemberSessionValue AddDataStructureMember(AbstractUserContext user, string sessionId, string name);

        [OperationContract]
        DataMemberSessionValue AddNewMember(AbstractUserContext user, string sessionId, string name, string type);

        /// <summary>
        /// Edit context ids and editor ids come back as strings, either per member (sessionId plus
        /// member id) or per structure (sessionId only).
        /// </summary>
        [OperationContract]
        string GetEditContextForMember(AbstractUserContext user, string sessionId, string id);

        [OperationContract]
        string GetEditorIdForMember(AbstractUserContext user, string sessionId, string id);

        /// <summary>
        /// Takes no sessionId. SubmitDataMemberQuickAddValues later takes an editingContextId
        /// together with a sessionId and a bool flag.
        /// </summary>
        [OperationContract]
        string GetEditContextForQuickAdd(AbstractUserContext user, bool isEnumDataType);

        [OperationContract]
        DataStructureSessionValue SubmitDataMemberQuickAddValues(AbstractUserContext user, string editingContextId, string sessionId, bool isEnumList);

        [OperationContract]
        string GetDataStructureEditContext(AbstractUserContext user, string sessionId);

        [OperationContract]
        string GetDataStructureEditorId(AbstractUserContext user, string sessionId);

        /// <summary>
        /// Member setters name the member by its id within the session, and each returns a
        /// DataMemberSessionValue.
        /// </summary>
        [OperationContract]
        DataMemberSessionValue SetDataMemberName(AbstractUserContext user, string sessionId, string id, string name);

        [OperationContract]
        DataMemberSessionValue SetEnumDataTypeValue(AbstractUserContext user, string sessionId, string id, string[] values);

        [OperationContract]
        DataStructureSessionValue SetValueListDataType(AbstractUserContext user, string sessionId, string value);

        [OperationContract]
        DataMemberSessionValue SetDataMemberType(AbstractUserContext user, string sessionId, string id, string value);

        [OperationContract]
        DataMemberSessionValue SetDataMemberComplexType(AbstractUserContext user, string sessionId, string id, string value);

        [OperationContract]
        DataMemberSessionValue SetDataMemberIsList(AbstractUserContext user, string sessionId, string id, bool isList);

        [OperationContract]
        DataStructureSessionInfo CheckDataStructureValidationIssues(AbstractUserContext user, string sessionId);

        /// <summary>
        /// Unlike the other checks, this one takes an array of session ids yet returns a single
        /// DataStructureSessionInfo.
        /// </summary>
        [OperationContract]
        DataStructureSessionInfo GetAllValidationIssuesForDataStructure(AbstractUserContext user, string[] sessionId);

        [OperationContract]
        DataStructureSessionInfo CheckDataMemberValidationIssues(AbstractUserContext user, string sessionId, string id);

        /// <summary>
        /// The name and namespace setters act on the structure itself and return
        /// DataStructureSessionValue. ChangeDataStructureName above also takes a sessionId but
        /// returns nothing.
        /// </summary>
        [OperationContract]
        DataStructureSessionValue SetDataStructureName(AbstractUserContext user, string sessionId, string name);

        [OperationContract]
        DataStructureSessionValue SetDataStructureNamespace(AbstractUserContext user, string sessionId, string dsNamespace);
    }
}
