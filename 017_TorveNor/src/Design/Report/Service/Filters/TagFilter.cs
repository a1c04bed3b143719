/*
 * Restricts report rows to objects that carry any of up to three chosen tags. Apply left-joins the
 * tag table on the report's key field and adds an OR of tag equality conditions. It does so only
 * when a key field can be found through the report's action providers and at least one tag slot is
 * non-blank. The three slots are chained: clearing one blanks the slots after it, and Tag2Visible
 * and Tag3Visible hide those slots in the editor. The slots can be set from a URL query string or
 * from data pairs, both keyed as Name-ActiveTagN.value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Tagging;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Report.Service.Filters
{
    [TorveNor.Design.ConfigurationStorage.Attributes.Writable]
    public class TagFilter : ReportFilterSourceBase, IURLAwareReportFilter, IProcessFilterValues
    {
        /// <summary>
        /// A single space stands for "no tag". It counts as blank for IsNullOrWhiteSpace, so it
        /// never becomes a condition.
        /// </summary>
        const string DEFAULT_TAG_VALUE = " ";
        private string[] tags = null;

        [PropertyHidden(true)]
        public string[] Tags
        {
            get
            {
                // The list is loaded once per instance from the tagging service for the current
                // user and sorted, with the blank entry first so a dropdown can be cleared.
                if (tags == null)
                {
                    var tagList = new List<string>(TaggingService.Instance.GetAllTags(UserContextHolder.GetCurrent()).OrderBy(t => t));
                    tagList.Insert(0, DEFAULT_TAG_VALUE);
                    tags = tagList.ToArray();
                }

                return tags;
            }
        }

        [PropertyHidden]
        public override ReportDefinition Report
        {
            get
            {
                return base.Report;
            }
            set
            {
                base.Report = value;
            }
        }

        /// <summary>
        /// Needs a report and at least one key field resolved from the statement.
        /// </summary>
        private bool CanApplyTagFilter(CompositeSelectStatement css)
        {
            if (this.Report == null)
            {
                return false;
            }
            string[] keyFields = this.GetKeyFields(css);
            if (keyFields.Length == 0)
                return false;


            return true;
        }


        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string activeTag1;
        [PropertyClassification(new string[] { "Filter" }, "Tag 1", 0)]
        [SelectStringEditor("Tags", SelectStringEditorType.DropdownList, true)]
        public string ActiveTag1
        {
            get { return activeTag1; }
            set
            {
                activeTag1 = value;

                // Clearing tag 1 writes the fields for tags 2 and 3 directly, bypassing their
                // setters, so their change events are raised here by hand.
                if (String.IsNullOrWhiteSpace(activeTag1))
                {
                    activeTag2 = activeTag3 = DEFAULT_TAG_VALUE;
                    this.OnPropertyChanged("ActiveTag2");
                    this.OnPropertyChanged("ActiveTag3");
                }
                this.OnPropertyChanged("ActiveTag1");
                this.OnPropertyChanged("Tag2Visible");
                this.OnPropertyChanged("Tag3Visible");
            }
        }

        [PropertyHidden]
        public bool Tag2Visible
        {
            get { return !String.IsNullOrWhiteSpace(activeTag1); }
        }


        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string activeTag2;

        [PropertyClassification(new string[] { "Filter" }, "Tag 2", 1)]
        [SelectStringEditor("Tags", SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden("Tag2Visible", false)]
        public string ActiveTag2
        {
            get { return activeTag2; }
            set
            {
                // Clearing tag 2 blanks tag 3 in the same way.
                activeTag2 = value;
                this.OnPropertyChanged("ActiveTag2");
                if (String.IsNullOrWhiteSpace(activeTag2))
                {
                    activeTag3 = DEFAULT_TAG_VALUE;
                }
                this.OnPropertyChanged("Tag2Visible");
                this.OnPropertyChanged("Tag3Visible");
                this.OnPropertyChanged("ActiveTag3");

            }
        }

        [PropertyHidden]
        public bool Tag3Visible
        {
            // Tag 3 is shown only when tags 1 and 2 are both set.
            get { return Tag2Visible && !String.IsNullOrWhiteSpace(activeTag2); }
        }


        [TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
        private string activeTag3;

        [PropertyClassification(new string[] { "Filter" }, "Tag 3", 2)]
        [SelectStringEditor("Tags", SelectStringEditorType.DropdownList, true)]
        [BooleanPropertyHidden("Tag3Visible", false)]
        public string ActiveTag3
        {
            get { return activeTag3; }
            set
            {
                activeTag3 = value;
                this.OnPropertyChanged("ActiveTag3");
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (!this.CanApplyTagFilter(statement))
            {
                return;
            }

            // When several key fields are found, only the first is used.
            string keyField = GetKeyFields(statement)[0];

            if (new string[] { activeTag1, activeTag2, activeTag3 }.All(t => string.IsNullOrWhiteSpace(t)))
            {
                return;
            }

            // The tag table name comes from the TagData entity mapping and is aliased as "tags",
            // the alias that the join and the tag conditions refer to.
            CompositeSelectStatement.TableDefinition innerTable = new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(typeof(TagData)).GetTableName(typeof(TagData)), "tags") { AllFields = false };
            // The join matches the report's key field to tags.object_id, with KeyFieldConverter
            // set on that condition.
            statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.LeftJoin, innerTable, new AndWhereSet(new FieldWhereCondition(keyField, QueryMatchType.EqualsToOtherField, "tags.object_id") { FieldConverter = new KeyFieldConverter() })));


            // Blank slots are dropped. With no tag chosen, the method has already returned and
            // neither the join nor a tag condition is added.
            var listOfTags = new string[] { activeTag1, activeTag2, activeTag3 }.Where(t => !string.IsNullOrWhiteSpace(t)).ToArray();
            if (listOfTags.Any())
            {
                // For example, tags A and B give (tags.tag = A OR tags.tag = B), added next to the
                // statement's other conditions.
                var equalsFilters = listOfTags.Select(t => new FieldWhereCondition("tags.tag", QueryMatchType.Equals, t)).ToArray();
                statement.WhereConditions.WhereConditions.Add(new OrWhereSet(equalsFilters));
            }
        }

        /// <summary>
        /// Throws on a null statement and declines one that has no primary table.
        /// </summary>
        public override bool FilterApplies(CompositeSelectStatement jSelect)
        {
            if (jSelect == null)
            {
                throw new ArgumentNullException("jSelect");
            }
            if (jSelect.PrimaryTable == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects every action provider's key fields, each qualified with the first table in the
        /// statement that holds it. If that table maps to a type with an extension attribute that
        /// names an entity type, that entity's table and key name are used instead.
        /// </summary>
        private string[] GetKeyFields(CompositeSelectStatement jSelect)
        {
            if (jSelect == null)
            {
                return new string[0];
            }

            // With no action providers there are no key fields, so the filter is not applied.
            IReportFilterActionProvider[] actionProviders = ReportHelper.GetActionProviders(this.Report).ToArray();
            if (actionProviders.Length == 0)
            {
                return new string[0];
            }

            List<string> fieldsToCheck = new List<string>();
            foreach (IReportFilterActionProvider provider in actionProviders)
            {
                foreach (string field in provider.GetKeyFields())
                {
                    // A field that no table in the statement holds is skipped.
                    CompositeSelectStatement.TableDefinition tableDefinition = jSelect.GetTablesWithField(field).FirstOrDefault();
                    if (tableDefinition != null)
                    {
                        Type type = new ORMEntityAttribute().GetTypeFromTableName(tableDefinition.TableName);
                        if (type != null && ExtensionForTypeAttribute.Of(type) != null)
                        {
                            Type baseType = ExtensionForTypeAttribute.Of(type).EntityType;
                            if (baseType != null)
                            {
                                var baseTypeAttribute = ORMEntityAttribute.Of(baseType);
                                fieldsToCheck.Add(baseTypeAttribute.GetTableName(baseType) + "." + baseTypeAttribute.GetKeyName(baseType));

                                continue;
                            }
                        }
                        fieldsToCheck.Add(tableDefinition.TableName + "." + field);
                    }
                }
            }

            return fieldsToCheck.ToArray();
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                // The filter adds no fields of its own to the report.
                return new ReportFieldData[0];
            }
        }

        public string GetExampleQueryParameters()
        {
            // For a filter named T this gives T-ActiveTag1.value=tag1Value, with the same pattern
            // for tags 2 and 3.
            return $"{Name}-{ACTIVETAG1}=tag1Value&{Name}-{ACTIVETAG2}=tag2Value&{Name}-{ACTIVETAG3}=tag3Value";
        }

        public void ProcessQueryString(string queryString)
        {
            NameValueCollection param = HttpUtility.ParseQueryString(queryString);

            var param1 = $"{Name}-{ACTIVETAG1}";
            // Every call overwrites all three slots, and a missing key sets its slot to null. The
            // setters run in order 1, 2, 3, so clearing tag 1 first still lets tags 2 and 3 be set
            // from the query afterwards.
            ActiveTag1 = param.AllKeys.Contains(param1) ? param[param1] : null;

            var param2 = $"{Name}-{ACTIVETAG2}";
            ActiveTag2 = param.AllKeys.Contains(param2) ? param[param2] : null;

            var param3 = $"{Name}-{ACTIVETAG3}";
            ActiveTag3 = param.AllKeys.Contains(param3) ? param[param3] : null;
        }

        #region IProcessFilterValues

        /// <summary>
        /// Key suffixes shared by the query string, the data description and the data pair
        /// handling, so all three read the same names.
        /// </summary>
        private const string ACTIVETAG1 = "ActiveTag1.value";
        private const string ACTIVETAG2 = "ActiveTag2.value";
        private const string ACTIVETAG3 = "ActiveTag3.value";

        public DataDescription[] GetFilterDataDescription()
        {
            return new[]
            {
                new DataDescription(typeof(string), Name+"-"+ACTIVETAG1),
                new DataDescription(typeof(string), Name+"-"+ACTIVETAG2),
                new DataDescription(typeof(string), Name+"-"+ACTIVETAG3)
            };
        }

        public void ProcessFilterValues(DataPair[] dps)
        {

            //Active Tag 1
            var tagActiveTag1 = $"{Name}-{ACTIVETAG1}";
            // Unlike ProcessQueryString, a missing pair or one with a null OutputValue leaves its
            // slot unchanged.
            if (dps.Any(d => d.Name == tagActiveTag1))
            {
                DataPair pair = dps.FirstOrDefault(s => s.Name == tagActiveTag1);
                if (pair != null && pair.OutputValue!=null)
                {
                    // Assigning through the setter applies the chaining rules: a blank tag 1
                    // resets tags 2 and 3, but the later pairs can still set them again.
                    ActiveTag1 = pair.OutputValue.ToString();
                }
            }

            //Active Tag 2
            var tagActiveTag2 = $"{Name}-{ACTIVETAG2}";
            if (dps.Any(d => d.Name == tagActiveTag2))
            {
                DataPair pair = dps.FirstOrDefault(s => s.Name == tagActiveTag2);
                if (pair != null && pair.OutputValue != null)
                {
                    ActiveTag2 = pair.OutputValue.ToString();
                }
            }

            //Active Tag 3
            var tagActiveTag3 = $"{Name}-{ACTIVETAG3}";
            if (dps.Any(d => d.Name == tagActiveTag3))
            {
                DataPair pair = dps.FirstOrDefault(s => s.Name == tagActiveTag3);
                if (pair != null && pair.OutputValue != null)
                {
                    ActiveTag3 = pair.OutputValue.ToString();
                }
            }
        }

        #endregion
    }
}
