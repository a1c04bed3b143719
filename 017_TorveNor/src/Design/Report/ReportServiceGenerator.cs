/*
 * Turns a stored report definition into generated code. ReGenerateCode loads the definition by
 * registration id and builds or updates a defined data structure with one member per report
 * column. When a run API is requested, it renders a service class from a template and places it as
 * "{registrationId}.cs" in one shared code bucket, then compiles. CreateReportMethod gives the
 * template the method signature, the column-to-property mapping and the runtime-editable filter
 * arguments, and GetUniqueName keeps names distinct within each call. ReportUpdated chooses
 * between regenerating and removing that file, and ReportRemoved deletes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report
{
    public class ReportServiceGenerator
    {
        public const string DEFAULT_NAMESPACE = "Decisions.Generated.Reports";

        public const string DEFAULT_REPORT_SERVICE_INTERFACE_NAME = "IReportRunService";

        public const string DEFAULT_REPORT_SERVICE_NAME = "ReportRunService";
        /// <summary>
        /// Name of the single code bucket that holds every report's generated file; GetCodeFileName
        /// keys each file by registration id.
        /// </summary>
        public const string CODE_BUCKET_NAME = "GeneratedReportsServices";
        public const string DEFAULT_DATATYPE_NAMESPACE = "Report.Types";

        private static Log log = new Log("Reports");

        /// <summary>
        /// Assemblies every generated bucket references; ReGenerateCode also compares filter
        /// assemblies against this list case-insensitively so these names are not added a second
        /// time.
        /// </summary>
        private static string[] DotNetReferences = new string[] {
            "mscorlib.dll",
            "System.dll",
            "System.Core.dll",
            "System.ServiceModel.dll",
            "TorveNor.dll",
        };

        /// <summary>
        /// Updates the report definition if it has neccessary flags set to generate or enable snapshot of the report
        /// </summary>
        /// <param name="report"></param>
        /// <param name="elementRegistrationId"></param>
        public static void ReportUpdated(ReportDefinition report, string elementRegistrationId)
        {
            // Both arguments are required; a whitespace-only registration id is rejected just like
            // null.
            if (report == null)
                throw new ArgumentNullException(nameof(report));
            if (string.IsNullOrWhiteSpace(elementRegistrationId))
                throw new ArgumentNullException(nameof(elementRegistrationId));

            log.Debug("updating [reports to generate] list");

            // Regeneration happens only when one of the three output flags is set and the
            // definition is marked as structurally changed; a flagged report with
            // NeedUpdateStructure false is left untouched.
            if (report.GenerateRunApi || report.GenerateRunStep || report.EnableSnapshot)
            {
                if (report.NeedUpdateStructure)
                {
                    log.Debug("ReportRunService regeneration is needed. Regenerating...");
                    ReGenerateCode(elementRegistrationId);
                }
            }
            else if (!report.GenerateRunApi)
            {
                // Reached when no output flag is set: the report's generated file is dropped from
                // the shared bucket so its API stops being part of it.
                log.Debug("removing api {0} from report service", elementRegistrationId);
                CodeBucketService.Instance.RemoveCodeBucketCodeFiles(
                    UserContextHolder.GetCurrent(),
                    CODE_BUCKET_NAME,
                    new[] { GetCodeFileName(elementRegistrationId) }
                );
            }

            // Cleared after either branch completes; if ReGenerateCode throws, the flag stays set
            // and the next update tries again.
            report.NeedUpdateStructure = false;
        }

        /// <summary>
        /// Example: registration id "abc" gives "abc.cs"; ReGenerateCode builds the same name
        /// inline for the file it adds.
        /// </summary>
        private static string GetCodeFileName(string elementRegistrationId) =>  $"{elementRegistrationId}.cs";

        public static void ReGenerateCode(string registrationId)
        {
            // Structure lookups and saves run under a system context, while bucket updates and the
            // notification use the current user's context.
            var userContext = new SystemUserContext();
            var elementRegistration = ConfigurationStorageService.GetInternal(userContext, registrationId, false);
            // A missing registration, or one that yields no definition, throws
            // InvalidOperationException.
            var report = elementRegistration?.CreateObject<ReportDefinition>() ??
                         throw new InvalidOperationException("Could not find report definition.");

            // Folder-aware reports get an extra _folderId argument in the generated method and a
            // folder flag in the template.
            bool isFolder = elementRegistration.ElementAttribute != null && elementRegistration.ElementAttribute.Contains(ElementType.FolderAwareReport);
            // Registrations flagged invalid are skipped silently, before any data structure or
            // bucket is touched.
            if (elementRegistration.ElementAttribute != null && elementRegistration.ElementAttribute.Contains(ElementType.IsInvalid))
                return;

            // try to retrieve datastructure
            AbstractDataType dt = DataStructureService.Instance.GetDataStructureByNamespaceAndName(userContext, report.ReportNamespace, report.GeneratedDataTypeName);
            // An existing type under the report's namespace and name must be a defined data
            // structure; any other kind stops generation instead of being overwritten.
            if (dt != null && dt is not DefinedDataStructure)
                throw new InvalidOperationException($"Type '{report.ReportNamespace}.{report.GeneratedDataTypeName}' is not a defined data structure.");

            var reportDataFolderId =
                FolderService.Instance.GetSystemFolderID(userContext, TorveNor.ServiceLayer.Services.Folder.SystemFolder.DataStructures);

            // The namespace becomes a folder path under the data-structures system folder, e.g.
            // "Sales.Monthly" becomes "Sales/Monthly", and the resulting folder id is used for a
            // new structure.
            reportDataFolderId = FolderService.CreateSubPath(new SystemUserContext(), reportDataFolderId, report.ReportNamespace.Replace(".", "/"), typeof(DataStructuresFolder).FullName);

            DefinedDataStructure aDataType;
            // Reusing an existing structure keeps it but turns off its entity-service generation,
            // matching the settings given to a newly created one.
            if (dt is DefinedDataStructure structure)
            {
                aDataType = structure;
                aDataType.GenerateEntityServiceFor = false;
                aDataType.CanChangeServiceGeneration = false;
            }
            else
            {
                // Here dt is null, because any other non-structure type threw above, so a new
                // structure is created in the report's namespace folder.
                aDataType = dt as DefinedDataStructure ?? new DefinedDataStructure
                {
                    EntityFolderID = reportDataFolderId,
                    EntityName = report.GeneratedDataTypeName,
                    DataTypeName = report.GeneratedDataTypeName,
                    DataTypeNameSpace = report.ReportNamespace,
                    GenerateEntityServiceFor = false,
                    CanChangeServiceGeneration = false
                };
            }

            // Snapshots need the structure stored in the database and derived from
            // BaseReportSnapshot; without snapshots these properties keep whatever values they
            // had.
            if (report.EnableSnapshot)
            {
                aDataType.SuperClass = typeof(BaseReportSnapshot).FullName;
                aDataType.StorageOption = StorageOption.DatabaseStored;
            }

            List<DefinedDataTypeDataMember> dataMembers = new List<DefinedDataTypeDataMember>();

            // want to dedupe the results as much as possibl
            List<ReportCodeResultFieldMapping> mappings = new List<ReportCodeResultFieldMapping>();

            List<string> dependentReferences = new List<string>();
            // Shared across all columns so two columns with the same field name get distinct
            // property names, e.g. "Total" and "Total1".
            HashSet<string> memberNames = new HashSet<string>();
            foreach (ReportColumn reportColumn in report.Columns)
            {
                // Array field types become list members of their element type, e.g. an Int32[]
                // column gives IsList true and RelatedToDataType System.Int32; the attribute keeps
                // the original field name as a quoted string literal, since the property name may
                // carry a numeric suffix.
                DefinedDataTypeDataMember member = new DefinedDataTypeDataMember
                {
                    RelationshipName = GetUniqueName(reportColumn.FieldData.Name, memberNames),
                    IsList = reportColumn.FieldData.DataType.IsArray,
                    RelatedToDataType = reportColumn.FieldData.DataType.IsArray ? reportColumn.FieldData.DataType.GetElementType().FullName : reportColumn.FieldData.DataType.FullName,
                    CustomAttributes = new[]
                    {
                        new CustomAttributeDefinition(typeof(ReportFieldInfoAttribute).FullName!, new[]{$"\"{reportColumn.FieldData.Name}\""}),
                    }
                };

                dataMembers.Add(member);

                string dataTypeName = member.RelatedToDataType;
                // Unwrap nullable types for the mapping metadata
                if (!string.IsNullOrEmpty(member.RelatedToDataType) && member.RelatedToDataType.StartsWith("System.Nullable`1"))
                {
                    // "unwrap" the data type.
                    Type nullableType = TypeUtilities.FindTypeByFullName(member.RelatedToDataType);
                    if (nullableType != null)
                        dataTypeName = TypeUtilities.GetFullTypeName(nullableType);
                }

                // Pairs the report field name with the possibly suffixed property name and
                // restores the array marker, so an Int32[] column maps with DataType
                // "System.Int32[]".
                mappings.Add(new ReportCodeResultFieldMapping
                {
                    DataType = member.IsList ? dataTypeName + "[]" : dataTypeName,
                    FieldName = reportColumn.FieldData.Name,
                    PropertyName = member.RelationshipName,
                });
            }
            
            // Replaces the whole member list, so columns removed from the report disappear from
            // the structure.
            aDataType.Children = dataMembers.ToArray();

            // Drops this report's previous generated file before the structure is saved, so the
            // compile that follows runs without that old code.
            CodeBucketHelper.RemoveCodeBucketWithId(CODE_BUCKET_NAME, registrationId);
            // Adds the structure the first time and updates it afterwards, looked up by its full
            // type name.
            if (DataStructureService.GetDataStructureByName(aDataType.DataTypeFullName) == null)
                DataStructureService.Instance.AddDataStructure(userContext, aDataType);
            else
                DataStructureService.Instance.UpdateDataStructure(userContext, aDataType);

            CodeBucketHelper.BuildAndCompileAllCodeBuckets();

            // Collects the file names of assemblies that define filter types, skipping base
            // references and duplicates case-insensitively, e.g. two filters from the same extra
            // assembly add its file name once.
            foreach (IReportFilter reportFilter in report.Filters)
            {
                Assembly assembly = reportFilter.GetType().Assembly;
                string assemblyFileName = System.IO.Path.GetFileName(assembly.Location);
                if (!DotNetReferences.Any(s => string.Compare(s, assemblyFileName, StringComparison.OrdinalIgnoreCase) == 0) &&
                    !dependentReferences.Any(s => string.Compare(s, assemblyFileName, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    dependentReferences.Add(assemblyFileName);
                }
            }
            
            // Without a run API only the data structure is produced; with one, the service file is
            // built and merged into the shared bucket.
            if (report.GenerateRunApi)
            {
                CodeBucketHelper.CheckNameReserved(registrationId, report.GeneratedServiceName, report.GeneratedReportApiName);
                CodeBucketHelper.EnsureSharedService(report.GeneratedServiceName);
                
                ReportCodeMethodDefinition runMethod =
                    CreateReportMethod(report, registrationId, aDataType.DataTypeFullName, mappings.ToArray(), isFolder);

                // The template gets the structure's namespace as its only import, plus the paging
                // and folder flags that also shaped the method arguments.
                string codeCode = GetReportRunServiceCode(
                    report.GeneratedServiceName,
                    runMethod,
                    new[]
                    {
                        aDataType.DataTypeNameSpace,
                    },
                    report.UsePaging,
                    isFolder);
                // The file name matches GetCodeFileName, so ReportUpdated and ReportRemoved can
                // later delete it; the file is tagged with the element-registration type and this
                // id.
                var fileData = new CodeFileData($"{registrationId}.cs",
                    Encoding.UTF8.GetBytes(codeCode), 
                    typeof(ElementRegistration).FullName,
                    registrationId);

                // Base references come first, then one name reference per filter assembly
                // collected above.
                var references = new List<AbstractAssemblyReference>();
                references.AddRange(GetBucketReferences());
                foreach (var reference in dependentReferences)
                {
                    references.Add(new AssemblyNameReference(reference));
                }
                
                // Merge mode is used because the bucket is shared by all reports; this report's
                // entry is removed first so the merge adds it fresh.
                CodeBucketHelper.RemoveCodeBucketWithId(CODE_BUCKET_NAME, registrationId);
                CodeBucketService.Instance.AddOrUpdateCodeBucket(
                    UserContextHolder.GetCurrent(),
                    CODE_BUCKET_NAME,
                    new[] { fileData },
                    references.ToArray(), 
                    BucketUpdateType.Merge);

                CodeBucketHelper.BuildAndCompileAllCodeBuckets();

                // The notification goes only to a current user that has an account, and links to
                // "/API/" followed by the cleaned service name.
                Account account = UserContextHolder.GetCurrent().GetAccount();
                if (account != null)
                {
                    string reportUrl =
                        ServiceLayer.Services.Portal.PortalHelper.MakePortalUrl(
                            string.Format("/API/{0}", report.GeneratedServiceName.StripInvalidCharactersFromLanguageName()));
                    NotificationMessage message = new NotificationMessage("Report Service Generated", reportUrl);
                    message.ActionEntities = new[] { new EntityReportAction(typeof(ReportServiceGenerateNotification), report.RegistrationID) };
                    NotificationService.Instance.SendNotificationToAccount(
                        UserContextHolder.GetCurrent(), account.AccountID, UserIdentifierType.AccountID,
                        NotificationCommunicationType.PopUp, message);
                }
            }
            else if (aDataType.GenerateDataType)
            {
                // Reached when no run API is requested but the structure is marked as generating a
                // data type, so the buckets are compiled again.
                CodeBucketHelper.BuildAndCompileAllCodeBuckets();
            }
        }

        /// <summary>
        /// Wraps each base assembly name in a name reference and returns them as an array for the
        /// bucket.
        /// </summary>
        private static AbstractAssemblyReference[] GetBucketReferences()
        {
            HashSet<AbstractAssemblyReference> set = new HashSet<AbstractAssemblyReference>();

            foreach (string dotNetReference in DotNetReferences)
                set.Add(new AssemblyNameReference(dotNetReference));

            return set.ToArray();
        }


        /// <summary>
        /// Builds the description the template turns into the run method, which returns a list of
        /// the report structure. Its arguments are, in order: the user context, one argument per
        /// eligible property of each runtime-editable filter, _limitRows, then _pageIndex when
        /// paging and _folderId when folder-aware.
        /// </summary>
        private static ReportCodeMethodDefinition CreateReportMethod(ReportDefinition report, string registrationId,
            string dataTypeFullName, ReportCodeResultFieldMapping[] mappings, bool folderAware)
        {
            // Names are unique only within one method; _userContext is reserved first, so a filter
            // property named "_userContext" becomes "_userContext1".
            HashSet<string> names = new HashSet<string>();

            List<DataDeclaration> arguments = new List<DataDeclaration>();

            // user context.
            arguments.Add(new DataDeclaration()
            {
                DataType = typeof(AbstractUserContext).FullName,
                Name = GetUniqueName("_userContext", names),
            });


            List<CodeFilter> filters = new List<CodeFilter>();

            log.Debug("generating arguments for runtime-editable filters");
            foreach (IReportFilter runtimeFilter in report.RuntimeEditable)
            {
                CodeFilter filter = new CodeFilter();

                filter.DataType = StringUtils.GetCSharpTypeName(runtimeFilter.GetType());
                filter.FilterId = report.ReportFilters.GetFilterID(runtimeFilter);
                // A runtime-editable filter that has no id in ReportFilters stops generation with
                // a logged exception.
                if (filter.FilterId == null)
                    throw new LoggedException(
                        $"runtime-editable filter '{runtimeFilter}' is not in ReportFilters collection");

                List<CodeFilterProperty> properties = new List<CodeFilterProperty>();
                ORM<NativeDataType> nativeTypeOrm = new ORM<NativeDataType>();
                foreach (DataMemberAccessor dm in GetRuntimeEditableProperties(runtimeFilter.GetType()))
                {
                    // Only properties whose type exists as a native data type become arguments;
                    // all others are skipped silently.
                    if (!nativeTypeOrm.Exists(dm.DataType.FullName, false, false))
                        continue;
                    if (dm.CanWrite)
                    {
                        // Array properties become list arguments of the element type, while the
                        // filter property below keeps the array type name.
                        DataDeclaration dataDeclaration = new DataDeclaration()
                        {
                            DataType = dm.DataType.IsArray
                                ? StringUtils.GetCSharpTypeName(dm.DataType.GetElementType())
                                : StringUtils.GetCSharpTypeName(dm.DataType),
                            Name = GetUniqueName(dm.Name, names),
                            IsList = dm.DataType.IsArray
                        };

                        arguments.Add(dataDeclaration);

                        // PropertyName keeps the filter's own property name and ArgumentName the
                        // possibly suffixed argument name, which ties each argument to the
                        // property it sets.
                        properties.Add(
                            new CodeFilterProperty
                            {
                                PropertyName = dm.Name,
                                DataType = StringUtils.GetCSharpTypeName(dm.DataType),
                                ArgumentName = dataDeclaration.Name
                            }
                        );
                    }
                }

                filter.Properties = properties.ToArray();

                filters.Add(filter);
            }

            // Declared as nullable so the generated method can be called without a row limit.
            arguments.Add(new DataDeclaration()
            {
                DataType = "int?",
                Name = "_limitRows",
            });

            if (report.UsePaging)
                arguments.Add(new DataDeclaration()
                {
                    DataType = "int",
                    Name = "_pageIndex",
                });

            if (folderAware)
                arguments.Add(new DataDeclaration()
                {
                    DataType = "string",
                    Name = "_folderId"
                });

            // The API name is cleaned of invalid characters, and a null mapping array becomes
            // empty.
            return new ReportCodeMethodDefinition()
            {
                Name = report.GeneratedReportApiName.StripInvalidCharactersFromLanguageName(),
                Return = new DataDeclaration()
                {
                    DataType = dataTypeFullName,
                    IsList = true,
                },
                RegistrationID = registrationId,
                Arguments = arguments.ToArray(),
                ResultMapping = mappings ?? new ReportCodeResultFieldMapping[0],
                Filters = filters.ToArray()
            };
        }

        /// <summary>
        /// Removes the file named after the report id; when the shared bucket does not exist, there
        /// is nothing to remove and the call returns.
        /// </summary>
        public static void ReportRemoved(string reportId)
        {
            var fileName = GetCodeFileName(reportId);
            // make sure that there isn't a null pointer here in case the code bucket doesn't exist
            if (CodeBucketService.Instance.GetCodeBucket(UserContextHolder.GetCurrent(), CODE_BUCKET_NAME) == null)
                return;
            
            log.Debug("removing api {0}", reportId);
            CodeBucketService.Instance.RemoveCodeBucketCodeFiles(UserContextHolder.GetCurrent(), CODE_BUCKET_NAME,
                new[] { fileName });
        }

        /// <summary>
        /// Lazily yields the writable members of a filter type whose type the data-structure
        /// service knows, skipping any marked PropertyHidden or NoRuntimeEditable; unknown types
        /// are logged at debug level with duplicate filtering.
        /// </summary>
        public static IEnumerable<DataMemberAccessor> GetRuntimeEditableProperties(Type filterType)
        {
            DataMemberAccessor[] properties = DataUtilities.GetDataMemberAccessorsForClass(filterType);
            foreach (DataMemberAccessor dataMemberAccessor in properties)
            {
                if (DataStructureService.Instance.GetDecisionsTypeByFullName(UserContextHolder.GetCurrent(),
                        dataMemberAccessor.DataType.FullName) == null)
                {
                    log.LogDebugFilteredForDuplicates(null, $"type '{dataMemberAccessor.DataType.FullName}' is not a decisions type");
                    continue;
                }

                if (dataMemberAccessor.CanWrite &&
                    dataMemberAccessor.GetCustomAttributes(typeof(Properties.PropertyHiddenAttribute), false).Length ==
                    0 &&
                    dataMemberAccessor
                        .GetCustomAttributes(typeof(Service.Attributes.NoRuntimeEditableAttribute), false).Length == 0)
                    yield return dataMemberAccessor;
            }
        }

        /// <summary>
        /// The context keys must match the names the embedded ReportRunService template reads; a
        /// null namespace list becomes an empty one.
        /// </summary>
        private static string GetReportRunServiceCode(string serviceName, ReportCodeMethodDefinition method,
            string[] importedNamespaces, bool paging, bool folderAware)
        {
            NVelocity.VelocityContext context = new NVelocity.VelocityContext();
            context.Put("ServiceName", serviceName);
            context.Put("method", method);
            context.Put("importedNamespaces", importedNamespaces ?? new string[0]);
            context.Put("paging", paging);
            context.Put("folderAware", folderAware);
            return TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Design.Report.Template.ReportRunService.vm");
        }

        /// <summary>
        /// Appends the smallest counter that makes the name new and records it, e.g. with "Id" and
        /// "Id1" taken, "Id" returns "Id2"; null or empty names throw.
        /// </summary>
        private static string GetUniqueName(string name, HashSet<string> names)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("name cannot be null nor empty", nameof(name));
            }

            int suffix = 0;
            string uniqueName = name;
            while (names.Contains(uniqueName))
            {
                suffix++;
                uniqueName = name + suffix.ToString();
            }

            names.Add(uniqueName);
            return uniqueName;
        }
    }

}
