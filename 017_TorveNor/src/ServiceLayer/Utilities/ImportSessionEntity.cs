/*
 * Represents one exported item of an import session: ImportSessionEntity combines the item's
 * export description with its validation issues and derives from them the flags, a display name,
 * an instruction text and an HTML summary. Setting Issues runs UpdateProperties, which recomputes
 * HasIssues, then HasNotResolvedIssues, then the instruction, so the instruction always sees the
 * freshly computed flags. RemovedSessionEntity changes only how the instruction is worded, for
 * items removed from the repository. The two fetchers register themselves by type with
 * PlatformEntityFetcher and turn an id of the form session_entity back into an entity taken from
 * ImportExportSteps.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    [Writable]
    public class ImportSessionEntity : IPlatformEntity
    {
        public ImportSessionEntity(){ }

        public ImportSessionEntity(string sessionId, ExportDescriptionInfo exportDescription, ImportValidationIssue[] issues)
        {
            // The description field is assigned first because the id built below reads it through
            // DescriptionInfo; exportDescription and its ExportDescription must be non-null or
            // that line throws.
            exportExportDescriptionInfo = exportDescription;
            // Assigning through the property rather than the field runs UpdateProperties, so the
            // flags and instruction are already filled in when construction finishes.
            Issues = issues;
            // With sessionId "s1" and description Id "42" the id becomes "s1_42"; with a null or
            // empty sessionId it is just "42".
            ImportEntityId = string.IsNullOrEmpty(sessionId)
                ? DescriptionInfo.ExportDescription.Id
                : string.Format("{0}_{1}", sessionId, DescriptionInfo.ExportDescription.Id);
        }

        private bool isUpToDate;
        /// <summary>
        /// Shared backing field for DescriptionInfo, Name and ShortTypeName; while it is null both
        /// name properties return empty strings.
        /// </summary>
        private ExportDescriptionInfo exportExportDescriptionInfo;
        /// <summary>
        /// Only replacing the whole array recomputes the derived flags and instruction; changing an
        /// element in place, such as setting an issue's ErrorResolution, does not, so
        /// UpdateProperties has to be called afterwards.
        /// </summary>
        [DataMember]
        [WritableValue]
        public ImportValidationIssue[] Issues
        {
            get
            {
                return issues;
            }
            set
            {
                issues = value;
                UpdateProperties();
            }
        }

        private ImportValidationIssue[] issues;
        private bool hasIssues;
        [WritableValue]
        [DataMember]
        public bool HasIssues
        {
            get
            {
                return hasIssues;
            }
            set { hasIssues = value; }
        }

        private bool hasNotResolvedIssues;
        [WritableValue]
        [DataMember]
        public bool HasNotResolvedIssues
        {
            get
            {
                return hasNotResolvedIssues;
            }
            set { hasNotResolvedIssues = value; }
        }

        private SkipImportResolution skipResolution;
        /// <summary>
        /// A non-null resolution marks the entity skipped and null clears the mark; the cached
        /// instruction is not refreshed here.
        /// </summary>
        [WritableValue]
        public SkipImportResolution SkipResolution
        {
            get
            {
                return skipResolution;
            }
            set
            {
                skipResolution = value;
                IsSkipped = skipResolution != null;
            }
        }

        /// <summary>
        /// Falls back to TypeName_Id when the description has no name, e.g. TypeName "Report" and
        /// Id "7" give "Report_7"; the empty setter ignores any assigned value.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string Name
        {
            get
            {
                if (exportExportDescriptionInfo == null)
                {
                    return "";
                }
                return string.IsNullOrEmpty(exportExportDescriptionInfo.ExportDescription.Name) 
                    ? $"{exportExportDescriptionInfo.ExportDescription.TypeName}_{exportExportDescriptionInfo.ExportDescription.Id}" 
                    : exportExportDescriptionInfo.ExportDescription.Name;
            }
            set { }
        }

        /// <summary>
        /// Falls back to the full TypeName when the description has no short type name; the setter
        /// ignores assigned values.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string ShortTypeName
        {
            get
            {
                if (exportExportDescriptionInfo != null)
                {
                    return string.IsNullOrEmpty(exportExportDescriptionInfo.ExportDescription.ShortTypeName) ?
                        exportExportDescriptionInfo.ExportDescription.TypeName
                        : exportExportDescriptionInfo.ExportDescription.ShortTypeName;
                }

                return "";
            }
            set { }
        }

        /// <summary>
        /// Checks in priority order: skipped, then no issues, then any unresolved issue, and only
        /// then lists the resolutions; e.g. two issues resolved with IgnoreImportResolution and
        /// KeepLocalVersionResolution give "Ignore Issue and Import, Keep Local Version".
        /// </summary>
        virtual protected string GetInstruction()
        {
            if (IsSkipped)
            {
                return "Exclude From Import";
            }

            if (!HasIssues)
            {
                return "Import";
            }

            if (HasNotResolvedIssues)
            {
                return "Resolve Issues";
            }

            // Reached only when HasNotResolvedIssues is false, so while the flags are current each
            // issue has a non-null ErrorResolution.
            return string.Join(", ", Issues.Select(iss => iss.ErrorResolution.GetResolutionDescription()).ToArray());
        }

        private string instruction;
        private bool isSkipped;

        /// <summary>
        /// Computed on first read and then cached: a null or empty value is replaced by
        /// GetInstruction, while any non-empty value, including one assigned from outside, is kept
        /// until UpdateProperties overwrites it.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string Insrtuction
        {
            get
            {
                if (string.IsNullOrEmpty(instruction))
                {
                    instruction = GetInstruction();
                }
                return instruction;
            }
            set { instruction = value; }
        }

        /// <summary>
        /// Set through SkipResolution or directly; GetInstruction checks it before any issue state.
        /// </summary>
        [WritableValue]
        [DataMember]
        public bool IsSkipped
        {
            get
            {
                
                return isSkipped;
            }
            set
            {
                isSkipped = value;
            }
        }

        [WritableValue]
        [DataMember]
        public ExportDescriptionInfo DescriptionInfo
        {
            get
            {
                return exportExportDescriptionInfo;
            }
            set { exportExportDescriptionInfo = value; }
        }

        /// <summary>
        /// HasNotResolvedIssues is true only when there is at least one issue and at least one
        /// issue has no ErrorResolution.
        /// </summary>
        public void UpdateProperties()
        {
            HasIssues = !ArrayUtilities.IsEmpty(Issues);

            HasNotResolvedIssues = !ArrayUtilities.IsEmpty(Issues) && Issues.Any(iss => iss.ErrorResolution == null);

            Insrtuction = GetInstruction();
        }

        /// <summary>
        /// Joins the reasons of unresolved issues with CRLF, e.g. reasons "A" and "B" give "A", a
        /// line break, then "B"; it is empty when a SkipResolution is set or nothing is unresolved,
        /// and the setter ignores values.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string IssuesDescription
        {
            get
            {
                if (SkipResolution != null)
                {
                    return "";
                }

                if (!HasNotResolvedIssues)
                {
                    return "";
                }

                return string.Join("\r\n", Issues.Where(i => i.ErrorResolution == null).Select((iss => iss.Reason)).ToArray());
            }
            set { }
        }

        /// <summary>
        /// Holds the description Id, or sessionId_Id when a session id was given; the fetchers
        /// below split it at the first underscore.
        /// </summary>
        [WritableValue]
        [DataMember]
        public string ImportEntityId { get; set; }

        public string GetEntityShortName()
        {
            return Name;
        }

        /// <summary>
        /// True when a SkipResolution is set, when an abstract-entity issue is resolved with
        /// KeepLocalVersionResolution, or when any RemoveEntityValidationIssue
        /// (DeletionSideEffectIssue included) is present whatever its resolution.
        /// </summary>
        public bool HasSkipResolution
        {
            get
            {
                if (SkipResolution != null)
                {
                    return true;
                }
                // Issues must be non-null here; the first matching issue ends the scan.
                foreach (var issue in Issues)
                {
                    if (issue is ImportAbstractEntityValidationIssue && issue.ErrorResolution is KeepLocalVersionResolution)
                    {
                        return true;
                    }
                    if (issue is RemoveEntityValidationIssue)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Builds an HTML summary that lists unresolved issues and then resolved issues with their
        /// resolutions. Reason and resolution text is HTML-encoded.
        /// </summary>
        public string GetEntityDescription()
        {
            var sb = new StringBuilder();
            sb.Append("<html>" +
                    "<body>"
                );

            if (!HasIssues)
            {
                sb.Append("<p>" +
                            "<span style=\"font-weight:bold\">No import issues</span>");
            }
            else
            {
                // Each issue ends up in exactly one of the two sections, chosen by whether its
                // ErrorResolution is null.
                if (Issues.Any(i=>i.ErrorResolution == null))
                {
                    sb.Append("<p>" +
                            "<span style=\"font-weight:bold\">Not resolved issues:</span>");
                    sb.Append("</br>");
                    foreach (var issue in Issues.Where(i=>i.ErrorResolution == null))
                    {
                        sb.Append($"<span style=\"font-weight:bold\">Description: </span>");
                        sb.Append($"<span>{WebUtility.HtmlEncode(issue.Reason)}</span>");
                        sb.Append("</br>");
                    }
                    sb.Append("</p>");
                }
                if (Issues.Any(i=>i.ErrorResolution != null))
                {
                    sb.Append("<p>" +
                            "<span style=\"font-weight:bold\">Resolved issues:</span>");
                    sb.Append("</br>");
                    foreach (var issue in Issues.Where(i=>i.ErrorResolution != null))
                    {
                        sb.Append($"<span style=\"font-weight:bold\">Description: </span>");
                        sb.Append($"<span>{WebUtility.HtmlEncode(issue.Reason)}</span>");
                        sb.Append("</br>");
                        sb.Append($"<span style=\"font-weight:bold\">Resolution: </span>");
                        sb.Append($"<span>{WebUtility.HtmlEncode(issue.ResolutionDescription)}</span>");
                        sb.Append("</br>");
                    }
                    sb.Append("</p>");
                }
            }
            sb.Append("</body></html>");
            return sb.ToString();
        }

        /// <summary>
        /// Always returns an empty array whatever the context and requested types are.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>().ToArray();
        }
    }

    /// <summary>
    /// Keeps all of the base behaviour except the instruction text.
    /// </summary>
    [DataContract]
    [Writable]
    public class RemovedSessionEntity : ImportSessionEntity
    {
        public RemovedSessionEntity(){ }
        public RemovedSessionEntity(string sessionId, ExportDescriptionInfo exportDescription, ImportValidationIssue[] issues) : base (sessionId, exportDescription, issues)
        {
            
        }

        /// <summary>
        /// Unlike the base version this ignores IsSkipped. It warns while any issue is unresolved,
        /// and otherwise reads only the first issue's ResolutionDescription: "Override Newer
        /// Version With Import" and "Ignore Issue and Import" contain the keywords and give
        /// "Remove", while "Keep Local Version", other text or an empty issue list fall through.
        /// Because the base constructor calls UpdateProperties, this override already runs during
        /// construction, using only Issues and the flags set just before.
        /// </summary>
        protected override string GetInstruction()
        {
            if (HasNotResolvedIssues)
            {
                return "Entity was removed from the repository. Removing it on client could cause an error.";
            }

            if (Issues.Length > 0)
            {
                if (Issues[0].ResolutionDescription.Contains("Override") || Issues[0].ResolutionDescription.Contains("Ignore"))
                {
                    return "Remove";
                }
            }
            
            return "Keep Local Version";
        }
    }

    public class ImportSessionEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// The id must contain an underscore, because IndexOf returning -1 makes Substring throw.
        /// With "s1_42" the entities of session "s1" are searched for description Id "42", and if
        /// nothing matches a NamedNullEntity is returned instead of null.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            string sessionId = id.Substring(0, id.IndexOf("_", StringComparison.Ordinal));
            string entityId = id.Substring(id.IndexOf("_", StringComparison.Ordinal) + 1);

            return (IPlatformEntity)ImportExportSteps.GetImportSessionEntities(sessionId).FirstOrDefault(e => e.DescriptionInfo.ExportDescription.Id == entityId) ?? new NamedNullEntity("Entity Not Found");
        }

        /// <summary>
        /// After registration, PlatformEntityFetcher sends lookups for ImportSessionEntity to this
        /// fetcher.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ImportSessionEntity), this);
        }
    }

    public class RemovedSessionEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// Uses the same parsing and the same session list as ImportSessionEntityFetcher, so the
        /// result is whichever entity in that list matches, whatever its runtime type.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            string sessionId = id.Substring(0, id.IndexOf("_", StringComparison.Ordinal));
            string entityId = id.Substring(id.IndexOf("_", StringComparison.Ordinal) + 1);

            return (IPlatformEntity)ImportExportSteps.GetImportSessionEntities(sessionId).FirstOrDefault(e => e.DescriptionInfo.ExportDescription.Id == entityId) ?? new NamedNullEntity("Entity Not Found");
        }

        /// <summary>
        /// Registers this fetcher for RemovedSessionEntity, which needs its own entry separate from
        /// the base type.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RemovedSessionEntity), this);
        }
    }
}
