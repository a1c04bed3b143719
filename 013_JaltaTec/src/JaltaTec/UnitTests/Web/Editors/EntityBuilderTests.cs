/*
 * Tests the entity builder on the unit test page of one stored rule. Each test opens the rule
 * designer by a fixed id and name, opens the unit test runner and then opens the builder for the
 * "group" input. Pick selects an existing group and checks the input's label. Define types a new
 * name and checks the label. Clear types a name, clears it, defines and expects a validation
 * dialog.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using JaltaTec.UnitTests.Web.Designers.Rule;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using static JaltaTec.UnitTests.CapabilitiesHandling;

namespace JaltaTec.UnitTests.Web.Editors
{
    [FrameworkUnitTestCategory("Designer")]
    public class EntityBuilderTests : BaseUnitTest
    {
        /// <summary>
        /// The designer is opened with this id and name together, so both must refer to the same
        /// stored rule, and that rule needs an input named "group".
        /// </summary>
        private const string ENTITYBUILDER_RULE_ID = "1ae1ea79-167f-439d-af98-64521101f9a7";
        private const string ENTITYBUILDER_RULE_NAME = "EntityBuilderRule";
        
        [Test]
        public void Pick()
        {
            // The second argument to RunTest is a predicate on the browser capabilities that is
            // false for firefox and internet explorer.
            WebTestRunner.RunTest(remoteDriver =>
            {
                var waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);
                var designer = new RuleDesignerPage(remoteDriver, ENTITYBUILDER_RULE_ID, ENTITYBUILDER_RULE_NAME);
                var unitTestsRunner = designer.OpenUnitTestsPage();

                unitTestsRunner.OpenEntityBuilder("group")
                    .Pick("Administrators")
                    .ClickPickButton();

                // The label of the "group" input must show the picked group's name once the
                // builder's pick button has been clicked.
                unitTestsRunner.EnsurePropertyEditorLabel("group", "Administrators");
            },
            caps => caps.GetBrowserName() != "firefox" && caps.GetBrowserName() != "internet explorer");
        }

        [Test]
        public void Define()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);
                var designer = new RuleDesignerPage(remoteDriver, ENTITYBUILDER_RULE_ID, ENTITYBUILDER_RULE_NAME);
                var unitTestsRunner = designer.OpenUnitTestsPage();

                // The single pair fills the EntityName field, and that same text, "myGroup", is
                // what the label check below expects after defining.
                unitTestsRunner.OpenEntityBuilder("group")
                    .Define(new DataPair[]{new ("EntityName", "myGroup")})
                    .ClickDefineButton();

                unitTestsRunner.EnsurePropertyEditorLabel("group", "myGroup");
            },
            caps => caps.GetBrowserName() != "firefox" && caps.GetBrowserName() != "internet explorer");
        }
        
        [Test]
        public void Clear()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);
                var designer = new RuleDesignerPage(remoteDriver, ENTITYBUILDER_RULE_ID, ENTITYBUILDER_RULE_NAME);
                var unitTestsRunner = designer.OpenUnitTestsPage();

                var editor = unitTestsRunner.OpenEntityBuilder("group")
                    .Define(new DataPair[]{new ("EntityName", "myGroup")});

                // After the clear link empties the typed name, defining with nothing entered must
                // produce exactly one validation issue, which is the default count that
                // EnsureValidationMessage looks for.
                editor.ClickClearLink()
                    .ClickDefineButton()
                    .EnsureValidationMessage();
            },
            caps => caps.GetBrowserName() != "firefox" && caps.GetBrowserName() != "internet explorer");
        }      
    }
}
