/*
 * At application boot on all hosts, fills the behavior_type column of flow and rule element
 * registrations that have component registration data but no behavior type yet. For each one it
 * deserializes the stored configuration into a Flow or Rule, asks that object for its behavior,
 * and stores the behavior's full type name, writing only the behavior_type column. Any error is
 * logged for that element and the loop goes on, so one bad record does not stop the others. Rows
 * that fail keep a null behavior_type and are fetched again on the next boot.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;

namespace RenroNix.BootInitializers
{
    public class PopulateMissingRuleFlowBehavior : IBootInitializable
    {
        public int Ordinal { get { return 951; } }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Control,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.ApplicationBoot; }
        }

        public string Name
        {
            get { return "Populate Missing Rule/Flow Behavior"; }
        }

        public void Initialize()
        {
            var log = new Log("Populate Missing Behavior");
            var elementORM = new ORM<ElementRegistration>();
            // The is_flow/is_rule test sits in an OrWhereSet, so a row matches as either kind; the
            // null behavior_type condition keeps rows that were already filled out of later runs.
            var allFlowsRules = elementORM.Fetch(new WhereCondition[]
                {
                    new FieldWhereCondition("behavior_type", QueryMatchType.IsNull, true),
                    new FieldWhereCondition("component_registration_data_id", QueryMatchType.IsNotNull, true),
                    new OrWhereSet(
                        new FieldWhereCondition("is_flow", QueryMatchType.Equals, true),
                        new FieldWhereCondition("is_rule", QueryMatchType.Equals, true)
                    )
                }, false, false);
            // A null or empty result leaves nothing to do.
            if (allFlowsRules != null && allFlowsRules.Length > 0)
            {
                foreach (ElementRegistration flow in allFlowsRules) // set the behavior type
                {
                    try
                    {
                        // A registration marked as both flow and rule passes through both
                        // branches, and the rule branch stores last.
                        if (flow.ElementAttribute.Contains(ElementType.Flow))
                        {
                            // With no configuration data, continue skips the whole element,
                            // including the rule branch.
                            if (flow.HasConfiguratonData == false)
                            {
                                log.Warn("no data in configuration element " + flow.Name);
                                continue;
                            }

                            // A deserialize failure continues past the Store, so this default is
                            // replaced before it is ever saved.
                            IFlowBehavior fb = new DefaultFlowBehavior();
                            try
                            {
                                // A payload that is not a Flow throws an InvalidCastException,
                                // which the catch below logs before skipping the element.
                                Flow fl = (Flow)ObjectGraphSerializer.Deserialize(flow.GetData(), DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                                fb = fl.GetFlowBehavior();
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "could not create flow for configuration element " + flow.Name);
                                continue;
                            }
                            // FullName gives the namespace-qualified type name, which is the value
                            // written to the column.
                            flow.BehaviorType = fb.GetType().FullName; // set it and update the table...
                            // The column list limits the update to behavior_type, so the row's
                            // other columns are not written.
                            elementORM.Store(flow, false, false, new string[] { "behavior_type" });
                        }
                        // Rules without configuration data are skipped here without a log entry.
                        if (flow.ElementAttribute.Contains(ElementType.Rule) && flow.HasConfiguratonData)
                        {
                            IRuleBehavior rb = new DefaultRuleBehavior();
                            if (flow.HasConfiguratonData == false)
                            {
                                new Log("Configuration Extensions").Warn("no data in configuration element " + flow.Name);
                                continue;
                            }
                            try
                            {
                                Rule rule = (Rule)ObjectGraphSerializer.Deserialize(flow.GetData(), DataGraph.ReferenceUpdatePolicy.ForceUpdate);
                                rb = rule.GetRuleBehavior();
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex, "could not create flow for configuration element " + flow.Name);
                                continue;
                            }
                            flow.BehaviorType = rb.GetType().FullName; // set it and update the table...
                            elementORM.Store(flow, false, false, new string[] { "behavior_type" });
                        }
                    }
                    catch (Exception e)
                    {
                        // Catches anything the inner handlers do not, such as a failing Store, and
                        // logs the element's name and ComponentRegistrationId.
                        log.Error(e, string.Format("Error while populating behavior type for '{0}', ID='{1}'", flow.Name, flow.ComponentRegistrationId));
                    }
                }
            }
        }
    }
}
