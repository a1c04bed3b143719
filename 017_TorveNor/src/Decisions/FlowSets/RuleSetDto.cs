/*
 * Carries what a rule-set home page needs from the server to the browser. That includes identity
 * and audit fields, the child rule sets and one tile per basic element type. Callers build the DTO
 * with a constructor, then call AddTileData once for each element registration. That call either
 * adds a new tile or adds a row to an existing one. Only members marked DataMember are serialized;
 * the two static and instance helpers are not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Tiles;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Decisions.FlowSets
{
    /// <summary>
    /// used to pass all the data we need for the rule set home page from FolderPageRuleSetBehavior
    /// to DecisionsRuleSetHome.js to display the home page view
    /// </summary>
    [DataContract]
    public class RuleSetDto
    {
        /// <summary>
        /// Creates both lists up front so AddTileData and callers can add items without checking
        /// for null.
        /// </summary>
        public RuleSetDto()
        {
            this.RuleSetsInSet = new List<RuleSetDto>();
            this.TileData = new List<TileData>();
        }

        /// <summary>
        /// Chains to the default constructor, so the lists exist before the id, name and behavior
        /// type are set.
        /// </summary>
        public RuleSetDto(string id, string name, string behaviorType): this()
        {
            this.Id = id;
            this.Name = name;
            this.BehaviorType = behaviorType;
        }

        [DataMember]
        public string RunFlowId { get; set; }

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string BehaviorType { get; set; }

        [DataMember]
        public string CreatedBy { get; set; }

        [DataMember]
        public DateTime ModifiedDate { get; set; }

        [DataMember]
        public string ModifiedBy { get; set; }

        [DataMember]
        public DesignerPromptDisplayData PromptDisplayData { get; set; }

        [DataMember]
        public List<RuleSetDto> RuleSetsInSet { get; set; }

        /// <summary>
        /// this will hold the TileData for all the child rule sets so the only element types shown on home page
        /// are only the ones in this rule set
        /// </summary>
        [DataMember]
        public List<TileData> TileData { get; set; }

        [DataMember]
        public FlowSetTemplateType FlowSetType { get; set; }

		[DataMember]
		public SampleCategory DefaultCategory { get; set; }
		
        [DataMember]
        public DropDownItem[] Instances { get; set; }

        [DataMember]
        public IntegrationType IntegrationType { get; set; }
        [DataMember]
        public ServiceDataFormat ServiceDataFormat { get; set; }
        [DataMember]
        public ServiceReferenceType ServiceReferenceType { get; set; }

        /// <summary>
        /// Reduces a registration to one element type by fixed precedence: truth table, flow,
        /// matrix rule, rule. The flags are tested in that order, so a registration that is both a
        /// flow and a rule reports Flow.
        /// </summary>
        public static ElementType GetBasicElementType(ElementRegistration er)
        {
            if (er.IsTruthTable)
                return ElementType.TruthTable;
            else if (er.IsFlow)
                return ElementType.Flow;
            else if (er.IsMatrixRule)
                return ElementType.MatrixRule;
            else if (er.IsRule)
                return ElementType.Rule;

            // With none of those flags set, the first attribute that counts as a basic element
            // type wins.
            foreach (ElementType et in er.ElementAttribute)
            {
                if (et.IsBasicElementType())
                {
                    return et;
                }
            }

            // Otherwise this falls back to the first attribute. If the registration has no
            // attributes, it returns the default ElementType value.
            return er.ElementAttribute.FirstOrDefault();
        }

        /// <summary>
        /// Tiles are keyed by the split name of the basic element type. Two registrations of the
        /// same type therefore share one tile: the first call creates it with Count 1 and one row,
        /// and the second raises Count to 2 and adds a second row.
        /// </summary>
        public void AddTileData(ElementRegistration er)
        {
            string tileName = GetBasicElementType(er).ToString().SplitCamelCaseString();
            TileData tileData = this.TileData.Where(x => x.Name.Equals(tileName)).FirstOrDefault();

            if (tileData != null)
            {
                tileData.Count += 1;
            }
            else
            {
                // A new tile takes its image from the first registration seen for that type. Later
                // registrations of the same type do not change it.
                tileData = new TileData()
                {
                    Name = tileName,
                    Data = tileName,
                    Count = 1,
                    Image = er.GetFullImage().RawData,
                    Rows = new List<TileRow>()
                };
                this.TileData.Add(tileData);
            }

			// The subheading contains an HTML line break, and the modified date is formatted with
			// the current thread's culture, so its text depends on the server culture.
			string description = $"Created By: {er.CreatedBy}<br/>Modified: {er.ModifiedDate.ToString(Thread.CurrentThread.CurrentCulture)}";

			TileRow row = new TileRow()
            {
                Id = er.ComponentRegistrationId,
                Heading = er.EntityName,
                SubHeading = description
            };
            // Each row opens the registration it lists.
            row.EntityActions = new EntityReportAction[]
            {
                new EntityReportAction(typeof(ElementRegistration), er.ComponentRegistrationId)
            };

            tileData.Rows.Add(row);
        }
    }
}
