/*
 * Tests the configuration storage service's new-registration gallery. They check which categories
 * (factories) each designer key lists and which items each category holds, in order. They also
 * create a registration from every item, favorite every item, and hide a template once it becomes
 * the default for its element type. Public tests delegate to private helpers, which query through
 * GetCategories and GetTemplates with the current user context and one fixed folder id. Helpers
 * that create registrations, favorites or default settings undo them in finally blocks, so a
 * failed assertion does not leave its own data behind for the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using JaltaTec.UnitTests.Tests.Services.ConfigurationStorage;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.ActionRuleFilter;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP.AspectInterceptor;
using TorveNor.Utilities.FrameworkUnitTests;
using Newtonsoft.Json;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Form.ComponentData.Composite.Behaviour;
using TorveNor.Design.Text;

namespace JaltaTec.UnitTests.Tests.Design
{
    /// <summary>
    /// Test class grouped under the "Configuration Storage" category; its constructor passes true
    /// to the AuthenticatedTest base.
    /// </summary>
    [FrameworkUnitTestCategory("Configuration Storage")]
    public class CreateRegistrationGalleryTests : AuthenticatedTest
    {
        #region Check Popular Categories

        /// <summary>
        /// Checks the Flow key's Primary factory item by item, so both the count and the order of
        /// the returned items must match.
        /// </summary>
        public void CheckFlow_PopularCategories()
        {
            var templates = GetTemplates("Flow", "Primary");
            // The length is asserted before indexing so a short result fails with a readable
            // message instead of an index error; the message serializes the whole array with
            // Json.NET to show what came back.
            FrameworkUnitTestAssertion.AssertEqual(templates.Length, 2, $"Only 2 items needed for flow. But got {templates.Length}: {JsonConvert.SerializeObject(templates)}");

            // Flow template
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Name, "Flow");
            // Items with a null Action are the ones ForEveryTemplate passes on to registration
            // creation; items with an Action are skipped there.
            FrameworkUnitTestAssertion.AssertIsNull(templates[0].Action, "Action should be null");
            // CategoryName can differ from both Name and FactoryName: this Primary item reports
            // "Default" as its category.
            FrameworkUnitTestAssertion.AssertEqual(templates[0].CategoryName, "Default");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].FactoryName, "Primary");

            // Simple Flow template
            FrameworkUnitTestAssertion.AssertEqual(templates[1].Name, "Simple Flow");
            FrameworkUnitTestAssertion.AssertIsNull(templates[1].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].CategoryName, "Simple");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].FactoryName, "Primary");

            // The second query is expected to return no items at all for this key.
            var templatesSecondary = GetTemplates("Flow", "Seconary");
            FrameworkUnitTestAssertion.AssertIsEmpty(templatesSecondary, "Should be no secondary items");
        }

        /// <summary>
        /// Rule is the only key here whose Secondary factory is expected to hold items: three
        /// Primary and two Secondary, each checked by position.
        /// </summary>
        public void CheckRule_PopularCategories()
        {
            var templates = GetTemplates("Rule", "Primary");
            // On a count mismatch the message joins the actual item names with "." so the extra or
            // missing entries can be seen.
            FrameworkUnitTestAssertion.AssertEqual(templates.Length, 3, $"Only 3 primary items needed for rule. But got {templates.Length}: {string.Join(".", templates.Select(item => item.Name))}");

            // Statement Rule template
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Name, "Statement Rule");
            FrameworkUnitTestAssertion.AssertIsNull(templates[0].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].CategoryName, "Statement Rule");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].FactoryName, "Primary");

            // Truth Table template
            FrameworkUnitTestAssertion.AssertEqual(templates[1].Name, "Truth Table");
            FrameworkUnitTestAssertion.AssertIsNull(templates[1].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].CategoryName, "Truth Table");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].FactoryName, "Primary");

            // Matrix Rule template
            FrameworkUnitTestAssertion.AssertEqual(templates[2].Name, "Matrix Rule");
            FrameworkUnitTestAssertion.AssertIsNull(templates[2].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[2].CategoryName, "Matrix Rule");
            FrameworkUnitTestAssertion.AssertEqual(templates[2].FactoryName, "Primary");

            // Secondary items are checked the same way as Primary ones; their FactoryName is
            // "Secondary", which shows that FactoryName reports the factory that was queried.
            var templatesSecondary = GetTemplates("Rule", "Secondary");
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary.Length, 2, $"Only 2 secondary items needed for rule. But got {templatesSecondary.Length}: {string.Join(".", templatesSecondary.Select(item => item.Name))}");

            // Rule Chain template
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[0].Name, "Rule Chain");
            FrameworkUnitTestAssertion.AssertIsNull(templatesSecondary[0].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[0].CategoryName, "Rule Chain");
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[0].FactoryName, "Secondary");

            // Rule Set template
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[1].Name, "Rule Set");
            FrameworkUnitTestAssertion.AssertIsNull(templatesSecondary[1].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[1].CategoryName, "Rule Set");
            FrameworkUnitTestAssertion.AssertEqual(templatesSecondary[1].FactoryName, "Secondary");
        }

        /// <summary>
        /// Report's Primary factory holds a Report item and a Page item; the Page item's
        /// CategoryName is "Page/Dashboard", not its Name.
        /// </summary>
        public void CheckReport_PopularCategories()
        {
            var templates = GetTemplates("Report", "Primary");
            FrameworkUnitTestAssertion.AssertEqual(templates.Length, 2, $"Only 2 primary items needed for report. But got {templates.Length}: {string.Join(".", templates.Select(item => item.Name))}");

            // Report Flow template
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Name, "Report");
            FrameworkUnitTestAssertion.AssertIsNull(templates[0].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].CategoryName, "Report");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].FactoryName, "Primary");

            // Page template - in Page/Dashboard
            FrameworkUnitTestAssertion.AssertEqual(templates[1].Name, "Page");
            FrameworkUnitTestAssertion.AssertIsNull(templates[1].Action, "Action should be null");
            // The same Page item, with the same category, is expected again under the Form key
            // below.
            FrameworkUnitTestAssertion.AssertEqual(templates[1].CategoryName, "Page/Dashboard");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].FactoryName, "Primary");

            var templatesSecondary = GetTemplates("Report", "Seconary");
            FrameworkUnitTestAssertion.AssertIsEmpty(templatesSecondary, "Should be no secondary items");
        }

        /// <summary>
        /// Form's Primary factory pairs the Form item from "Normal Form" with the same Page item
        /// used by Report.
        /// </summary>
        public void CheckForm_PopularCategories()
        {
            var templates = GetTemplates("Form", "Primary");
            FrameworkUnitTestAssertion.AssertEqual(templates.Length, 2, $"Only 2 primary items needed for form. But got {templates.Length}: {string.Join(".", templates.Select(item => item.Name))}");

            // Normal Form template
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Name, "Form");
            FrameworkUnitTestAssertion.AssertIsNull(templates[0].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].CategoryName, "Normal Form");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].FactoryName, "Primary");

            // Page template - in Page/Dashboard
            FrameworkUnitTestAssertion.AssertEqual(templates[1].Name, "Page");
            FrameworkUnitTestAssertion.AssertIsNull(templates[1].Action, "Action should be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].CategoryName, "Page/Dashboard");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].FactoryName, "Primary");

            var templatesSecondary = GetTemplates("Form", "Seconary");
            FrameworkUnitTestAssertion.AssertIsEmpty(templatesSecondary, "Should be no secondary items");
        }

        /// <summary>
        /// DataTypes/Integration items are action items: each must carry an Action whose Name
        /// equals the item Name, and their CategoryName is not checked.
        /// </summary>
        public void CheckDataTypes_Integration()
        {
            var templates = GetTemplates("DataTypes/Integration", "Primary");
            FrameworkUnitTestAssertion.AssertEqual(templates.Length, 3, $"Only 3 primary items needed for DataTypes/Integration. But got {templates.Length}: {string.Join(".", templates.Select(item => item.Name))}");

            // User Defined Types templates
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Name, "Defined Data Structure");
            // Because Action is set, ForEveryTemplate filters these items out, and
            // CreateRegistrationAndAssert returns early for any id starting with "action:".
            FrameworkUnitTestAssertion.AssertNotNull(templates[0].Action, "Action should not be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].Action.Name, "Defined Data Structure");
            FrameworkUnitTestAssertion.AssertEqual(templates[0].FactoryName, "Primary");


            FrameworkUnitTestAssertion.AssertEqual(templates[1].Name, "Database Structure");
            FrameworkUnitTestAssertion.AssertNotNull(templates[1].Action, "Action should not be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].Action.Name, "Database Structure");
            FrameworkUnitTestAssertion.AssertEqual(templates[1].FactoryName, "Primary");

            FrameworkUnitTestAssertion.AssertEqual(templates[2].Name, "Value List");
            FrameworkUnitTestAssertion.AssertNotNull(templates[2].Action, "Action should not be null");
            FrameworkUnitTestAssertion.AssertEqual(templates[2].Action.Name, "Value List");
            FrameworkUnitTestAssertion.AssertEqual(templates[2].FactoryName, "Primary");

            var templatesSecondary = GetTemplates(ElementType.Flow.ToString(), "Seconary");
            FrameworkUnitTestAssertion.AssertIsEmpty(templatesSecondary, "Should be no secondary items");
        }

        #endregion Check Popular Categories

        #region CheckCategories

        /// <summary>
        /// Lists the factory names the Flow key must expose; AssertCategories compares them as
        /// sets, so order here does not matter.
        /// </summary>
        public void CheckFlow_Categories()
        {
            var expected = new[]
            {
                "Primary",
                "Favorites",
                "Default",
                "Simple",
                "Repository Actions",
                "Advanced",
                "Converters",
                "For Forms",
                "For Reports/Pages",
                "Case/State Flows",
                "BPMN",
                "Unit Tests"
            };

            // ElementType.Flow.ToString() yields the member name "Flow", the same key the
            // string-based tests above use.
            AssertCategories(ElementType.Flow.ToString(), expected);
        }

        /// <summary>
        /// Rule categories include both Primary and Secondary, matching the two non-empty factories
        /// checked in CheckRule_PopularCategories.
        /// </summary>
        public void CheckRule_Categories()
        {
            var expected = new[]
            {
                "Primary",
                "Secondary",
                "Favorites",
                "Statement Rule",
                "Truth Table",
                "Matrix Rule",
                "Rule Chain",
                "Rule Set",
                "Expression",
                "Sequential Rule",
                "Rule Extension",
                "Unit Tests"
            };

            // Rule categories are requested with the ElementType.Rule member name as the key.
            AssertCategories(ElementType.Rule.ToString(), expected);
        }

        /// <summary>
        /// Report categories include Page/Dashboard, which also appears in the Form list below.
        /// </summary>
        public void CheckReport_Categories()
        {
            var expected = new[]
            {
                "Primary",
                "Favorites",
                "Report",
                "Page/Dashboard",
                "Diagram Tile"
            };

            // Report categories are requested with the ElementType.ReportData member name, while
            // the item tests above use the literal "Report".
            AssertCategories(ElementType.ReportData.ToString(), expected);
        }

        /// <summary>
        /// Form categories include one per form kind that DefaultTemplatesAreNotDisplayed also
        /// exercises, such as End Form, Form Background and Data Repeater.
        /// </summary>
        public void CheckForm_Categories()
        {
            var expected = new[]
            {
                "Primary",
                "Favorites",
                "Normal Form",
                "Simple Form",
                "Page/Dashboard",
                "Form Background",
                "End Form",
                "User Control",
                "Data Repeater",
                "Data Form",
                "External Form Reference",
                "Javascript Control"
            };

            // Form categories are requested with the ElementType.User member name.
            AssertCategories(ElementType.User.ToString(), expected);
        }

        /// <summary>
        /// DataTypes/Integration has no ElementType member here, so the key is passed as a literal.
        /// </summary>
        public void CheckDataTypesIntegration_Categories()
        {
            var expected = new[]
            {
                "Primary",
                "Favorites",
                "User Defined Types",
                "Configuration Extension",
                "XML/JSON/CSV",
                "Database Integration",
                "External Services",
            };

            AssertCategories("DataTypes/Integration", expected);
        }

        #endregion CheckCategories

        #region DefaultTemplate

        /// <summary>
        /// Each CheckCreationEvery test runs CheckCreationForAllElementTypeTemplates for one key,
        /// which creates and deletes a registration from every non-action item of every category.
        /// </summary>
        public void CheckCreationEvery_FlowTemplate()
        {
            CheckCreationForAllElementTypeTemplates("Flow");
        }

        public void CheckCreationEvery_RuleTemplate()
        {
            CheckCreationForAllElementTypeTemplates("Rule");
        }

        public void CheckCreationEvery_ReportTemplate()
        {
            CheckCreationForAllElementTypeTemplates("Report");
        }

        public void CheckCreationEvery_FormTemplate()
        {
            CheckCreationForAllElementTypeTemplates("Form");
        }

        public void CheckCreationEvery_TextMergeTemplate()
        {
            // For TextMerge, CreateRegistrationAndAssert skips the FromTemplateId comparison on
            // "template" items.
            CheckCreationForAllElementTypeTemplates(ElementType.TextMerge.ToString());
        }

        /// <summary>
        /// Each IsDisplayedInSuitableCategory test turns a freshly created registration into a
        /// template and expects it back in the gallery category it came from.
        /// </summary>
        public void FlowTemplate_IsDisplayedInSuitableCategory()
        {
            TemplateIsDisplayedInSuitableCategory(ElementType.Flow);
        }

        public void RuleTemplate_IsDisplayedInSuitableCategory()
        {
            TemplateIsDisplayedInSuitableCategory(ElementType.Rule);
        }

        public void FormTemplate_IsDisplayedInSuitableCategory()
        {
            TemplateIsDisplayedInSuitableCategory(ElementType.User);
        }

        public void PageTemplate_IsDisplayedInSuitableCategory()
        {
            TemplateIsDisplayedInSuitableCategory(ElementType.Page);
        }

        /// <summary>
        /// Builds one Page and one ReportData template in the ReportData gallery and checks that
        /// each vanishes from its named category once it is the default.
        /// </summary>
        public void Report_DefaultTemplateIsNotDisplayed()
        {
            var categoryElementType = ElementType.ReportData;
            var testCases = new[]
            {
                (categoryElementType, ElementType.Page, "Page/Dashboard"),
                (categoryElementType, ElementType.ReportData, "Report")
            };

            // Every DefaultTemplateIsNotDisplayed call creates its own template, so this Page case
            // and the matching tuple below use different registrations.
            DefaultTemplateIsNotDisplayed(ElementType.ReportData, ElementType.Page, "Page/Dashboard");

            // Each tuple holds the element type whose gallery is queried, the element type of the
            // template, and the category name to look in.
            foreach ((var category, var elementType, var caregoryName) in testCases)
            {
                DefaultTemplateIsNotDisplayed(category, elementType, caregoryName);
            }
        }

        /// <summary>
        /// Unlike the ReportData test, each case names a behavior type, and the category to look in
        /// is read from that behavior's Category property.
        /// </summary>
        public void DefaultTemplatesAreNotDisplayed()
        {
            var testCases = new[]
            {
                (ElementType.User, ElementType.User, typeof(DefaultFormBehavior)),
                (ElementType.User, ElementType.EndForm, typeof(EndFormBehavior)),
                (ElementType.User, ElementType.FormBackground, typeof(FormBackgroundBehavior)),
                (ElementType.User, ElementType.HTMLTemplateForm, typeof(UserDefinedFormBehavior)),
                (ElementType.User, ElementType.RepeaterForm, typeof(DataRepeaterFormBehavior)),
                (ElementType.User, ElementType.CompositeControlForm, typeof(CompositeControlsFormBehavior)),
                (ElementType.Flow, ElementType.Flow, typeof(DefaultFlowBehavior)),
                (ElementType.Rule, ElementType.Rule, typeof(DefaultRuleBehavior)),
                (ElementType.Rule, ElementType.TruthTable, typeof(DefaultTruthTableBehaviour)),
                (ElementType.Rule, ElementType.RuleTable, typeof(RuleTableBehavior)),
                (ElementType.TextMerge, ElementType.TextMerge, typeof(DefaultTextMergeBehavior)),
            };

            foreach ((var categories, var elementType, var behaviorType) in testCases)
            {
                // The third element is a Type, so the overload that reads the category from the
                // behavior is chosen.
                DefaultTemplateIsNotDisplayed(categories, elementType, behaviorType);
            }
        }

        /// <summary>
        /// For each listed element type, with no behavior filter, the element-type query must
        /// return at least one registration item from the fixed folder.
        /// </summary>
        public void ThereAreTemplatesForElementTypes()
        {
            var userContext = UserContextHolder.GetCurrent();
            var folderId = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
            var elementTypes = new[]
            {
                ElementType.Action,
                ElementType.Flow,
                ElementType.WebService,
                ElementType.MessageQueue,
                ElementType.Rule,
                ElementType.TruthTable,
                ElementType.RuleTable,
                ElementType.TextMerge,
                ElementType.User,
                ElementType.HTMLTemplateForm,
                ElementType.RepeaterForm,
                ElementType.CompositeControlForm,
                ElementType.EndForm,
                ElementType.FormBackground,
                ElementType.JavascriptControl,
                ElementType.ReportData,
                ElementType.Page
            };

            foreach (var elementType in elementTypes)
            {
                // This is a separate service call from GetNewRegistrationItems; it is keyed by
                // ElementType instead of an action key and factory name.
                var templates = ConfigurationStorageService.Instance.GetNewRegistrationItemsForElementType(userContext, folderId, elementType);
                FrameworkUnitTestAssertion.AssertNotEmpty(templates, $"There are no registration items for ElementType = {elementType}");
            }
        }

        /// <summary>
        /// Like ThereAreTemplatesForElementTypes, but each query is narrowed to one behavior, given
        /// by its full type name.
        /// </summary>
        public void ThereAreTemplatesForNotUserSettableBehavior()
        {
            var userContext = UserContextHolder.GetCurrent();
            var folderId = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
            var notUserSettable = new[]
            {
                (ElementType.User , typeof(TileFormBehavior)),
                (ElementType.Rule , typeof(ActionRuleFilterBehavior)),
                (ElementType.Flow , typeof(AfterServiceInterceptorFlowBehavior)),
            };

            foreach ((var elementType, var behaviorType) in notUserSettable)
            {
                // The behavior is passed by FullName, the same form CreateTemplate stores and
                // CreateRegistrationAndAssert compares against registration.BehaviorType.
                var templates = ConfigurationStorageService.Instance.GetNewRegistrationItemsForElementType(userContext, folderId, elementType, behaviorType.FullName);
                FrameworkUnitTestAssertion.AssertNotEmpty(templates, $"There are no registration items for ElementType = {elementType}, Behavior = {behaviorType.FullName}");
            }
        }

        #endregion DefaultTemplate

        #region CerateNewRegistration

        /// <summary>
        /// Each favorite test runs CheckAddEveryItemToFavorite for one key.
        /// </summary>
        public void CheckAddEveryItemToFavorite_Flow()
        {
            CheckAddEveryItemToFavorite("Flow");
        }

        public void CheckAddEveryItemToFavorite_Rule()
        {
            CheckAddEveryItemToFavorite("Rule");
        }

        public void CheckAddEveryItemToFavorite_Form()
        {
            CheckAddEveryItemToFavorite("Form");
        }

        public void CheckAddEveryItemToFavorite_Report()
        {
            CheckAddEveryItemToFavorite("Report");
        }

        public void CheckAddEveryItemToFavorite_DataTypesIntegration()
        {
            CheckAddEveryItemToFavorite("DataTypes/Integration");
        }

        /// <summary>
        /// Clears the key's favorites, then favorites each non-action item in turn. Each favorite
        /// is read back through FavoriteRegistrationFactory, checked, and used to create a
        /// registration before being removed again.
        /// </summary>
        private void CheckAddEveryItemToFavorite(string actionKey)
        {
            // Arrange.
            var favoriteFactory = new FavoriteRegistrationFactory(actionKey);
            // Existing favorites are removed first so that each lookup below sees only the item
            // favorited in that iteration.
            var favorites = favoriteFactory.GetRegistrationItems(userContext, "69e3998a-68ac-11e6-9c89-002713cdf0f6");
            foreach (var favorite in favorites)
            {
                ConfigurationStorageService.Instance.RemoveFavorite(userContext, favorite.Id);
            }

            // The callback receives the factory the item was listed under, which is later used for
            // the registration name and failure info.
            ForEveryTemplate(actionKey, (factory, template) =>
            {
                // Act.
                ConfigurationStorageService.Instance.AddFavorite(userContext, template.Id, template.Name);
                // The finally block removes the favorite even if an assertion or the creation
                // fails, so the next item starts with an empty favorites list.
                try
                {
                    // The favorite is matched by Id, which the favorites factory is expected to
                    // keep equal to the source item's Id.
                    var favorite = favoriteFactory.GetRegistrationItems(userContext, "69e3998a-68ac-11e6-9c89-002713cdf0f6").FirstOrDefault(favorite => favorite.Id == template.Id);

                    // Assert.
                    FrameworkUnitTestAssertion.AssertEqual(favorite.CategoryName, template.CategoryName);
                    // A favorited item keeps its original CategoryName but reports "Favorites" as
                    // its FactoryName.
                    FrameworkUnitTestAssertion.AssertEqual(favorite.FactoryName, "Favorites");
                    FrameworkUnitTestAssertion.AssertNotNull(favorite, $"New Registration with id \"{template.Id}\" should be favorited");
                    // Creation goes through the same path as
                    // CheckCreationForAllElementTypeTemplates, but with the item returned by the
                    // favorites factory.
                    CreateRegistrationAndAssert(actionKey, factory, favorite);
                }
                finally
                {
                    ConfigurationStorageService.Instance.RemoveFavorite(userContext, template.Id);
                }
            });
        }

        #endregion CerateNewRegistration

        #region Default Hidden

        /// <summary>
        /// Overload for cases whose category name is given directly; the template is created with
        /// no behavior, so CreateTemplate passes a null behavior name.
        /// </summary>
        private void DefaultTemplateIsNotDisplayed(ElementType categoryElementType, ElementType templateElementType, string category)
        {
            var templateId = CreateTemplate(templateElementType, null);
            DefaultTemplateIsNotDisplayed(categoryElementType, templateElementType, templateId, category);
        }

        /// <summary>
        /// Overload that takes the category from the behavior type's Category property, read
        /// through TypeUtilities.InvokeInstanceFunc as IDesignerBehavior, and creates the template
        /// with that behavior.
        /// </summary>
        private void DefaultTemplateIsNotDisplayed(ElementType categoryElementType, ElementType templateElementType, Type behavior)
        {
            var category = TypeUtilities.InvokeInstanceFunc<IDesignerBehavior, string>(behavior, (instance) =>
                instance.Category);
            var templateId = CreateTemplate(templateElementType, behavior);
            DefaultTemplateIsNotDisplayed(categoryElementType, templateElementType, templateId, category);
        }

        /// <summary>
        /// Saves the current default template, checks that the new template is listed, makes it the
        /// default and checks that it is no longer listed, then restores the saved default and
        /// deletes the template.
        /// </summary>
        private void DefaultTemplateIsNotDisplayed(ElementType categoryElementType, ElementType templateElementType, string templateId, string category)
        {
            // The second argument is null here and in both Set calls, so the same default setting
            // is read, changed and restored.
            var originalDefaultTemplate = DesignerSettings.GetDefaultTemplateForElementType(templateElementType, null);
            try
            {
                // Gallery item ids for stored templates take the form "template:" plus the
                // registration id; CreateRegistrationAndAssert strips that same prefix.
                var isExist = CategoryHasTemplateWithId(categoryElementType, category, $"template:{templateId}");
                FrameworkUnitTestAssertion.Assert(isExist, $"Template {templateId} should be visible in Category {category}");

                // Making the template the default for its element type is the only change between
                // the two lookups, so the second assertion ties hiding to the default setting.
                DesignerSettings.SetDefaultTemplateForElementType(templateElementType, null, templateId);

                var noExist = !CategoryHasTemplateWithId(categoryElementType, category, $"template:{templateId}");
                FrameworkUnitTestAssertion.Assert(noExist, $"Template {templateId} should be hidden in Category {category}");
            }
            finally
            {
                // The saved default is written back before the template registration is deleted,
                // and both run even if an assertion above failed.
                DesignerSettings.SetDefaultTemplateForElementType(templateElementType, null, originalDefaultTemplate);
                new ORM<ElementRegistration>().Delete(templateId);
            }
        }

        /// <summary>
        /// Creates a registration in the fixed folder with configuration data and an optional
        /// behavior, then adds ElementType.Template to its ElementAttribute and stores it. This is
        /// the same marking step TemplateIsDisplayedInSuitableCategory performs before expecting
        /// the registration to appear in the gallery.
        /// </summary>
        private static string CreateTemplate(ElementType elementType, Type behaviorType)
        {
            var orm = new ORM<ElementRegistration>();
            // A new Guid in the name keeps each created template's name distinct, including
            // repeated cases within one test.
            var name = $"Default test {elementType} {Guid.NewGuid()}";
            var folderId = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
            var templateId = ElementRegistrationUtils.CreateWithConfigurationData(folderId, name, null, elementType, behaviorType?.FullName).ComponentRegistrationId;
            var userContext = UserContextHolder.GetCurrent();
            var registrationOfTemplate = ConfigurationStorageService.GetInternal(userContext, templateId);
            // Add returns the updated attribute value, which is assigned back before the
            // registration is stored.
            registrationOfTemplate.ElementAttribute = registrationOfTemplate.ElementAttribute.Add(ElementType.Template);
            orm.Store(registrationOfTemplate);
            return templateId;
        }

        #endregion Default Hidden

        #region Template in Category

        /// <summary>
        /// For each category except those whose names start with Favorites, Primary or Secondary,
        /// and for each non-action item other than "default:ruleset", this helper creates a
        /// registration and marks it as a template. It then looks for it in the same category and
        /// creates a second registration from it, whose FromTemplateId must point back.
        /// </summary>
        private void TemplateIsDisplayedInSuitableCategory(ElementType elementType)
        {
            var userContext = UserContextHolder.GetCurrent();
            var categoryType = elementType.ToString();
            var folderId = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
            var orm = new ORM<ElementRegistration>();
            // The filter matches by prefix, so any category whose name merely starts with one of
            // the three names is dropped as well.
            var categories = FilterServiceAndDefinedCategories(GetCategories(categoryType));
            foreach (var category in categories)
            {
                // "default:ruleset" is excluded because CreateRegistrationAndAssert treats that id
                // as creating a folder rather than an element registration.
                var criteriaForAllNotDefaultTemplateItems = new Func<NewRegistrationItem, bool>((item) =>
                    item.Action == null && item.Id != "default:ruleset");
                // categoryType is the element type's member name, used both as the action key here
                // and when creating registrations below.
                var templates = GetTemplates(categoryType, category.Name).Where(criteriaForAllNotDefaultTemplateItems);
                foreach (var template in templates)
                {
                    // Arrange
                    var name = $"{category.Name} {template.Name} {Guid.NewGuid()}";
                    var info = $"Category: {category.Name}, Template: {template.Name}.";
                    // Both results start null so the finally block deletes only the registrations
                    // that were actually created.
                    NewRegistrationResult newRegistration = null;
                    NewRegistrationResult fromNewRegistration = null;
                    try
                    {
                        // Act
                        newRegistration = ConfigurationStorageService.Instance.CreateNewRegistration(userContext,
                            folderId, categoryType, template.CategoryName, template.Id, name);
                        var registration = ConfigurationStorageService.GetInternal(userContext, newRegistration.RegistrationId);
                        registration.ElementAttribute = registration.ElementAttribute.Add(ElementType.Template);
                        orm.Store(registration);
                        // The lookup uses the enum whose ToString is categoryType, so it queries
                        // the same gallery the item came from.
                        var isExist = CategoryHasTemplateWithId(elementType, category.Name, $"template:{registration.ComponentRegistrationId}");
                        FrameworkUnitTestAssertion.Assert(isExist, $"New template is not found for {info}");
                        // The second creation uses the new template's "template:" id under the
                        // same category, with the fixed name "From Template".
                        fromNewRegistration = ConfigurationStorageService.Instance.CreateNewRegistration(userContext,
                            folderId, categoryType, template.CategoryName, $"template:{registration.ComponentRegistrationId}", "From Template");
                        var fromRegistration = ConfigurationStorageService.GetInternal(userContext, fromNewRegistration.RegistrationId);
                        // FromTemplateId holds the plain registration id, without the "template:"
                        // prefix used in the gallery id.
                        FrameworkUnitTestAssertion.AssertEqual(registration.ComponentRegistrationId, fromRegistration.FromTemplateId);
                        ElementRegistrationAssertion.AssertOpenSession(fromRegistration);
                    }
                    catch (Exception x)
                    {
                        // Any exception is passed to AssertAlways with the category and template
                        // info and the exception message, so the report names the failing item.
                        FrameworkUnitTestAssertion.AssertAlways($"{info} Exception: {x.Message}");
                    }
                    finally
                    {
                        // Each of the two registrations is deleted independently, so a failure
                        // after the first creation still removes that one.
                        if (newRegistration != null)
                        {
                            orm.Delete(newRegistration.RegistrationId);
                        }
                        if (fromNewRegistration != null)
                        {
                            orm.Delete(fromNewRegistration.RegistrationId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether the given category of the element type's gallery lists an item with
        /// exactly this id; the caller supplies any "template:" prefix.
        /// </summary>
        private bool CategoryHasTemplateWithId(ElementType elementType, string categoryName, string templateId)
        {
            var templates = GetTemplates(elementType.ToString(), categoryName);
            return templates.Any(item => item.Id == templateId);
        }

        #endregion Template in Category

        #region Assert

        /// <summary>
        /// Runs CreateRegistrationAndAssert for each non-action item of each category under the
        /// key, including Primary, Secondary and Favorites.
        /// </summary>
        private void CheckCreationForAllElementTypeTemplates(string actionKey)
        {
            ForEveryTemplate(actionKey, (category, template) =>
            {
                CreateRegistrationAndAssert(actionKey, category, template);
            });
        }

        /// <summary>
        /// Creates one registration from a gallery item and checks it by id kind. "action:" items
        /// only need a non-null Action, "default:ruleset" must yield a folder, and other items must
        /// yield a registration with the given name, folder and basic element type. Behavior and
        /// template items get an extra check on the behavior type or source template.
        /// </summary>
        private void CreateRegistrationAndAssert(string actionKey, NewRegistrationFactory category, NewRegistrationItem template)
        {
            var orm = new ORM<ElementRegistration>();
            var folderId = "69e3998a-68ac-11e6-9c89-002713cdf0f6";
            var userContext = UserContextHolder.GetCurrent();
            var name = $"{category.Name} {template.Name} {Guid.NewGuid()}";
            var info = $"Category: {category.Name}, Template: {template.Name}.";
            NewRegistrationResult result = null;
            try
            {
                // The return is inside the try, so the finally block still runs; result is null
                // there, so nothing is deleted.
                if (template.Id.StartsWith("action:"))
                {
                    FrameworkUnitTestAssertion.AssertNotNull(template.Action, "Action should not be null");
                    return;
                }
                result = ConfigurationStorageService.Instance.CreateNewRegistration(userContext,
                    folderId, actionKey, template.CategoryName, template.Id, name);
                // For "default:ruleset" the returned RegistrationId is looked up through
                // FolderService, and its name and parent folder are checked.
                if (template.Id == "default:ruleset")
                {
                    var folder = FolderService.Instance.GetByID(userContext, result.RegistrationId);
                    FrameworkUnitTestAssertion.AssertNotNull(folder, $"{info} Element has not been created.");
                    FrameworkUnitTestAssertion.AssertEqual(folder.EntityName, name);
                    FrameworkUnitTestAssertion.AssertEqual(folder.EntityFolderID, folderId);
                }
                else
                {
                    var registration = ConfigurationStorageService.GetInternal(userContext, result.RegistrationId);
                    // A behavior item's id is "behavior:" followed by the behavior's full type
                    // name; for example "behavior:A.B" becomes "A.B" and must equal
                    // registration.BehaviorType.
                    if (template.Kind == "behavior")
                    {
                        var behaviorType = template.Id.Substring("behavior:".Length);
                        FrameworkUnitTestAssertion.AssertEqual(registration.BehaviorType, behaviorType);
                    }
                    // For template items other than TextMerge, the created registration must
                    // record its source; for example "template:abc" must give FromTemplateId
                    // "abc".
                    if (template.Kind == "template" && template.ElementType != ElementType.TextMerge)
                    {
                        var templateId = template.Id.Substring("template:".Length);
                        FrameworkUnitTestAssertion.AssertEqual(registration.FromTemplateId, templateId);
                    }
                    FrameworkUnitTestAssertion.AssertNotNull(registration, $"{info} Element has not been created.");
                    FrameworkUnitTestAssertion.AssertEqual(registration.Name, name);
                    FrameworkUnitTestAssertion.AssertEqual(registration.EntityFolderID, folderId);
                    // The registration's basic element type must equal the element type the
                    // gallery item reports.
                    FrameworkUnitTestAssertion.AssertEqual(registration.GetBasicElementType(), template.ElementType);
                    ElementRegistrationAssertion.AssertOpenSession(registration);
                }
            }
            catch (Exception x)
            {
                FrameworkUnitTestAssertion.AssertAlways($"{info} Exception: {x.Message}");
            }
            finally
            {
                // Cleanup matches the creation kind: a folder for "default:ruleset" goes through
                // FolderService, and any other created registration is deleted through the ORM.
                if (template.Id == "default:ruleset" && result != null)
                {
                    FolderService.Instance.Delete(userContext, result.RegistrationId);
                }
                else if (result != null)
                {
                    orm.Delete(result.RegistrationId);
                }
            }
        }

        /// <summary>
        /// Visits every category of the key, then every item in it with a null Action. An item
        /// listed under more than one factory is visited once per factory.
        /// </summary>
        private void ForEveryTemplate(string actionKey, Action<NewRegistrationFactory, NewRegistrationItem> action)
        {
            // The categories are fetched once and materialized before the loop; items are fetched
            // again for each category.
            var factories = GetCategories(actionKey)
                .ToList();
            foreach (var category in factories)
            {
                // Action items are filtered out here, so callbacks only see items that create
                // registrations.
                var templates = GetTemplates(actionKey, category.Name).
                    Where((item) => item.Action == null);
                foreach (var template in templates)
                {
                    action(category, template);
                }
            }
        }

        /// <summary>
        /// Compares the actual category names with the expected set and reports missing and extra
        /// names in one message. Extras are tolerated only if every one of them starts with "User
        /// Defined [". For example, expected {Primary, Favorites} against actual {Primary, User
        /// Defined [X]} fails only with "Missing next categories: Favorites.".
        /// </summary>
        private void AssertCategories(string templateType, IEnumerable<string> expected)
        {
            var info = new StringBuilder();
            var actual = GetCategories(templateType).Select(item => item.Name).ToList();
            // Except works on sets, so duplicates are ignored and order does not matter; it is
            // deferred, so it is re-evaluated at each use below.
            var missing = expected.Except(actual);
            if (missing.Any())
            {
                info.Append("Missing next categories: " + string.Join(",", missing) + ".");
            }
            var redundantCategories = actual.Except(expected);
            // When any extra name lacks the prefix, the message lists all extra names, including
            // the tolerated "User Defined [" ones.
            var unknown = redundantCategories.Any(c => !c.StartsWith("User Defined ["));
            if (unknown)
            {
                info.Append("Unknown categories: " + string.Join(",", redundantCategories));
            }
            // A single assertion covers both conditions, so one failure can report missing and
            // unknown categories together.
            FrameworkUnitTestAssertion.Assert(!missing.Any() && !unknown, info.ToString());
        }

        #endregion Assert

        #region Actions

        /// <summary>
        /// Lists the new-registration factories (gallery categories) for a key, using the current
        /// user context and the fixed folder id.
        /// </summary>
        private NewRegistrationFactory[] GetCategories(string templateType)
        {
            return ConfigurationStorageService.Instance.GetNewRegistrationCategories(UserContextHolder.GetCurrent(), "69e3998a-68ac-11e6-9c89-002713cdf0f6", templateType);
        }

        /// <summary>
        /// Lists the items of one named factory under a key, using the same user context and folder
        /// as GetCategories.
        /// </summary>
        private NewRegistrationItem[] GetTemplates(string actionKey, string factoryName)
        {
            return ConfigurationStorageService.Instance.GetNewRegistrationItems(UserContextHolder.GetCurrent(), "69e3998a-68ac-11e6-9c89-002713cdf0f6", actionKey, factoryName);
        }

        /// <summary>
        /// Drops any factory whose name starts with Favorites, Primary or Secondary, leaving the
        /// categories that own their items.
        /// </summary>
        private NewRegistrationFactory[] FilterServiceAndDefinedCategories(NewRegistrationFactory[] factories)
        {
            string[] removeCategories = { "Favorites", "Primary", "Secondary" };
            return factories.Where((category) => !removeCategories.Any((toRemove) =>
                category.Name.StartsWith(toRemove))).ToArray();
        }

        #endregion Actions

        /// <summary>
        /// Passes true to the AuthenticatedTest base constructor.
        /// </summary>
        public CreateRegistrationGalleryTests() : base(true)
        {
        }
    }
}
