/*
 * Defines filters that select element registrations in two matching ways. Check tests one
 * ElementRegistration in memory, and GetConditions turns the same criterion into WHERE conditions
 * for a CompositeSelectStatement. Several filters return no conditions, so they narrow results
 * only through Check. The folder filters also add joins to the statement they are given, guarded
 * by TableExists so the same join is not added twice. DataMember properties carry each filter's
 * criteria when it is serialized by data contract.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;
using static TorveNor.Data.ORMapper.CompositeSelectStatement;
using TorveNor.ServiceLayer.Utilities;
using static TorveNor.Data.ORMapper.DynamicORM;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    #region DBFilter

    /// <summary>
    /// Matches elements whose BehaviorType string equals one of the configured full type names.
    /// Check uses an exact, case-sensitive array Contains, while GetConditions emits a single
    /// IN-list condition on behavior_type. With a null or empty name list, Check rejects every
    /// element and GetConditions adds no restriction.
    /// </summary>
    [DataContract]
    public class BehaviorTypeFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");

        /// <summary>
        /// Only the array itself is checked for null; its entries are stored as given.
        /// </summary>
        public BehaviorTypeFilter(string[] behaviorFullTypeNames)
        {
            if (behaviorFullTypeNames == null)
            {
                throw new ArgumentNullException("attributes");
            }
            this.BehaviorTypeNames = behaviorFullTypeNames;
        }

        /// <summary>
        /// Each Type becomes its FullName, so typeof(System.String) is stored as "System.String",
        /// the same form that Check compares against element.BehaviorType.
        /// </summary>
        public BehaviorTypeFilter(Type[] behaviorTypes)
        {
            this.BehaviorTypeNames = GetFullTypeNames(behaviorTypes);
        }

        /// <summary>
        /// Keeps the input order and any duplicates; duplicates are harmless because both Check and
        /// the IN list only test membership.
        /// </summary>
        private string[] GetFullTypeNames(Type[] behaviorTypes)
        {
            List<string> behaviorFullTypeNames = new List<string>();
            foreach (Type behaviorType in behaviorTypes)
            {
                behaviorFullTypeNames.Add(behaviorType.FullName);
            }
            return behaviorFullTypeNames.ToArray();
        }

        [DataMember]
        public string[] BehaviorTypeNames { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so it is not part of the data contract and is lost when the
        /// filter is serialized.
        /// </summary>
        public string ExtensionDataType { get; set; }

        protected override bool Check(ElementRegistration element)
        {
            return BehaviorTypeNames != null && BehaviorTypeNames.Length > 0 && BehaviorTypeNames.Contains(element.BehaviorType);
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            if (BehaviorTypeNames == null || BehaviorTypeNames.Length == 0)
            {
                return new WhereCondition[0];
            }
            // The column is qualified with the statement's primary table name through the driver,
            // so behavior_type still resolves to the main table when other filters have added
            // joins.
            FieldInListCondition cond = new FieldInListCondition(DynamicORM.DatabaseDriver.GetSafeFieldName(statement.PrimaryTable.TableName, "behavior_type"));
            cond.Values.AddRange(BehaviorTypeNames);
            return new WhereCondition[] { cond };
        }
    }

    /// <summary>
    /// Matches one exact sub element type. In memory, a null, empty or whitespace value on both
    /// sides counts as a match: a filter value of "" matches an element whose value is null. Any
    /// other pair must be ordinally equal, so "A" does not match "a".
    /// </summary>
    [DataContract]
    public class SubElementTypeFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");
        private string subElementType;
        public SubElementTypeFilter(string subElementType)
        {
            this.subElementType = subElementType;
        }

        [DataMember]
        public string SubElementType
        {
            get
            {
                return this.subElementType;
            }
            set
            {
                this.subElementType = value;
            }
        }

        protected override bool Check(ElementRegistration element)
        {
            if (element == null)
            {
                return false;
            }
            return (string.IsNullOrWhiteSpace(element.SubElementType) && string.IsNullOrWhiteSpace(subElementType)) || element.SubElementType == subElementType;
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            // Because this is an iterator, the condition is built only when the caller enumerates
            // the result. The column name is not table-qualified, unlike most other filters here.
            yield return new FieldWhereCondition("sub_element_type", QueryMatchType.Equals, subElementType);
        }
    }

    /// <summary>
    /// Selects elements without a sub element type. Check accepts null, empty or whitespace values,
    /// while the query side uses the IsNull match type on sub_element_type.
    /// </summary>
    [DataContract]
    public class NoSubElementTypeFilter : BaseIterationFilter
    {
        protected override bool Check(ElementRegistration element)
        {
            if (element == null)
            {
                return false;
            }
            return string.IsNullOrWhiteSpace(element.SubElementType);
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            yield return new FieldWhereCondition("sub_element_type", Data.ORMapper.QueryMatchType.IsNull, null);
        }
    }

    /// <summary>
    /// Selects elements flagged as having a matrix definition, both in memory and through an
    /// equality-to-true condition on the primary table's column.
    /// </summary>
    [DataContract]
    public class HasMatrixFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");
        public HasMatrixFilter()
        {

        }

        protected override bool Check(ElementRegistration element)
        {
            return element.HasMatrixDefinition;
        }
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            string fieldName = DynamicORM.DatabaseDriver.GetSafeFieldName(statement.PrimaryTable.TableName, "has_matrix_definition");
            return new WhereCondition[] { new FieldWhereCondition(fieldName, QueryMatchType.Equals, true) };
        }
    }

    /// <summary>
    /// Accepts an element if either the subtotal flag or the grouping flag is set.
    /// </summary>
    [DataContract]
    public class HasSubtotalsOrGroupingsFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");

        public HasSubtotalsOrGroupingsFilter()
        {

        }

        protected override bool Check(ElementRegistration element)
        {
            return element.HasSubTotals || element.HasGrouping;
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            string hasSubTotalsFieldName = DynamicORM.DatabaseDriver.GetSafeFieldName(statement.PrimaryTable.TableName, "has_sub_totals");
            string hasGroupingFieldName = DynamicORM.DatabaseDriver.GetSafeFieldName(statement.PrimaryTable.TableName, "has_grouping");
            // Both flag conditions go into one OrWhereSet, which mirrors the || in Check. The
            // single-element array is returned as the condition list, so OrWhereSet must itself be
            // usable as a WhereCondition.
            OrWhereSet[] orWhereSet = new OrWhereSet[1] {
                    new OrWhereSet(
                        new FieldWhereCondition[]
                        {
                            new FieldWhereCondition(hasSubTotalsFieldName, QueryMatchType.Equals, true),
                            new FieldWhereCondition(hasGroupingFieldName, QueryMatchType.Equals, true),
                        }
                    )
                };

            return orWhereSet;
        }
    }
    #endregion

    #region Manual Filter 
    /// <summary>
    /// A purely in-memory filter, because GetConditions returns no conditions and the query is
    /// never narrowed. Check requires every entry of Inputs to be matched by a distinct element
    /// input, and element inputs left over are allowed.
    /// </summary>
    [DataContract]
    public class InputsFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");

        [DataMember]
        public DataDescription[] Inputs { get; set; }

        [DataMember]
        public InputField[] SearchBy { get; set; }

        public InputsFilter(params DataDescription[] inputs)
        {
            if (inputs == null)
            {
                throw new ArgumentNullException("inputs");
            }
            Inputs = inputs;
        }
        /// <summary>
        /// Example with Name and Type criteria: search [A:int, A:int] against element [A:int]
        /// matches the first A, then finds nothing for the second and returns false. Search [A:int]
        /// against element [A:int, B:string] returns true.
        /// </summary>
        protected override bool Check(ElementRegistration element)
        {
            // Works on copies so that removing matched entries changes neither Inputs nor the
            // element's InputData. A null array counts as empty, so a filter with no inputs
            // accepts every element.
            List<DataDescription> bSearchInList = new List<DataDescription>(this.Inputs ?? new DataDescription[0]);
            List<DataDescription> bCurrentInInList = new List<DataDescription>(element.InputData ?? new DataDescription[0]);

            // The index moves only on a miss. On a match, the entry at iNum is removed and the
            // next one slides into that slot, so incrementing there would skip it.
            for (int iNum = 0; iNum < bSearchInList.Count; )
            {
                DataDescription d1 = bSearchInList[iNum];
                int idx = bCurrentInInList.FindIndex(d => AreEquals(d, d1));
                if (idx != -1)
                {
                    // Removing the matched element input stops one element input from satisfying
                    // two identical search entries.
                    bCurrentInInList.RemoveAt(idx);
                    bSearchInList.RemoveAt(iNum);
                }
                else
                {
                    ++iNum;
                }
            }

            return bSearchInList.Count == 0;
        }
        /// <summary>
        /// Without SearchBy, both name and type are compared. An empty SearchBy array makes
        /// AreEquals always true, so only the number of inputs then matters.
        /// </summary>
        private InputField[] GetSearchCriteria()
        {
            return SearchBy ?? new InputField[] { InputField.Name, InputField.Type };
        }
        /// <summary>
        /// Names are compared with ordinal, case-sensitive ==. Types are compared with
        /// Object.Equals, and the IsList flag must also agree, so a list of int does not match a
        /// single int.
        /// </summary>
        private bool AreEquals(DataDescription d1, DataDescription d2)
        {
            if (GetSearchCriteria().Contains(InputField.Name) && (d1.Name != d2.Name))
            {
                return false;
            }
            if (GetSearchCriteria().Contains(InputField.Type) && ((!Object.Equals(d1.Type, d2.Type)) || (d1.IsList != d2.IsList)))
            {
                return false;
            }
            return true;
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[0];
        }
    }

    /// <summary>
    /// An in-memory filter that hands the element's InputData and the stored query definitions to
    /// Helper.MatchDataDeclarationQuery. GetConditions adds nothing to the query.
    /// </summary>
    [DataContract]
    public class InputDataTypeFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");
        private ElementDataQueryDefinition[] inputData;

        /// <summary>
        /// Leaves InputData null; this constructor allows the filter to be created empty and filled
        /// in through the property.
        /// </summary>
        public InputDataTypeFilter()
        { }

        /// <summary>
        /// DataDescriptions are first turned into query definitions by
        /// Helper.GetQueriesDefinitions, and then go through the null-checking constructor below.
        /// </summary>
        public InputDataTypeFilter(params DataDescription[] data)
            : this(Helper.GetQueriesDefinitions(data))
        { }

        public InputDataTypeFilter(params ElementDataQueryDefinition[] inputData)
        {
            if (inputData == null)
            {
                throw new ArgumentNullException("inputData");
            }
            this.InputData = inputData;
        }

        [DataMember]
        public ElementDataQueryDefinition[] InputData
        {
            get
            {
                return this.inputData;
            }
            set
            {
                this.inputData = value;
            }
        }

        protected override bool Check(ElementRegistration element)
        {
            if (!Helper.MatchDataDeclarationQuery(element.InputData, this.InputData))
            {
                return false;
            }

            return true;
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[0];
        }
    }

    /// <summary>
    /// An in-memory filter on the number of outcome scenarios. Null OutcomeData counts as zero
    /// outcomes, so it passes only when Count is 0.
    /// </summary>
    [DataContract]
    public class OutcomesCountFilter : BaseIterationFilter
    {
        [DataMember]
        public int Count { get; set; }

        [DataMember]
        public bool TestForAtLeastOneData { get; set; }

        /// <summary>
        /// Count keeps its default of 0, so this instance accepts only elements with no outcomes
        /// until Count is set.
        /// </summary>
        public OutcomesCountFilter()
        {
            TestForAtLeastOneData = false;
        }

        public OutcomesCountFilter(int count)
        {
            Count = count;
        }

        /// <summary>
        /// With TestForAtLeastOneData set, the count must match and every outcome also needs
        /// non-empty OutputData. For example, with Count 2 and outcomes whose OutputData lengths
        /// are 1 and 0, the count matches but All fails, so the result is false. An empty outcome
        /// array with Count 0 passes, since All over nothing is true.
        /// </summary>
        protected override bool Check(ElementRegistration element)
        {
            if (element.OutcomeData == null)
            {
                return Count == 0;
            }

            if (TestForAtLeastOneData)
            {
                if (element.OutcomeData.Length != Count)
                    return false;

                return
                    element.OutcomeData.All(
                        od =>
                        od.OutputData != null &&
                        od.OutputData.Length != 0);
            }

            return element.OutcomeData.Length == Count;
        }
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[0];
        }
    }

    /// <summary>
    /// An in-memory filter that tests each outcome's OutputData against the query definitions
    /// through Helper.MatchDataDeclarationQuery. MatchType Any needs one matching outcome, and
    /// every other value needs all of them to match.
    /// </summary>
    [DataContract]
    public class OutputDataTypeFilter : BaseIterationFilter
    {
        /// <summary>
        /// DataDescriptions are converted to query definitions and then go through the
        /// null-checking constructor below.
        /// </summary>
        public OutputDataTypeFilter(OutcomesMatch matchType, params DataDescription[] data)
            : this(matchType, Helper.GetQueriesDefinitions(data))
        { }

        public OutputDataTypeFilter(OutcomesMatch matchType, params ElementDataQueryDefinition[] queries)
        {
            if (queries == null)
            {
                throw new ArgumentNullException("queries");
            }
            this.Queries = queries;
            this.MatchType = matchType;
        }


        [DataMember]
        public ElementDataQueryDefinition[] Queries { get; set; }

        [DataMember]
        public OutcomesMatch MatchType { get; set; }

        protected override bool Check(ElementRegistration element)
        {
            // An element for which OutcomeData.IsEmpty() holds is rejected before the match type
            // is looked at. This stops the All branch from passing an element that has no
            // outcomes.
            if (element.OutcomeData.IsEmpty())
            {
                return false;
            }

            if (this.MatchType == OutcomesMatch.Any)
            {
                return (element.OutcomeData ?? new OutcomeScenarioData[0]).Any(outcome => Helper.MatchDataDeclarationQuery(outcome.OutputData, this.Queries));
            }

            return (element.OutcomeData ?? new OutcomeScenarioData[0]).All(outcome => Helper.MatchDataDeclarationQuery(outcome.OutputData, this.Queries));
        }
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[0];
        }
    }

    /// <summary>
    /// Restricts elements by folder. FolderOnly requires the element's folder id to equal
    /// ParentFolderId. The other search types reach into descendant folders, in memory by comparing
    /// folder paths and in SQL by joining folder_parent_xref.
    /// </summary>
    [DataContract]
    public class ParentFolderFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");
        /// <summary>
        /// Only null is rejected here. An empty id can still be set, and it makes Check throw.
        /// </summary>
        public ParentFolderFilter(string parentFolderId)
        {
            if (parentFolderId == null)
                throw new ArgumentNullException(nameof(parentFolderId));
            this.ParentFolderId = parentFolderId;
            this.TypeOfSearch = FolderSearchType.FolderOnly;
        }

        [DataMember]
        public FolderSearchType TypeOfSearch { get; set; }

        [DataMember]
        public string ParentFolderId { get; set; }

        /// <summary>
        /// Past the direct id comparison, each call fetches up to two folders, one through
        /// FolderService under the current user context and one through the ORM. This costs far
        /// more per element than the other filters.
        /// </summary>
        protected override bool Check(ElementRegistration element)
        {
            // Throws a LoggedException instead of returning false, so a misconfigured filter fails
            // loudly on the first element checked.
            if (string.IsNullOrEmpty(ParentFolderId))
            {
                throw new LoggedException("ParentFolderId cannot be null nor empty");
            }

            if (TypeOfSearch == FolderSearchType.FolderOnly)
            {
                return (element.EntityFolderID == ParentFolderId);
            }

            // An element sitting directly in the parent folder is accepted only for
            // FolderAndSubFolders; any other search type reaching this line rejects it.
            if (element.EntityFolderID == this.ParentFolderId)
            {
                return TypeOfSearch == FolderSearchType.FolderAndSubFolders;
            }

            Folder.Folder parentFolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), ParentFolderId);
            
            if (parentFolder == null)
                return false;

            // FullPath is filled in on demand, because the path comparison below needs it on both
            // folders.
            if(parentFolder.FullPath == null)
                parentFolder.UpdateFullPath();

            if (string.IsNullOrEmpty(element.EntityFolderID))
            {
                return false;
            }

            ORM<Folder.Folder> ormFolder = new ORM<Folder.Folder>();
            Folder.Folder elementFolder = ormFolder.Fetch(element.EntityFolderID);

            if (elementFolder == null)
                return false;

            if (elementFolder.FullPath == null)
                elementFolder.UpdateFullPath();

            // The prefix must be followed by "/" or "\", so a parent path "/A" matches "/A/B" but
            // not "/AB". Equal paths also count as a match.
            return parentFolder.FullPath != null &&
                elementFolder.FullPath != null &&
                (parentFolder.FullPath == elementFolder.FullPath ||
                  elementFolder.FullPath.StartsWith(parentFolder.FullPath + "/") ||
                  elementFolder.FullPath.StartsWith(parentFolder.FullPath + "\\")
                );
        }
        /// <summary>
        /// FolderOnly needs only an equality test on entity_folder_id. The other search types first
        /// add an inner join that pairs the element's folder with its child_folder_id rows in
        /// folder_parent_xref.
        /// </summary>
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            if (this.TypeOfSearch == FolderSearchType.FolderOnly)
            {
                return new WhereCondition[] { new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id"), QueryMatchType.Equals, ParentFolderId) {FieldConverter = new KeyFieldConverter() } };
            }

            // The join is added only if the statement does not already contain folder_parent_xref,
            // so repeated calls on one statement do not duplicate it.
            if (!statement.TableExists("folder_parent_xref"))
            {
                TableDefinition folderParentXrefTable = new TableDefinition("folder_parent_xref");
                folderParentXrefTable.AllFields = false;
                statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin,
                    folderParentXrefTable, new AndWhereSet(
                    new FieldWhereCondition[] {
                        new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id"),
                            QueryMatchType.EqualsToOtherField,
                            DynamicORM.DatabaseDriver.GetSafeFieldName("folder_parent_xref", "child_folder_id")) {FieldConverter = new KeyFieldConverter()}
                    })));
            }

            // For SubFoldersOnly, the element's folder must appear as a child of ParentFolderId in
            // the xref table.
            if (this.TypeOfSearch == FolderSearchType.SubFoldersOnly)
            {
                return new WhereCondition[]
                {
                    new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("folder_parent_xref", "folder_id"), QueryMatchType.Equals, ParentFolderId){ FieldConverter = new KeyFieldConverter() }
                };
            }
            
            // For the remaining search types, either the element is directly in the parent folder,
            // or its folder is listed under the parent in the xref table.
            return new WhereCondition[]
            {
                new OrWhereSet(
                    new FieldWhereCondition[]
                    {
                     new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id"), QueryMatchType.Equals, ParentFolderId){ FieldConverter = new KeyFieldConverter()},
                     new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("folder_parent_xref", "folder_id"), QueryMatchType.Equals, ParentFolderId){ FieldConverter = new KeyFieldConverter()}
                    })
            };
        }
    }

    /// <summary>
    /// Accepts elements whose folder is a top-level folder. In memory, this means the fetched
    /// folder has a null EntityFolderID. In SQL, it means the folder id appears in the account's
    /// list of root folder ids.
    /// </summary>
    [DataContract]
    public class ParentFolderIsRootFilter : BaseIterationFilter{

        private static readonly Log log = new Log("Configuration Storage");
        protected override bool Check(ElementRegistration element)
        {
            if (string.IsNullOrEmpty(element.EntityFolderID))
            {
                return false;
            }

            ORM<Folder.Folder> ormFolder = new ORM<Folder.Folder>();
            // Each call does one ORM fetch, and a folder id that is missing from storage rejects
            // the element.
            Folder.Folder folder = ormFolder.Fetch(element.EntityFolderID);

            if (folder == null)
                return false;


            return folder.EntityFolderID == null;
        }
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            // Joins entity_folder under the alias pfolder, guarded by TableExists("pfolder") so
            // the alias is added only once per statement.
            if (!statement.TableExists("pfolder"))
            {
                statement.JoinList.Add(new JoinDefinition(JoinType.InnerJoin,
                    new TableDefinition("entity_folder", "pfolder"), new AndWhereSet(
                    new FieldWhereCondition[] {
                        new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_folder_id"),
                            QueryMatchType.EqualsToOtherField,
                            DynamicORM.DatabaseDriver.GetSafeFieldName("pfolder", "folder_id")) {FieldConverter = new KeyFieldConverter()}
                    })));
            }
            // The account comes from the current user context, or from a SystemUserContext when
            // there is none, so the filter also works outside a user request.
            string[] rootFolders = FolderService.GetRootFoldersIdsForAccount((UserContextHolder.GetCurrent() ?? new SystemUserContext()).GetAccount().AccountID);

            FieldInListCondition cond = new FieldInListCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("pfolder", "folder_id")) { FieldConverter = ORMHelper.GetKeyFieldConverter() };
            cond.Values.AddRange(rootFolders);
            return new WhereCondition[] { cond };
        }
    }
    #endregion

    #region Fbf Filters
    /// <summary>
    /// Case-insensitive substring search over the element's name and description; a match in either
    /// one is enough. For example, "Rep" matches the name "Monthly report". An empty search text
    /// matches any element with a non-null name or description.
    /// </summary>
    [DataContract]
    public class TextFilter : BaseIterationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");
        private string textToSearch;

        public TextFilter(string textToSearch)
        {
            if (textToSearch == null)
            {
                throw new ArgumentNullException("textToSearch");
            }
            this.TextToSearch = textToSearch;
        }

        [DataMember]
        public string TextToSearch
        {
            get
            {
                return this.textToSearch;
            }

            set
            {
                this.textToSearch = value;
            }
        }

        protected override bool Check(ElementRegistration element)
        {
            // ToLower uses the current culture on both sides, and null names or descriptions are
            // skipped rather than treated as empty.
            return
                (element.EntityName != null &&
                 element.EntityName.ToLower().Contains(this.TextToSearch.ToLower())) ||
                (element.EntityDescription != null &&
                 element.EntityDescription.ToLower().Contains(this.TextToSearch.ToLower()));
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            // The two ContainsWithoutCase conditions are OR'ed. Only the description condition
            // carries a TextFieldConverter.
            return new WhereCondition[]
            {
                new OrWhereSet(
                    new FieldWhereCondition[]
                    {
                        new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_name"),
                            QueryMatchType.ContainsWithoutCase,
                            this.TextToSearch),
                        new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "entity_description"),
                            QueryMatchType.ContainsWithoutCase,
                            this.TextToSearch)
                        {FieldConverter = new TextFieldConverter()}
                    })
            };
        }
    }


    /// <summary>
    /// Matches the class name exactly, or as the leading part of an assembly-qualified name.
    /// ClassName "Ns.Type" matches "Ns.Type" and "Ns.Type, Asm", but not "Ns.TypeX", because a
    /// comma must follow the prefix.
    /// </summary>
    [DataContract]
    public class ClassNameFilter : BaseIterationFilter
    {
        private string className;

        public ClassNameFilter(string className)
        {
            if (className == null)
            {
                throw new ArgumentNullException("className");
            }
            this.ClassName = className;
        }

        [DataMember]
        public string ClassName
        {
            get
            {
                return this.className;
            }

            set
            {
                this.className = value;
            }
        }

        /// <summary>
        /// A null element throws instead of being rejected, and an element without a class name
        /// never matches.
        /// </summary>
        protected override bool Check(ElementRegistration element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return !string.IsNullOrEmpty(element.ClassName) && (element.ClassName == this.ClassName || element.ClassName.StartsWith(this.ClassName + ","));
        }

        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            // An empty ClassName yields no conditions, so the query side does not narrow the
            // results.
            if (string.IsNullOrEmpty(ClassName))
            {
                return new WhereCondition[0];
            }
            return new WhereCondition[]
            {
                new OrWhereSet(
                    new FieldWhereCondition[]
                    {
                         new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "class_name"),
                            QueryMatchType.Equals,
                            this.ClassName),
                         new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "class_name"),
                            QueryMatchType.StartsWith,
                            this.ClassName + ",")
                    })
            };
        }
    }

    /// <summary>
    /// Selects elements without a class name. Check treats null and empty the same way, so the
    /// query tests for both a NULL column and an empty-string value, joined in an OrWhereSet.
    /// </summary>
    [DataContract]
    public class ClassNameIsNullOrEmptyFilter : BaseIterationFilter
    {
        protected override bool Check(ElementRegistration element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return string.IsNullOrEmpty(element.ClassName);
        }
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            return new WhereCondition[]
            {
                new OrWhereSet(
                    new FieldWhereCondition[]
                    {
                         new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "class_name"),
                            QueryMatchType.IsNull,
                            null),
                         new FieldWhereCondition(
                            DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "class_name"),
                            QueryMatchType.Equals,
                            "")
                    })
            };
        }
    }
    #endregion
}
