using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// The Find* and Search* queries over the element registrations, the lookups by id, url and
    /// path, the previews, the input and output type descriptions, element creation, the new
    /// registration factories and the new registration template favourites.
    /// </summary>
    public partial class ConfigurationStorageService
    {
        #region Find Configurations
        public ElementRegistration[] FindConfigurations(AbstractUserContext userContext, ElementType[] attributes)
        {
            return FetchConfigurations(null, attributes);
        }

        public ElementRegistration[] FindConfigurationsByBehaviour(AbstractUserContext userContext, string behaviourType)
        {
            return new ORM<ElementRegistration>().Fetch(new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, behaviourType) }, false, false) ?? new ElementRegistration[0];
        }

        /// <summary>
        /// The registrations with this behaviour whose one input is of the given type.
        /// </summary>
        public static ElementRegistration[] GetRegistrationsByInputAndBehaviourType(DecisionsType inputType, Type behaviourType)
        {
            ElementRegistration[] registrations = new ORM<ElementRegistration>().Fetch(new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, behaviourType.FullName) }, false, false) ?? new ElementRegistration[0];
            return registrations.Where(r => r.InputData?.Length == 1 && r.InputData[0]?.Type?.ToString() == inputType.ToString()).ToArray();
        }

        public ElementRegistration[] FindConfigurationsInFolder(AbstractUserContext userContext, string folderID, params ElementType[] attributes)
        {
            return FetchConfigurations(folderID, attributes);
        }

        /// <summary>
        /// The configurations of the folder and of every folder below it.
        /// </summary>
        public ElementRegistration[] FindConfigurationsInFolderAndSubFolders(AbstractUserContext userContext, string folderID, params ElementType[] attributes)
        {
            List<ElementRegistration> result = new List<ElementRegistration>(FetchConfigurations(folderID, attributes));
            foreach (Folder.Folder subFolder in FolderService.Instance.GetSubFolders(userContext, folderID) ?? new Folder.Folder[0])
            {
                result.AddRange(FindConfigurationsInFolderAndSubFolders(userContext, subFolder.FolderID, attributes));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The configurations in the folder with this behaviour; with fetchOnlyValids the invalid
        /// ones are left out, and with inputData only those taking every piece of that data.
        /// </summary>
        public ElementRegistration[] FindConfigurationsInFolderByBehaviorType(AbstractUserContext userContext, string folderID, ElementDataQueryDefinition[] inputData, ElementType[] attributes, bool fetchOnlyValids, DecisionsType behaviourType)
        {
            IEnumerable<ElementRegistration> registrations = FetchConfigurations(folderID, attributes, new FieldWhereCondition("behavior_type", QueryMatchType.Equals, behaviourType.GetTypeName()));
            if (fetchOnlyValids)
            {
                registrations = registrations.Where(r => !r.ElementAttribute.Contains(ElementType.IsInvalid));
            }
            if (inputData != null && inputData.Length > 0)
            {
                string key = string.Join("|", folderID, behaviourType.GetTypeName(), fetchOnlyValids, string.Join(",", attributes ?? new ElementType[0]),
                    string.Join(",", inputData.Select(query => query.DataType?.GetTypeName() + ":" + query.IsArray + ":" + query.AllowCompatibleType)));
                return registrationsByInputTypeCache.GetOrAdd(key, k => registrations.Where(r => inputData.All(query => (r.InputData ?? new DataDescription[0]).Any(input => IsMatchingData(input, query)))).ToArray());
            }
            return registrations.ToArray();
        }

        /// <summary>
        /// The input has the queried type and list-ness; a single value may also be of a type
        /// assignable to the queried one when the query allows compatible types.
        /// </summary>
        private static bool IsMatchingData(DataDescription input, ElementDataQueryDefinition query)
        {
            if (input.IsList != query.IsArray)
            {
                return false;
            }
            if (DecisionsType.Equals(input.Type, query.DataType))
            {
                return true;
            }
            if (!query.AllowCompatibleType || query.IsArray || input.Type == null || query.DataType == null)
            {
                return false;
            }
            Type inputType = TypeUtilities.FindTypeByFullName(input.Type.GetTypeName());
            Type queryType = TypeUtilities.FindTypeByFullName(query.DataType.GetTypeName());
            return inputType != null && queryType != null && queryType.IsAssignableFrom(inputType);
        }

        public ElementRegistration[] FindConfigurationsInFolderByQuery(AbstractUserContext userContext, string folderID, BaseElementRegistrationFilter filter)
        {
            ElementRegistration[] registrations = FetchConfigurations(folderID, null);
            if (filter == null)
            {
                return registrations;
            }
            return filter.Search(registrations).ToArray();
        }

        public ElementRegistration[] FindConfigurationsInFolderByName(AbstractUserContext userContext, string folderID, string name)
        {
            return new ORM<ElementRegistration>().Fetch(new WhereCondition[] {
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() },
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, name) }, false, false) ?? new ElementRegistration[0];
        }

        public ElementRegistration[] FindConfigurationsInFolderByClassName(AbstractUserContext userContext, string folderID, string className, ElementType[] attributes)
        {
            return FetchConfigurations(folderID, attributes, new FieldWhereCondition("class_name", QueryMatchType.Equals, className));
        }

        public ElementRegistration FindConfigurationInFolderByNameAndClassName(AbstractUserContext userContext, string folderID, string name, string className, ElementType elementType)
        {
            return FetchConfigurations(folderID, new ElementType[] { elementType },
                new FieldWhereCondition("entity_name", QueryMatchType.Equals, name),
                new FieldWhereCondition("class_name", QueryMatchType.Equals, className)).FirstOrDefault();
        }

        public ElementRegistration[] FindConfigurationsByClassName(AbstractUserContext userContext, string className, params ElementType[] attributes)
        {
            return FetchConfigurations(null, attributes, new FieldWhereCondition("class_name", QueryMatchType.Equals, className));
        }

        /// <summary>
        /// The configurations whose name holds the search text (any case).
        /// </summary>
        public ElementRegistration[] SearchConfigurations(AbstractUserContext userContext, string searchText, ElementType[] attributes)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return FetchConfigurations(null, attributes);
            }
            return FetchConfigurations(null, attributes, new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchText));
        }

        public ElementRegistration[] SearchConfigurationsByQuery(AbstractUserContext userContext, BaseElementRegistrationFilter filter)
        {
            ElementRegistration[] registrations = FetchConfigurations(null, null);
            if (filter == null)
            {
                return registrations;
            }
            return filter.Search(registrations).ToArray();
        }

        /// <summary>
        /// The sub folders of the folder that hold, themselves or below them, a configuration the
        /// filter lets through.
        /// </summary>
        public Folder.Folder[] FindSubFoldersWithConfigurationsByQuery(AbstractUserContext userContext, string folderID, BaseElementRegistrationFilter filter)
        {
            Folder.Folder[] subFolders = FolderService.Instance.GetSubFolders(userContext, folderID) ?? new Folder.Folder[0];
            return VerifyPermissions(subFolders.Where(f => HasConfigurationsByQuery(userContext, f.FolderID, filter)).ToArray());
        }

        public Folder.Folder[] FindSubFoldersWithConfigurations(AbstractUserContext userContext, string folderID, params ElementType[] attributes)
        {
            Folder.Folder[] subFolders = FolderService.Instance.GetSubFolders(userContext, folderID) ?? new Folder.Folder[0];
            return VerifyPermissions(subFolders.Where(f => FindConfigurationsInFolderAndSubFolders(userContext, f.FolderID, attributes).Length > 0).ToArray());
        }

        private bool HasConfigurationsByQuery(AbstractUserContext userContext, string folderID, BaseElementRegistrationFilter filter)
        {
            if (FindConfigurationsInFolderByQuery(userContext, folderID, filter).Length > 0)
            {
                return true;
            }
            return (FolderService.Instance.GetSubFolders(userContext, folderID) ?? new Folder.Folder[0]).Any(f => HasConfigurationsByQuery(userContext, f.FolderID, filter));
        }

        /// <summary>
        /// The element registrations, in the folder when one is given, carrying every one of the
        /// element types (each type's flag column is true) and matching the extra conditions.
        /// </summary>
        private static ElementRegistration[] FetchConfigurations(string folderID, ElementType[] attributes, params WhereCondition[] conditions)
        {
            List<WhereCondition> where = new List<WhereCondition>(conditions ?? new WhereCondition[0]);
            if (folderID != null)
            {
                where.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() });
            }
            foreach (ElementType attribute in attributes ?? new ElementType[0])
            {
                where.Add(new FieldWhereCondition(ElementRegistration.GetFieldTypeName(attribute), QueryMatchType.Equals, true));
            }
            return new ORM<ElementRegistration>().Fetch(where.ToArray(), false, false) ?? new ElementRegistration[0];
        }
        #endregion

        #region Lookups
        public ElementType[] GetElementAttributesByDesignerId(AbstractUserContext userContext, string elementRegistrationId)
        {
            return GetInternal(userContext, elementRegistrationId, true).ElementAttribute;
        }

        /// <summary>
        /// The first (main) element type of the registration.
        /// </summary>
        public ElementType FindTypeById(AbstractUserContext userContext, string elementRegistrationId)
        {
            return GetInternal(userContext, elementRegistrationId, true).ElementAttribute.First();
        }

        /// <summary>
        /// The id of the element exposed as a service under this url, or null.
        /// </summary>
        public string FindIdByUrl(AbstractUserContext userContext, string elementServiceUrl)
        {
            ElementRegistration registration = (new ORM<ElementRegistration>().Fetch(new WhereCondition[] { new FieldWhereCondition("service_url", QueryMatchType.Equals, elementServiceUrl) }, false, false) ?? new ElementRegistration[0]).FirstOrDefault();
            return registration == null ? null : registration.ComponentRegistrationId;
        }

        public string GetAllowedHttpMethods(AbstractUserContext userContext, string elementRegistrationId)
        {
            return GetInternal(userContext, elementRegistrationId, true).AllowedHttpMethodsString;
        }
        #endregion

        #region Previews
        public byte[] GetThumbnail(AbstractUserContext userContext, string registrationId)
        {
            Document.Document document = GetPreviewDocument(userContext, registrationId);
            if (document == null)
            {
                return null;
            }
            if (document.ThumbnailData != null && document.ThumbnailData.GetFileData() != null)
            {
                return document.ThumbnailData.GetFileData().Contents;
            }
            return GetPreviewImage(userContext, registrationId);
        }

        public byte[] GetPreviewImage(AbstractUserContext userContext, string registrationId)
        {
            Document.Document document = GetPreviewDocument(userContext, registrationId);
            if (document == null || document.Data == null || document.Data.GetFileData() == null)
            {
                return null;
            }
            return document.Data.GetFileData().Contents;
        }

        public bool HasPreviewImage(AbstractUserContext userContext, string registrationId)
        {
            return CanProvideThumbnail(GetPreviewDocument(userContext, registrationId));
        }
        #endregion

        #region Paths and history
        /// <summary>
        /// The element with this full path: the folder path, a backslash (or slash) and the
        /// element name. Null when the folder or the element is not there.
        /// </summary>
        public string FindConfigurationIdByFullPath(AbstractUserContext userContext, string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                return null;
            }
            int split = fullPath.LastIndexOfAny(new char[] { '\\', '/' });
            if (split < 0)
            {
                return null;
            }
            Folder.Folder folder = FolderService.Instance.GetFolderByPath(userContext, fullPath.Substring(0, split));
            if (folder == null)
            {
                return null;
            }
            ElementRegistration registration = FindConfigurationsInFolderByName(userContext, folder.FolderID, fullPath.Substring(split + 1)).FirstOrDefault();
            return registration == null ? null : registration.ComponentRegistrationId;
        }

        /// <summary>
        /// The history folder of the element; with createIfMissing one is made when it has none,
        /// else null is returned.
        /// </summary>
        public string GetHistoryFolder(AbstractUserContext userContext, string id, bool createIfMissing)
        {
            if (FolderService.Instance.HasHistoryFolder(userContext, id, typeof(ElementRegistration).FullName))
            {
                return FolderService.Instance.GetHistoryFolderId(userContext, id, typeof(ElementRegistration).FullName);
            }
            if (!createIfMissing)
            {
                return null;
            }
            return FolderService.Instance.CreateHistoryFolder(userContext, id, typeof(ElementRegistration).FullName, typeof(HistoryFolderBehavior).FullName);
        }

        public ImageInfo GetElementTypeIcon(AbstractUserContext userContext, ElementType elementType)
        {
            return elementType.GetIcon();
        }
        #endregion

        #region Type descriptions
        public ElementInputTypeDescription GetElementInputTypeDescription(AbstractUserContext userContext, string elementRegistrationID)
        {
            ElementRegistration registration = GetInternal(userContext, elementRegistrationID, true);
            return new ElementInputTypeDescription { TypeDescription = (registration.InputData ?? new DataDescription[0]).Select(GetTypeDescription).ToArray() };
        }

        /// <summary>
        /// One description per output path of the element, holding the data that path gives;
        /// outputs whose data type cannot be found are left out, as for the inputs.
        /// </summary>
        public ElementOutputTypeDescription[] GetElementOutputTypeDescription(AbstractUserContext userContext, string elementRegistrationID)
        {
            ElementRegistration registration = GetInternal(userContext, elementRegistrationID, true);
            List<ElementOutputTypeDescription> result = new List<ElementOutputTypeDescription>();
            foreach (OutputScenario scenario in registration.Outputs ?? new OutputScenario[0])
            {
                List<TypeDescription> descriptions = new List<TypeDescription>();
                foreach (DataDeclaration output in scenario.DataOutputs ?? new DataDeclaration[0])
                {
                    DecisionsType type = null;
                    try
                    {
                        type = DataStructureService.GetDecisionsTypeByFullName(output.DataType);
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, "could not find data type: " + output.DataType);
                    }
                    if (type != null)
                    {
                        descriptions.Add(GetTypeDescription(new DataDescription(type, output.Name, output.IsList)));
                    }
                }
                result.Add(new ElementOutputTypeDescription { PathName = scenario.Name, TypeDescriptions = descriptions.ToArray() });
            }
            return result.ToArray();
        }

        /// <summary>
        /// The description of one piece of data; a complex .NET type gets a child node for each
        /// public readable property, a type already on the path is not expanded again.
        /// </summary>
        public static TypeDescription GetTypeDescription(DataDescription description)
        {
            return GetTypeDescription(description, new HashSet<Type>());
        }

        private static TypeDescription GetTypeDescription(DataDescription description, HashSet<Type> path)
        {
            TypeDescription typeDescription = new TypeDescription { NodeInfo = description, ChildNodes = new TypeDescription[0] };
            QuameVex nativeType = description.Type as QuameVex;
            Type type = nativeType != null && nativeType.IsValidNativeType() ? (Type)nativeType : null;
            if (type == null || !IsComplex(type))
            {
                return typeDescription;
            }
            typeDescription.IsComplexType = true;
            if (path.Add(type))
            {
                typeDescription.ChildNodes = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => GetTypeDescription(GetPropertyDataDescription(p), path))
                    .ToArray();
                path.Remove(type);
            }
            return typeDescription;
        }

        private static DataDescription GetPropertyDataDescription(PropertyInfo property)
        {
            Type propertyType = property.PropertyType;
            if (propertyType.IsArray)
            {
                return new DataDescription(propertyType.GetElementType(), property.Name, true);
            }
            return new DataDescription(propertyType, property.Name);
        }

        /// <summary>
        /// A complex type is one with members of its own: not a primitive, string, enum, date,
        /// time span, decimal, guid or byte array (nor a nullable of these).
        /// </summary>
        public static bool IsComplex(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return !(underlying.IsPrimitive || underlying.IsEnum
                || underlying == typeof(string) || underlying == typeof(decimal)
                || underlying == typeof(DateTime) || underlying == typeof(DateTimeOffset)
                || underlying == typeof(TimeSpan) || underlying == typeof(Guid)
                || underlying == typeof(byte[]) || underlying == typeof(object));
        }
        #endregion

        #region Element creation
        /// <summary>
        /// Creates the element (from the template when one is given) with the behaviour and,
        /// where the behaviour has one, its configuration data; returns the new id.
        /// </summary>
        public string CreateElement(AbstractUserContext userContext, string folderId, string name, string templateId, ElementType elementType, string behaviorType, string id)
        {
            return ElementRegistrationUtils.CreateAndSetupIfHasConfigurationData(folderId, name, templateId, elementType, behaviorType, id).ComponentRegistrationId;
        }

        /// <summary>
        /// Names the inputs of the element whose data type cannot be found; empty when every
        /// input resolves.
        /// </summary>
        public string ValidateElementRegistrationInputs(AbstractUserContext userContext, string elementRegistrationId)
        {
            ElementRegistration registration = GetInternal(userContext, elementRegistrationId, true);
            List<string> problems = new List<string>();
            foreach (DataDeclaration input in registration.Inputs ?? new DataDeclaration[0])
            {
                DecisionsType type = null;
                try
                {
                    type = DataStructureService.GetDecisionsTypeByFullName(input.DataType);
                }
                catch (Exception e)
                {
                    log.Warn(e, "could not find data type: " + input.DataType);
                }
                if (type == null)
                {
                    problems.Add(string.Format("Input '{0}' has a data type that was not found: '{1}'.", input.Name, input.DataType));
                }
            }
            return string.Join(Environment.NewLine, problems);
        }

        /// <summary>
        /// A new element needs a name.
        /// </summary>
        public ValidationIssue[] GetNewRegistrationItemIssues(AbstractUserContext userContext, string elementName)
        {
            if (string.IsNullOrWhiteSpace(elementName))
            {
                return new ValidationIssue[] { new ValidationIssue("Name is required", "A new element must have a name.", BreakLevel.Fatal) };
            }
            return new ValidationIssue[0];
        }

        /// <summary>
        /// Writes the header defaults (name, description, enabled) onto the element.
        /// </summary>
        public void SaveDefaultHeaderData(AbstractUserContext userContext, string elementRegistrationId, DefaultHeaderData data)
        {
            ElementRegistration registration = GetInternal(userContext, elementRegistrationId, true);
            registration.EntityName = data.Name;
            registration.EntityDescription = data.Description;
            registration.Enabled = data.Enabled;
            new ORM<ElementRegistration>().Store(registration);
        }
        #endregion

        #region New registrations
        public NewRegistrationFactory[] GetNewRegistrationCategories(AbstractUserContext userContext, string folderId, string actionKey)
        {
            return NewRegistrationFactories.GetFactories(userContext, folderId, actionKey);
        }

        public NewRegistrationItem[] GetNewRegistrationItems(AbstractUserContext userContext, string folderId, string actionKey, string categoryKey)
        {
            return NewRegistrationFactories.GetRegistrationItems(userContext, folderId, actionKey, categoryKey);
        }

        public NewRegistrationResult CreateNewRegistration(AbstractUserContext userContext, string folderId, string actionKey, string categoryKey, string itemId, string providedName)
        {
            return NewRegistrationFactories.CreateNewRegistration(userContext, folderId, actionKey, categoryKey, itemId, providedName);
        }

        public NewRegistrationItem[] GetNewRegistrationItemsForElementType(AbstractUserContext userContext, string folderId, ElementType elementType, string behaviorTypeName)
        {
            return GetElementTypeRegistrationFactory(elementType, behaviorTypeName).GetRegistrationItems(userContext, folderId);
        }

        public NewRegistrationResult CreateNewRegistrationItemForElementType(AbstractUserContext userContext, string folderId, ElementType elementType, string itemId, string providedName)
        {
            return GetElementTypeRegistrationFactory(elementType, null).CreateRegistration(userContext, folderId, itemId, providedName);
        }

        /// <summary>
        /// The factory of the element type: its default item, its behaviours and its templates,
        /// the templates narrowed to the behaviour type when one is named.
        /// </summary>
        private static SimpleRegistrationFactory GetElementTypeRegistrationFactory(ElementType elementType, string behaviorTypeName)
        {
            Predicate<ElementRegistration> templateFilter = null;
            if (!string.IsNullOrEmpty(behaviorTypeName))
            {
                templateFilter = template => template.BehaviorType == behaviorTypeName;
            }
            return new SimpleRegistrationFactory(elementType.ToString(), elementType, templateFilter) { ForceDefault = true };
        }
        #endregion

        #region Favorites
        public void AddFavorite(AbstractUserContext userContext, string templateId, string templateName)
        {
            NewRegistrationFactories.AddFavorite(templateId, templateName);
        }

        public void RemoveFavorite(AbstractUserContext userContext, string templateId)
        {
            NewRegistrationFactories.RemoveFavorite(templateId);
        }
        #endregion

        #region Element usages
        public ElementRegistrationUsage[] GetElementUsages(AbstractUserContext context, string elementRegistrationId)
        {
            return ElementUsageStorage.GetElementUsagesFor(elementRegistrationId);
        }

        /// <summary>
        /// Replaces the stored usages of the element with the given ones.
        /// </summary>
        public void StoreElementUsages(AbstractUserContext context, string elementRegistrationId, ElementRegistrationUsage[] elementRegistrationUsages)
        {
            ElementUsageStorage.StoreUsages(elementRegistrationId, elementRegistrationUsages);
        }

        /// <summary>
        /// Replaces the stored usages of the element with those of the usage data whose entity exists.
        /// </summary>
        public void StoreElementUsageDatas(AbstractUserContext context, string elementRegistrationId, ElementUsageData[] elementRegistrationUsages)
        {
            ElementUsageStorage.StoreFromUsageData(elementRegistrationId, elementRegistrationUsages);
        }

        /// <summary>
        /// Adds one usage of the element, kept beside its other usages; nothing is stored when the
        /// element or the used entity is not there.
        /// </summary>
        public void StoreElementUsage(AbstractUserContext context, string fromElementRegistrationId, string toEntityId, ElementUsageRole role)
        {
            ElementRegistration element = ElementRegistrationUtils.Fetch(fromElementRegistrationId, false, false);
            EntityHeaderData header = new ORM<EntityHeaderData>().Fetch(toEntityId, false, false);
            if (element == null || header == null)
            {
                return;
            }
            new ElementRegistrationUsage(element, header, role).Store();
        }

        public void RemoveElementUsage(AbstractUserContext context, string elementRegistrationUsageId)
        {
            ElementUsageStorage.RemoveUsageById(elementRegistrationUsageId);
        }
        #endregion
    }
}
