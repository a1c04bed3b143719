/*
 * Turns the input and output data descriptions of element registrations and service methods into
 * integration help: sample request bodies, scripts that post them, and XSD or JSON schemas. Public
 * entry points load a registration or a service method's parameters, map each description through
 * GetTypeDescription, and hand the resulting TypeDescription trees to builders that recurse over
 * ChildNodes. The sample and schema builders both use GetNativeType to resolve a node's .NET type
 * and fall back to a neutral value when it is unknown. Credentials come from an IntegrationModel
 * and go into the body ahead of the parameters, so a null model gives a bare parameter sample. The
 * folder query builders are separate and combine ORMapper joins with per-account view permissions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.RESTService;
using TorveNor.ServiceLayer.Services.ServiceInformation;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// The integration help of the elements and services: sample request bodies (XML under a
    /// "Parameters" root, or JSON) built from the input descriptions, with the credentials the
    /// REST handler reads from the body, and XSD or JSON schemas of the inputs.
    /// </summary>
    public partial class ConfigurationStorageService
    {
        /// <summary>
        /// Root element name shared by the XML sample bodies and the wrapped XSD, so a body built
        /// here validates against the wrapped schema.
        /// </summary>
        private const string PARAMETERS_ROOT = "Parameters";
        /// <summary>
        /// The standard XML Schema namespace; every element that GetXsd and GetXsdElement create is
        /// qualified with it, and GetXsd binds it to the "xs" prefix that the type attributes rely
        /// on.
        /// </summary>
        private static readonly XNamespace xs = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// The registrations found by behaviour and input data; emptied whenever a registration is
        /// saved or deleted.
        /// </summary>
        private static readonly ConcurrentDictionary<string, ElementRegistration[]> registrationsByInputTypeCache = new ConcurrentDictionary<string, ElementRegistration[]>();

        /// <summary>
        /// Empties the whole cache rather than single keys, so any change to a registration makes
        /// every later lookup recompute its registrations.
        /// </summary>
        public static void PurgeRegistrationsByInputTypeCache()
        {
            registrationsByInputTypeCache.Clear();
        }

        /// <summary>
        /// Registers a new invoke method step for the method in the folder and returns its id.
        /// </summary>
        public static string CreateInvokeMethodStep(string name, Type invokeClass, MethodInfo invokeMethod, bool registerForAgentFlows, string parentFolderID, bool matrixStep = false)
        {
            // The registration is created under a SystemUserContext, not a caller's context, and
            // only then filled in by UpdateInvokeMethodStep, whose id result is returned.
            ElementRegistration registration = ElementRegistrationUtils.Create(new SystemUserContext(), parentFolderID, name, null, ElementType.FlowElement);
            return UpdateInvokeMethodStep(registration.ComponentRegistrationId, invokeClass, invokeMethod, registerForAgentFlows, matrixStep);
        }

        #region Folder statements
        /// <summary>
        /// The folders the account may view (every folder for an administrator), each joined to
        /// its parent links, so a folder can also match through one of the folders below it.
        /// </summary>
        private static CompositeSelectStatement GetFolderWithPermissionsStatement(string folderID, Account account)
        {
            // The table name is read from the ORM entity attribute of the Folder type, so the
            // query follows whatever table the mapping names.
            string folderTable = ORMEntityAttribute.Of(typeof(Folder.Folder)).GetTableName(typeof(Folder.Folder));
            CompositeSelectStatement statement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(folderTable) { AllFields = true });
            CompositeSelectStatement.TableDefinition xrefTable = new CompositeSelectStatement.TableDefinition(FolderParentXref.GetTableName()) { AllFields = false };
            // A left join keeps folders with no parent links in the result; the joined link rows
            // let later joins match a folder through its child_folder_id.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, xrefTable, new AndWhereSet(
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", folderTable, "folder_id"), String.Format("{0}.{1}", FolderParentXref.GetTableName(), "folder_id"), QueryMatchType.Equals)
                    { FieldConverter = new KeyFieldConverter() })));
            // Administrators skip the permission join and filter entirely, so they get every
            // folder.
            if (!account.IsAdministrator())
            {
                // Permissions are taken from a view aliased "perms" and matched on the folder's
                // security_folder_id, so a folder uses the rights of the folder it takes its
                // security from, restricted to this account's rows.
                CompositeSelectStatement.TableDefinition securityTable = new CompositeSelectStatement.TableDefinition(FolderService.VIEW_GETFOLDERPERMS, "perms") { AllFields = false };
                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, securityTable, new AndWhereSet(
                    new FieldWhereCondition(folderTable + ".security_folder_id", QueryMatchType.EqualsToOtherField, "perms.folder_id"),
                    new FieldWhereCondition("perms.account_id", QueryMatchType.Equals, account.AccountID) { FieldConverter = new KeyFieldConverter() })));
                // The inner join alone keeps folders with any permission row; this condition
                // narrows them to rows where can_view is true.
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("perms.can_view", QueryMatchType.Equals, true));
            }
            return statement;
        }

        /// <summary>
        /// The folders the account may view that hold a registration with all the given element
        /// types, or have one in a folder below them; with a folderID only the folders in it.
        /// </summary>
        private static CompositeSelectStatement GetFolderWithElementRegistrationStatement(string folderID, ElementType[] attributes, Account account)
        {
            string folderTable = ORMEntityAttribute.Of(typeof(Folder.Folder)).GetTableName(typeof(Folder.Folder));
            string registrationTable = ORMEntityAttribute.Of(typeof(ElementRegistration)).GetTableName(typeof(ElementRegistration));
            // Builds on the permission query, so only folders the account can view are ever
            // returned.
            CompositeSelectStatement statement = GetFolderWithPermissionsStatement(folderID, account);
            string alias = "er";
            CompositeSelectStatement.TableDefinition registrations = new CompositeSelectStatement.TableDefinition(registrationTable, alias) { AllFields = false };
            // A registration matches a folder when it sits directly in it or in any folder listed
            // as that folder's child in the link table joined above.
            AndWhereSet joinConditions = new AndWhereSet(new OrWhereSet(
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", folderTable, "folder_id"), String.Format("{0}.{1}", alias, "entity_folder_id"), QueryMatchType.Equals)
                    { FieldConverter = new KeyFieldConverter() },
                new FieldToFieldWhereCondition(String.Format("{0}.{1}", FolderParentXref.GetTableName(), "child_folder_id"), String.Format("{0}.{1}", alias, "entity_folder_id"), QueryMatchType.Equals)
                    { FieldConverter = new KeyFieldConverter() }));
            // Every requested element type adds its flag column as an extra AND condition, so a
            // registration must have all of them; a null or empty array adds no filter.
            foreach (ElementType attribute in attributes ?? new ElementType[0])
            {
                joinConditions.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", alias, ElementRegistration.GetFieldTypeName(attribute)), QueryMatchType.Equals, true));
            }
            // An inner join, so folders without a matching registration drop out.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, registrations, joinConditions));
            // Without a folderID the query is not limited to a folder and spans every folder the
            // account can view.
            if (folderID != null)
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(String.Format("{0}.{1}", folderTable, "entity_folder_id"), QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() });
            }
            // Distinct is needed because a folder yields one joined row per matching registration
            // and per parent link row.
            statement.Distinct = true;
            return statement;
        }
        #endregion

        #region Type descriptions of steps
        /// <summary>
        /// The descriptions of the data; null when there is none.
        /// </summary>
        public static TypeDescription[] GetElementTypeDescription(DataDescription[] dataDescriptions)
        {
            // Returns null rather than an empty array for missing or empty input, unlike the other
            // builders here.
            if (dataDescriptions == null || dataDescriptions.Length == 0)
            {
                return null;
            }
            return dataDescriptions.Select(GetTypeDescription).ToArray();
        }

        /// <summary>
        /// One description per outcome, holding the data that outcome gives.
        /// </summary>
        public static ElementOutputTypeDescription[] GetElementOutputTypeDescriptions(OutcomeScenarioData[] outcomeScenarios)
        {
            // A null scenario array gives an empty result, and a scenario with no output data
            // gives an empty TypeDescriptions array, never null.
            return (outcomeScenarios ?? new OutcomeScenarioData[0]).Select(scenario => new ElementOutputTypeDescription
            {
                PathName = scenario.ExitPointName,
                TypeDescriptions = (scenario.OutputData ?? new DataDescription[0]).Select(GetTypeDescription).ToArray()
            }).ToArray();
        }

        /// <summary>
        /// The .NET type of the data; found tells whether it is a complex type (one with members
        /// of its own), which cannot be passed as a plain url parameter.
        /// </summary>
        public static Type GetTypeFromDataDescription(DataDescription dataDescription, out bool found)
        {
            // Null when the description has no usable native type; found is then false as well.
            Type type = GetNativeType(dataDescription);
            // Found is true only for a resolved type that IsComplex accepts, so an unknown type
            // counts as not complex.
            found = type != null && IsComplex(type);
            return type;
        }
        #endregion

        #region Integration
        public ElementRegistrationInfo[] GetElementRegisterationInfo(AbstractUserContext userContext, string folderId, ElementType[] attributes)
        {
            // Maps each registration from FetchConfigurations field by field into the lighter info
            // object; the userContext is not passed on to that fetch.
            return FetchConfigurations(folderId, attributes).Select(registration => new ElementRegistrationInfo
            {
                ComponentRegistrationId = registration.ComponentRegistrationId,
                Name = registration.EntityName,
                Description = registration.EntityDescription,
                FolderId = registration.EntityFolderID,
                BehaviorType = registration.BehaviorType,
                ServiceUrl = registration.ServiceUrl,
                ElementAttribute = registration.ElementAttribute
            }).ToArray();
        }

        public string GetElementInputTypeDescriptionString(AbstractUserContext userContext, string elementRegistrationID, RestContentType contentType)
        {
            // No integration model is passed, so the string holds only the input sample, without
            // credentials or an outputtype entry.
            return GetJsonOrXmlstring(GetElementInputTypeDescription(userContext, elementRegistrationID).TypeDescription, contentType);
        }

        public ElementOutputTypeDescription[] GetElementOutputTypeDescriptionString(AbstractUserContext userContext, string elementRegistrationID, RestContentType contentType)
        {
            // The descriptions are changed in place: each gets its serialized sample set before
            // the same array is returned.
            ElementOutputTypeDescription[] descriptions = GetElementOutputTypeDescription(userContext, elementRegistrationID);
            foreach (ElementOutputTypeDescription description in descriptions)
            {
                description.SerializedOutputString = GetJsonOrXmlstring(description.TypeDescriptions, contentType);
            }
            return descriptions;
        }

        public IntegrationSchemaStructure GetIntegrationSchemaStructures(AbstractUserContext userContext, string elementRegistrationID, IntegrationSchemaType schemaType)
        {
            // Missing input data is treated as no inputs, giving schemas for an empty parameter
            // list.
            ElementRegistration registration = GetInternal(userContext, elementRegistrationID, true);
            return GetIntegrationSchemaStructure(schemaType, registration.InputData ?? new DataDescription[0]);
        }

        /// <summary>
        /// The input sample of the element in the model's output type, with the model's
        /// credentials, and the schema of its inputs.
        /// </summary>
        public ElementRegistrationIntegrationStructure GetElementRegistrationIntegrationData(AbstractUserContext userContext, ElementRegistrationIntegrationModel registrationModel)
        {
            ElementRegistration registration = GetInternal(userContext, registrationModel.ElementRegistrationID, true);
            // The same inputs feed both the sample and the schema, so the two describe the same
            // parameters.
            DataDescription[] inputs = registration.InputData ?? new DataDescription[0];
            TypeDescription[] descriptions = inputs.Select(GetTypeDescription).ToArray();
            return new ElementRegistrationIntegrationStructure
            {
                XmlOrJsonSerializedString = GetIntegrationString(descriptions, registrationModel),
                SchemaStructure = GetIntegrationSchemaStructure(IsXml(registrationModel.OutputType) ? IntegrationSchemaType.Xsd : IntegrationSchemaType.Json, inputs)
            };
        }

        /// <summary>
        /// The request body for a call of the service method: the model's credentials and a
        /// sample of every parameter but the user context.
        /// </summary>
        public string GetServiceIntegrationData(AbstractUserContext userContext, ServiceIntegrationModel serviceIntegrationModel)
        {
            return GetIntegrationString(GetServiceMethodParameters(userContext, serviceIntegrationModel), serviceIntegrationModel);
        }

        /// <summary>
        /// A script posting the JSON body of GetServiceIntegrationData to the service method's
        /// REST address and handing the reply to a callback.
        /// </summary>
        public string GetServiceIntegrationDataForJavascript(AbstractUserContext userContext, ServiceIntegrationModel serviceIntegrationModel)
        {
            // The JSON body is built even when the model asks for XML output; only the outputtype
            // entry reflects that choice.
            JObject body = BuildJsonBody(GetServiceMethodParameters(userContext, serviceIntegrationModel), serviceIntegrationModel, serviceIntegrationModel.OutputType);
            StringBuilder script = new StringBuilder();
            // The body is embedded as a JavaScript object literal, which indented JSON already is,
            // then stringified again when sent.
            script.AppendLine("var data = " + body.ToString(Newtonsoft.Json.Formatting.Indented) + ";");
            script.AppendLine("var xhr = new XMLHttpRequest();");
            // Service and method names are inserted as they are, without escaping, into the
            // relative REST address.
            script.AppendLine(string.Format("xhr.open('POST', '/REST/{0}/{1}', true);", serviceIntegrationModel.ServiceName, serviceIntegrationModel.MethodName));
            script.AppendLine("xhr.setRequestHeader('Content-Type', 'application/json');");
            // The script calls a function named callback with the status and text, so the page
            // using it must define one.
            script.AppendLine("xhr.onload = function () { callback(xhr.status, xhr.responseText); };");
            script.AppendLine("xhr.send(JSON.stringify(data));");
            return script.ToString();
        }

        private static TypeDescription[] GetServiceMethodParameters(AbstractUserContext userContext, ServiceIntegrationModel model)
        {
            // The method is looked up under the caller's context, so its parameters are those
            // ServiceInformationService returns for that user.
            ServiceMethodInfo methodInfo = ServiceInformationService.Instance.GetMethodInfo(userContext, model.ServiceName, model.MethodName);
            // Parameters are sorted by Order to match the method signature; those whose type is or
            // derives from AbstractUserContext are dropped because the server supplies them. An
            // unresolved type is checked as object, which is not a user context, so it stays.
            return (methodInfo.MethodParameters ?? new MethodParameter[0])
                .OrderBy(p => p.Order)
                .Select(p => p.TypeInfo)
                .Where(t => !typeof(AbstractUserContext).IsAssignableFrom(GetNativeType(t.NodeInfo) ?? typeof(object)))
                .ToArray();
        }

        /// <summary>
        /// The sample of the inputs alone, in XML under the "Parameters" root or in JSON.
        /// </summary>
        public static string GetJsonOrXmlstring(TypeDescription[] typeDescriptions, RestContentType contentType)
        {
            // Null descriptions become an empty array, so the result is an empty "Parameters"
            // element or an empty JSON object.
            if (IsXml(contentType))
            {
                return BuildXmlBody(typeDescriptions ?? new TypeDescription[0], null, contentType).ToString();
            }
            return BuildJsonBody(typeDescriptions ?? new TypeDescription[0], null, contentType).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        private static string GetIntegrationString(TypeDescription[] typeDescriptions, IntegrationModel model)
        {
            // Unlike GetJsonOrXmlstring, this path expects a non-null array; callers pass ones
            // built from registration inputs or method parameters.
            if (IsXml(model.OutputType))
            {
                return BuildXmlBody(typeDescriptions, model, model.OutputType).ToString();
            }
            return BuildJsonBody(typeDescriptions, model, model.OutputType).ToString(Newtonsoft.Json.Formatting.Indented);
        }

        private static bool IsXml(RestContentType contentType)
        {
            // RawXml counts as XML here, so it gets the same "Parameters" body and XSD schema as
            // Xml.
            return contentType == RestContentType.Xml || contentType == RestContentType.RawXml;
        }

        /// <summary>
        /// The values the REST handler reads from the body to authenticate: none when the
        /// credentials go in the url or the caller is logged in.
        /// </summary>
        private static List<KeyValuePair<string, string>> GetCredentialValues(IntegrationModel model)
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            // With a null model or credentials in the url, not even the outputtype entry is added.
            if (model == null || model.AuthParamInUrl)
            {
                return values;
            }
            // A credential type not listed here adds no credential entry, but the outputtype entry
            // below is still added.
            switch (model.CredentialType)
            {
                case CredentialType.UserIdPwd:
                    values.Add(new KeyValuePair<string, string>("userid", model.UserID));
                    values.Add(new KeyValuePair<string, string>("password", model.Password));
                    break;
                case CredentialType.SessionId:
                    values.Add(new KeyValuePair<string, string>("sessionid", model.SessionId));
                    break;
                case CredentialType.NamedSession:
                    values.Add(new KeyValuePair<string, string>("sessionid", model.NamedSessionId));
                    break;
                case CredentialType.AuthId:
                    // The authid entry takes its value from SessionId, as the session id case
                    // does.
                    values.Add(new KeyValuePair<string, string>("authid", model.SessionId));
                    break;
                case CredentialType.Guest:
                    values.Add(new KeyValuePair<string, string>("guest", "true"));
                    break;
            }
            // Added after any credential, so its key follows them in the body; the value is the
            // enum member's name.
            values.Add(new KeyValuePair<string, string>("outputtype", model.OutputType.ToString()));
            return values;
        }
        #endregion

        #region Samples
        private static XElement BuildXmlBody(TypeDescription[] typeDescriptions, IntegrationModel model, RestContentType contentType)
        {
            // Credentials become the first children of the root, ahead of the parameter elements.
            XElement root = new XElement(PARAMETERS_ROOT);
            foreach (KeyValuePair<string, string> credential in GetCredentialValues(model))
            {
                // A null credential value becomes an empty element rather than a missing one.
                root.Add(new XElement(credential.Key, credential.Value ?? string.Empty));
            }
            foreach (TypeDescription description in typeDescriptions)
            {
                root.Add(GetXmlSample(description));
            }
            return root;
        }

        private static JObject BuildJsonBody(TypeDescription[] typeDescriptions, IntegrationModel model, RestContentType contentType)
        {
            JObject root = new JObject();
            foreach (KeyValuePair<string, string> credential in GetCredentialValues(model))
            {
                // A null credential value becomes a JSON null.
                root[credential.Key] = credential.Value;
            }
            foreach (TypeDescription description in typeDescriptions)
            {
                // Keys are node names, so a parameter named like a credential key, such as
                // "userid", replaces the credential set above; the XML body would keep both as
                // separate elements.
                root[description.NodeInfo.Name] = GetJsonSample(description);
            }
            return root;
        }

        /// <summary>
        /// A list holds two sample items, each named after its type.
        /// </summary>
        private static XElement GetXmlSample(TypeDescription description)
        {
            // Names are encoded to valid XML names, so a node called "Order Id" becomes
            // "Order_x0020_Id".
            XElement element = new XElement(XmlConvert.EncodeLocalName(description.NodeInfo.Name));
            if (description.NodeInfo.IsList)
            {
                // Item elements take their name from GetItemName, such as "string" when the native
                // type is string; the list element keeps the node's own name.
                string itemName = XmlConvert.EncodeLocalName(GetItemName(description));
                // Two items show that the element repeats; both are identical samples.
                for (int i = 0; i < 2; i++)
                {
                    element.Add(GetXmlItem(new XElement(itemName), description));
                }
                return element;
            }
            return GetXmlItem(element, description);
        }

        private static XElement GetXmlItem(XElement element, TypeDescription description)
        {
            if (description.IsComplexType)
            {
                foreach (TypeDescription child in description.ChildNodes ?? new TypeDescription[0])
                {
                    element.Add(GetXmlSample(child));
                }
            }
            else
            {
                // The invariant culture keeps numbers such as 1.5 from being written as "1,5"; a
                // null sample gives empty text.
                element.Value = Convert.ToString(GetSampleValue(description), CultureInfo.InvariantCulture) ?? string.Empty;
            }
            return element;
        }

        private static JToken GetJsonSample(TypeDescription description)
        {
            if (description.NodeInfo.IsList)
            {
                // Two identical items mirror the XML list sample.
                return new JArray(GetJsonItem(description), GetJsonItem(description));
            }
            return GetJsonItem(description);
        }

        private static JToken GetJsonItem(TypeDescription description)
        {
            if (!description.IsComplexType)
            {
                object value = GetSampleValue(description);
                // A null sample, from an unknown type or reference type, becomes a JSON null
                // rather than a missing key.
                return value == null ? JValue.CreateNull() : JToken.FromObject(value);
            }
            JObject item = new JObject();
            Type type = GetNativeType(description.NodeInfo);
            if (type != null)
            {
                // The type hint is written in the Name:#Namespace form, such as
                // "Order:#Shop.Model", and is left out when the type cannot be resolved.
                item["__type"] = string.Format("{0}:#{1}", type.Name, type.Namespace);
            }
            foreach (TypeDescription child in description.ChildNodes ?? new TypeDescription[0])
            {
                item[child.NodeInfo.Name] = GetJsonSample(child);
            }
            return item;
        }

        /// <summary>
        /// The configured default when there is one, else a readable value of the type.
        /// </summary>
        private static object GetSampleValue(TypeDescription description)
        {
            // A configured default wins even over the type-based sample, and its OutputValue is
            // used without any check against the type.
            if (description.DefaultValue != null)
            {
                return description.DefaultValue.OutputValue;
            }
            Type type = GetNativeType(description.NodeInfo);
            if (type == null)
            {
                return null;
            }
            // Nullable types are sampled as their underlying type, so int? gives 0 instead of
            // null.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string)) return "StringValue";
            if (type == typeof(char)) return '0';
            if (type == typeof(bool)) return false;
            // Date and time values are returned as XSD lexical strings, so the XML and JSON
            // samples show the same text; TimeSpan.Zero is written as "PT0S".
            if (type == typeof(DateTime)) return XmlConvert.ToString(DateTime.Today, XmlDateTimeSerializationMode.Unspecified);
            if (type == typeof(DateTimeOffset)) return XmlConvert.ToString(DateTimeOffset.MinValue);
            if (type == typeof(TimeSpan)) return XmlConvert.ToString(TimeSpan.Zero);
            if (type == typeof(Guid)) return Guid.Empty.ToString();
            // An enum sample is the first declared name; an enum with no members gives null.
            if (type.IsEnum)
            {
                string[] names = Enum.GetNames(type);
                return names.Length > 0 ? names[0] : null;
            }
            // Any other value type, such as int or decimal, gets its default, so 0.
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            // Reference types other than string, including arrays, have no sample value and give
            // null.
            return null;
        }

        private static string GetItemName(TypeDescription description)
        {
            Type type = GetNativeType(description.NodeInfo);
            if (type == null)
            {
                return description.NodeInfo.Name;
            }
            // String gets the lower-case name; other types use their short .NET name, such as
            // "Int32".
            return type == typeof(string) ? "string" : type.Name;
        }

        private static Type GetNativeType(DataDescription description)
        {
            // A null description, a type that is not a QuameVex, or one failing IsValidNativeType
            // all give null, which callers treat as an unknown type.
            QuameVex nativeType = description?.Type as QuameVex;
            return nativeType != null && nativeType.IsValidNativeType() ? (Type)nativeType : null;
        }
        #endregion

        #region Schemas
        /// <summary>
        /// A schema for each input, and one for all of them wrapped in the "Parameters" root.
        /// Raw types carry the plain sample text instead of a schema.
        /// </summary>
        public static IntegrationSchemaStructure GetIntegrationSchemaStructure(IntegrationSchemaType schemaType, DataDescription[] descriptions)
        {
            // A null description array gives no parameters and an empty wrapped schema.
            TypeDescription[] typeDescriptions = (descriptions ?? new DataDescription[0]).Select(GetTypeDescription).ToArray();
            IntegrationSchemaStructure structure = new IntegrationSchemaStructure();
            // Each parameter gets its own unwrapped schema built from a one-element array, which
            // is what the JSON sample branch of GetSchemaString relies on.
            structure.IntegrationParameters = typeDescriptions.Select(t => new IntegrationParameter
            {
                SchemaType = schemaType,
                SchemaForType = t.NodeInfo,
                SchemaString = GetSchemaString(schemaType, new TypeDescription[] { t }, false)
            }).ToArray();
            // The wrapped schema covers all parameters together under one root or object, matching
            // a full request body.
            structure.WrappedParameters = new IntegrationParameter
            {
                SchemaType = schemaType,
                SchemaString = GetSchemaString(schemaType, typeDescriptions, true)
            };
            return structure;
        }

        private static string GetSchemaString(IntegrationSchemaType schemaType, TypeDescription[] typeDescriptions, bool wrapped)
        {
            switch (schemaType)
            {
                case IntegrationSchemaType.Xsd:
                    return GetXsd(typeDescriptions, wrapped).ToString();
                case IntegrationSchemaType.Json:
                    return GetJsonSchema(typeDescriptions, wrapped).ToString(Newtonsoft.Json.Formatting.Indented);
                case IntegrationSchemaType.RawXml:
                    // Raw XML carries samples instead of a schema: the wrapped form is a bare
                    // "Parameters" body with no credentials, the unwrapped form the concatenated
                    // parameter samples.
                    return wrapped ? BuildXmlBody(typeDescriptions, null, RestContentType.Xml).ToString() : string.Concat(typeDescriptions.Select(t => GetXmlSample(t).ToString()));
                default:
                    // Any other schema type gives JSON samples; the unwrapped form uses only the
                    // first description, so it needs a non-empty array.
                    return wrapped ? BuildJsonBody(typeDescriptions, null, RestContentType.Json).ToString(Newtonsoft.Json.Formatting.Indented) : GetJsonSample(typeDescriptions[0]).ToString(Newtonsoft.Json.Formatting.Indented);
            }
        }

        private static XElement GetXsd(TypeDescription[] typeDescriptions, bool wrapped)
        {
            // Qualified element form means elements declared in the schema are expected in its
            // target namespace when validating.
            XElement schema = new XElement(xs + "schema", new XAttribute(XNamespace.Xmlns + "xs", xs.NamespaceName), new XAttribute("elementFormDefault", "qualified"));
            if (wrapped)
            {
                // The wrapped form declares a single "Parameters" element whose sequence holds the
                // parameters in their given order.
                schema.Add(new XElement(xs + "element", new XAttribute("name", PARAMETERS_ROOT),
                    new XElement(xs + "complexType", new XElement(xs + "sequence", typeDescriptions.Select(GetXsdElement)))));
            }
            else
            {
                // Unwrapped, each parameter is a top-level element declaration.
                schema.Add(typeDescriptions.Select(GetXsdElement));
            }
            return schema;
        }

        private static XElement GetXsdElement(TypeDescription description)
        {
            XElement element = new XElement(xs + "element", new XAttribute("name", XmlConvert.EncodeLocalName(description.NodeInfo.Name)));
            XElement item = element;
            // A list becomes an element whose sequence allows any number of item elements, zero
            // included; the list element itself has no minOccurs and so is required by XSD's
            // default of one.
            if (description.NodeInfo.IsList)
            {
                item = new XElement(xs + "element", new XAttribute("name", XmlConvert.EncodeLocalName(GetItemName(description))),
                    new XAttribute("minOccurs", 0), new XAttribute("maxOccurs", "unbounded"));
                element.Add(new XElement(xs + "complexType", new XElement(xs + "sequence", item)));
            }
            else
            {
                // A single value may be left out of the document.
                element.Add(new XAttribute("minOccurs", 0));
            }
            // The type or nested structure goes on the item for lists and on the element itself
            // otherwise, since item and element are the same object then.
            if (description.IsComplexType)
            {
                item.Add(new XElement(xs + "complexType", new XElement(xs + "sequence", (description.ChildNodes ?? new TypeDescription[0]).Select(GetXsdElement))));
            }
            else
            {
                // The "xs:" prefix matches the prefix GetXsd binds, so the attribute resolves only
                // inside that schema.
                item.Add(new XAttribute("type", "xs:" + GetXsdTypeName(GetNativeType(description.NodeInfo))));
            }
            return element;
        }

        private static string GetXsdTypeName(Type type)
        {
            if (type == null) return "anyType";
            // Nullable types map like their underlying type, so int? is "int"; optionality comes
            // from minOccurs, not the type name.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Enums, char and Guid have no closer XSD type and are described as strings.
            if (type.IsEnum || type == typeof(string) || type == typeof(char) || type == typeof(Guid)) return "string";
            if (type == typeof(bool)) return "boolean";
            if (type == typeof(DateTime) || type == typeof(DateTimeOffset)) return "dateTime";
            if (type == typeof(TimeSpan)) return "duration";
            // Checked before the type code switch, which would not match an array.
            if (type == typeof(byte[])) return "base64Binary";
            switch (Type.GetTypeCode(type))
            {
                // XSD's byte is signed, so .NET Byte maps to unsignedByte and SByte to byte.
                case TypeCode.Byte: return "unsignedByte";
                case TypeCode.SByte: return "byte";
                case TypeCode.Int16: return "short";
                case TypeCode.UInt16: return "unsignedShort";
                case TypeCode.Int32: return "int";
                case TypeCode.UInt32: return "unsignedInt";
                case TypeCode.Int64: return "long";
                case TypeCode.UInt64: return "unsignedLong";
                case TypeCode.Single: return "float";
                case TypeCode.Double: return "double";
                case TypeCode.Decimal: return "decimal";
            }
            return "anyType";
        }

        private static JObject GetJsonSchema(TypeDescription[] typeDescriptions, bool wrapped)
        {
            // A single unwrapped parameter gets its own node as the schema root, so a list
            // parameter's schema is an array schema.
            if (!wrapped && typeDescriptions.Length == 1)
            {
                JObject single = GetJsonSchemaNode(typeDescriptions[0]);
                // The $schema keyword names the JSON Schema draft 4 meta-schema that these nodes
                // follow.
                single["$schema"] = "http://json-schema.org/draft-04/schema#";
                return single;
            }
            // Wrapped, or when more than one description is given, parameters become properties of
            // one object keyed by node name, as in BuildJsonBody.
            JObject properties = new JObject();
            foreach (TypeDescription description in typeDescriptions)
            {
                properties[description.NodeInfo.Name] = GetJsonSchemaNode(description);
            }
            return new JObject
            {
                ["$schema"] = "http://json-schema.org/draft-04/schema#",
                ["type"] = "object",
                ["properties"] = properties
            };
        }

        private static JObject GetJsonSchemaNode(TypeDescription description)
        {
            JObject node;
            if (description.IsComplexType)
            {
                JObject properties = new JObject();
                foreach (TypeDescription child in description.ChildNodes ?? new TypeDescription[0])
                {
                    properties[child.NodeInfo.Name] = GetJsonSchemaNode(child);
                }
                node = new JObject { ["type"] = "object", ["properties"] = properties };
            }
            else
            {
                node = GetJsonSchemaSimpleNode(GetNativeType(description.NodeInfo));
            }
            // A list wraps the item schema built above as the items of an array schema.
            if (description.NodeInfo.IsList)
            {
                return new JObject { ["type"] = "array", ["items"] = node };
            }
            return node;
        }

        private static JObject GetJsonSchemaSimpleNode(Type type)
        {
            // An unknown type gives an empty schema, which accepts any value.
            if (type == null) return new JObject();
            // Reference types and Nullable value types may be null; plain value types may not, so
            // int gives "integer" and int? gives ["integer","null"].
            bool nullable = !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            string jsonType = "string";
            JObject node = new JObject();
            if (type == typeof(bool))
            {
                jsonType = "boolean";
            }
            else if (type.IsEnum)
            {
                // Enums keep the "string" type and list their names, matching the name written in
                // the samples.
                node["enum"] = new JArray(Enum.GetNames(type));
            }
            else if (type == typeof(DateTime) || type == typeof(DateTimeOffset))
            {
                node["format"] = "date-time";
            }
            else
            {
                switch (Type.GetTypeCode(type))
                {
                    case TypeCode.Byte:
                    case TypeCode.SByte:
                    case TypeCode.Int16:
                    case TypeCode.UInt16:
                    case TypeCode.Int32:
                    case TypeCode.UInt32:
                    case TypeCode.Int64:
                    case TypeCode.UInt64:
                        jsonType = "integer";
                        break;
                    case TypeCode.Single:
                    case TypeCode.Double:
                    case TypeCode.Decimal:
                        jsonType = "number";
                        break;
                }
            }
            // Nullable types get a type array, so string gives ["string","null"]; others get the
            // single type name.
            node["type"] = nullable ? (JToken)new JArray(jsonType, "null") : jsonType;
            return node;
        }
        #endregion
    }
}
