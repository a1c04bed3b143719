/*
 * Registers the rule-set feature with the platform at startup and supplies the "Rule Set" entry in
 * the new-item menu. Initialize ties search filters to three behavior types and registers a
 * sample-data provider, a gallery category, the registration factory under the Rule element type
 * and a toolbox element. The nested factory offers one creation item per folder and suggests a
 * name not yet used there. It passes the actual creation to FlowSetActionFactory.CreateFlowSet.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateRegistration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Components.Page;

namespace Decisions.FlowSets
{
    public class FlowSetInitializer : IInitializable
    {
        /// <summary>
        /// Name and NewEntityName are virtual so a subclass can rename the factory. CreateItem
        /// copies Name into FactoryName, so the item reports whichever factory produced it.
        /// </summary>
        class NewRegistrationFactory : INewRegistrationFactory
        {
            public virtual string Name { get { return RULE_SET_CATEGORY; } }
            public virtual string NewEntityName { get { return RULE_SET_CATEGORY; } }

            public NewRegistrationItem[] GetRegistrationItems(AbstractUserContext userContext, string folderId)
            {
                // Always a single item, whatever folder is given.
                return new NewRegistrationItem[] { CreateItem(folderId) };
            }

            private NewRegistrationItem CreateItem(string folderId)
            {
                return new NewRegistrationItem()
                {
                    Id = NEW_REGISTRATION_RULESET_ID,
                    Kind = "default",
                    Name = FlowSetInitializer.RULE_SET_CATEGORY,
                    SuggestedName = GetSuggestedName(folderId),
                    Icon = PlatformEntityImageProvision.GetEntityIcon("rule-set"),
                    IsFavorite = FavoritesManager.IsFavorite(FavoriteReferenceType.NewRegistrationTemplate, NEW_REGISTRATION_RULESET_ID, null),
                    CategoryName = RULE_SET_CATEGORY,
                    FactoryName = this.Name,
                    Description = "Allows you to create a set of Rules and Flows that are intended to work together in a process of complex data evaluation."
                };
            }

            private string GetSuggestedName(string folderId)
            {
                // A null folder lookup is treated as an empty folder. The names already in the
                // folder go to GetFreeIndexedName with the base name "Rule Set", so the suggested
                // name avoids them.
                IEnumerable<string> registratedReportNames = (Folder.GetEntitiesInFolder<Folder>(folderId) ?? new Folder[0])
                    .Select(r => r.EntityName);
                return StringUtils.GetFreeIndexedName(NewEntityName, registratedReportNames, true);
            }

            public NewRegistrationResult CreateRegistration(AbstractUserContext userContext, string folderId, string itemId, string providedName)
            {
                // Only the rule-set item id is handled, and any other id yields null. On success
                // the result pairs the kind "folder" with the new flow set's id.
                if (itemId == NEW_REGISTRATION_RULESET_ID)
                {
                    string newFlowSetId = FlowSetActionFactory.CreateFlowSet(userContext, folderId, providedName);
                    return new NewRegistrationResult("folder", newFlowSetId);
                }

                return null;
            }

            public bool HasItems(string folderId)
            {
                // Reports items for every folder, which matches GetRegistrationItems never
                // returning an empty array.
                return true;
            }
        }

        /// <summary>
        /// Same creation option under the name "Secondary"; it shares the item id, so it is not
        /// registered beside NewRegistrationFactory.
        /// </summary>
        class SecondaryRegistrationFactory : NewRegistrationFactory
        {
            public override string Name { get { return "Secondary"; } }
        }

        public const string NEW_REGISTRATION_RULESET_ID = "default:ruleset";
        public const string RULE_SET_CATEGORY = "Rule Set";

        public void Initialize()
        {
            // Each filter is keyed by the full type name of the behavior it serves, so renaming a
            // behavior type means its filter registration must follow.
            EntitySearchFiltersRegistry.RegisterBehaviorFilter(typeof(InterceptedRuleSetFlow).FullName, typeof(InterceptedRuleSetFlowBehaviorFilter).FullName);
            EntitySearchFiltersRegistry.RegisterBehaviorFilter(typeof(FlowSetTemplateFolderBehavior).FullName, typeof(FlowSetTemplateFolderBehaviorFilter).FullName);
            EntitySearchFiltersRegistry.RegisterBehaviorFilter(typeof(FlowSetFolderBehavior).FullName, typeof(FlowSetFolderBehaviorFilter).FullName);

            SampleDataRegistration.RegisterSampleProvider(new RuleSetSampleDataProvider());


            GalleryConstants.RegisterCustomCategory(ElementType.Rule.ToString(), RULE_SET_CATEGORY, 45);

            NewRegistrationFactories.RegisterFactory(ElementType.Rule.ToString(), new NewRegistrationFactory());

            // The second argument is an assembly-qualified type name held as a string. Only its
            // type part comes from FullName; the assembly part is fixed text.
            ConfigurationStorageService.RegisterToolboxElement(RuleSetsDesignerPart.NAME, typeof(Welnotec.Components.Page.RuleSetsDesignerPart).FullName + ", silverdark.components, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "DataTypes", ElementType.PageElement);
        }


    }
}
