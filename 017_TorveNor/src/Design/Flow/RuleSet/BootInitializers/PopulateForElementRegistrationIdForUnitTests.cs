/*
 * Boot initializer that fills in the missing element registration id on stored unit tests. It does
 * anything only if at least one unit test has a null for_element_registration_id. It then goes
 * through a fixed list of flow set behavior types and fetches every element registration whose
 * behavior_type equals that type's full name. For each registration it looks in the folder
 * "<EntityFolderID>-UnitTests" for unit tests with a null id and an extension type that matches
 * the element kind. Each of those gets the registration's id and is stored. Tests that already
 * have an id are never fetched or changed, so running it again skips them.
 */
using System;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;

using Decisions.FlowSets;
using Microsoft.CSharp;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.RuleSet.BootInitializers
{
    public class PopulateForElementRegistrationIdForUnitTests : IInitializable
    {
        public void Initialize()
        {
            ORM<Design.Flow.Service.Debugging.UnitTest> orm = new ORM<Design.Flow.Service.Debugging.UnitTest>();

            // One count query avoids scanning every behavior type when nothing needs filling.
            if (orm.GetCount(new WhereCondition[] { new FieldWhereCondition("for_element_registration_id", QueryMatchType.IsNull) }, false) > 0)
            {
                FillForElementRegistrationId(typeof(FlowSetHierarchyRule));
                FillForElementRegistrationId(typeof(FlowSetActionRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetDataReturnRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetExternalDataTruthTableBehavior));
                FillForElementRegistrationId(typeof(FlowSetRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetTemplateActionRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetTemplateDataReturnRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetTemplateExternalDataTruthTableBehavior));
                FillForElementRegistrationId(typeof(FlowSetTemplateLogicalRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetTemplateTruthTableBehavior));
                FillForElementRegistrationId(typeof(FlowSetTruthTableBehavior));
                FillForElementRegistrationId(typeof(FlowSetInterceptorRule));
                FillForElementRegistrationId(typeof(FlowSetTemplateInterceptRule));
                FillForElementRegistrationId(typeof(FlowSetTemplateFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetDataExtensionBehavior));
                FillForElementRegistrationId(typeof(FlowSetChangeDataFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetDataReturnRuleFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetPassthroughFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetDataReturnRuleTemplateFlowBehavior));
                FillForElementRegistrationId(typeof(FlowSetMatrixRuleBehavior));
                FillForElementRegistrationId(typeof(FlowSetTreeRuleBehavior));
            }
        }

        /// <summary>
        /// Matches registrations by the full type name stored in behavior_type, then fills each one
        /// by its id.
        /// </summary>
        internal static void FillForElementRegistrationId(Type behaviorType)
        {
            ORM<ElementRegistration> elementRuleOrm = new ORM<ElementRegistration>();
            foreach (ElementRegistration entity in elementRuleOrm.Fetch(new WhereCondition[] { new FieldWhereCondition("behavior_type", QueryMatchType.Equals, behaviorType.FullName) }, false, false))
            {
                FillForElementRegistrationId(entity.ComponentRegistrationId);
            }
        }

        internal static void FillForElementRegistrationId(string elementRegistrationId)
        {
            ORM<ElementRegistration> elementRegistrationOrm = new ORM<ElementRegistration>();
            ElementRegistration elem = elementRegistrationOrm.Fetch(elementRegistrationId);
            // Unit tests are expected in a folder named after the element's folder id with
            // "-UnitTests" appended.
            foreach (Design.Flow.Service.Debugging.UnitTest test in GetUnitTestsForFolder(elem.EntityFolderID + "-UnitTests", elem))
            {
                // Only an empty id is written, so an assigned test is never overwritten.
                if (string.IsNullOrEmpty(test.ForElementRegistrationId))
                {
                    test.ForElementRegistrationId = elem.ComponentRegistrationId;
                    test.Store();
                }
            }
        }


        /// <summary>
        /// Fetches unit tests in the folder that have no element id and whose extension_id_type
        /// matches this element kind.
        /// </summary>
        private static Design.Flow.Service.Debugging.UnitTest[] GetUnitTestsForFolder(string folderid, ElementRegistration elem)
        {
            string extensionTypeName = GetUnitTestExtensionTypeName(elem);

            ORM<Design.Flow.Service.Debugging.UnitTest> utorm = new ORM<Design.Flow.Service.Debugging.UnitTest>();
            return utorm.Fetch(new WhereCondition[] {
                new FieldWhereCondition("for_element_registration_id", QueryMatchType.IsNull), 
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderid), 
                new FieldWhereCondition("extension_id_type", QueryMatchType.Equals, extensionTypeName) }, false, false);
        }

        /// <summary>
        /// Checks flow first, then rule, then matrix rule; the first flag that is true picks the
        /// unit test data type, and null is returned when none is set.
        /// </summary>
        private static string GetUnitTestExtensionTypeName(ElementRegistration elem)
        {
            if (elem.IsFlow)
            {
                return typeof(Design.Flow.Service.Debugging.FlowUnitTestData).FullName;
            }
            else if (elem.IsRule)
            {
                return typeof(Design.Flow.Service.Debugging.RuleUnitTestData).FullName;
            }
            else if (elem.IsMatrixRule)
            {
                return typeof(Design.Flow.Service.Debugging.MatrixRuleUnitTestData).FullName;
            }
            return null;
            
        }
    }
}
