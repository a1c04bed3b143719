/*
 * Browser tests that change the stored portal settings and check that the rendered portal follows
 * them. One test toggles title-bar visibility and small-title options for four part types. The
 * other turns on password rules and watches the password editor in the Add Account dialog. Each
 * test reads the settings through ModuleSettingsAccessor before the browser run, copies the
 * original values into locals, then changes the same PortalSettings instance, saves it, refreshes
 * the browser and rebuilds the page models before asserting. A finally block writes the originals
 * back and saves again, so a failed assertion still leaves the shared settings as they were found.
 */
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System;


namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest: BaseUnitTest
    {
        /// <summary>
        /// Takes four parts (base content, container, child and chromeless) through five settings
        /// states: the stored defaults, a mix of changed values, all headers hidden, all headers
        /// shown, and all small titles off. Each state builds on the one before it, so later
        /// expectations depend on flags set in earlier steps. The same four components are looked
        /// up by fixed ID after every reload.
        /// </summary>
        [Test]
        public void PagePartSettings()
        {
            // The settings are fetched outside RunTest, so the originals below are captured before
            // any change and stay in scope for the finally block inside the callback.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Each of these eight flags is changed at some step of the test, so each one needs its
            // original value kept here for restoring.
            bool baseContentHideTitleBar = portal.SilverPartBaseHideHeader;
            bool baseContentUseSmallTileBar = portal.SilverPartBaseSmallTitle;
            bool childHideTitleBar = portal.SilverPartChildHideHeader;
            bool childContentUseSmallTileBar = portal.SilverPartChildSmallTitle;
            bool chromelessHideTitleBar = portal.SilverPartChromelessHideHeader;
            bool chromelessUseSmallTileBar = portal.SilverPartChromelessSmallTitle;
            bool containerHideTitleBar= portal.SilverPartContainerHideHeader;
            bool containerUseSmallTileBar = portal.SilverPartContainerSmallTitle;

            // The try/finally sits inside the callback, so the settings are restored whether an
            // assertion throws or the run completes.
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Opens the page that holds the four parts under test. The wait for the portal
                    // spinner lets component lookups run only after loading finishes.
                    HomePage homePage = new HomePage(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "PagePartSettingsTest");
                    homePage.WaitForPortalSpinner();

                    // Get Part
                    FlowRunSilverPart flowRunSilverPartAsBaseContent = homePage.GetComponentByID<FlowRunSilverPart>("e8b4a272-50d7-40cd-9331-946a4134eb26");
                    // The same four component IDs are looked up again after every reload. A change
                    // to one ID must be repeated in every lookup block.
                    RichTextPart richTextPartAsContainer = homePage.GetComponentByID<RichTextPart>("70133258-8629-4245-aca5-722132ef9943");
                    ImagePart imagePartAsChild = homePage.GetComponentByID<ImagePart>("f48069fd-ebf6-4700-969f-d3a7f8e4334a");
                    NavigationTreePart NavigationTreePartAsChromeless = homePage.GetComponentByID<NavigationTreePart>("27f2f8a7-f3a9-41a2-a9b2-46990c5d1854");

                    // Confirms that each component really has the part type its variable names.
                    // The header checks below only mean something if, for example, the image part
                    // is rendered as a Child part and so follows the Child settings.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsBaseContent.IsPartTypeMatching("BaseContent"), "Fail: Part type is not matched with Expected Part type on flowRunSilverPartAsBaseContent. ");
                    FrameworkUnitTestAssertion.Assert(richTextPartAsContainer.IsPartTypeMatching("Container"), "Fail: Part type is not matched with Expected Part type on richTextPartAsContainer. ");
                    FrameworkUnitTestAssertion.Assert(imagePartAsChild.IsPartTypeMatching("Child"), "Fail: Part type is not matched with Expected Part type on imagePartAsChild.");
                    FrameworkUnitTestAssertion.Assert(NavigationTreePartAsChromeless.IsPartTypeMatching("Chromeless"), "Fail: Part type is not matched with Expected Part type on NavigationTreePartAsChromeless.");

                    // These checks assume the stored settings start at their defaults: base
                    // content, container and child show a title bar, and chromeless hides it. The
                    // captured originals are not consulted, so a site whose defaults were changed
                    // fails at this point.
                    FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsBaseContent.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Base Content 'Hide Title Bar' setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(!richTextPartAsContainer.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Container 'Hide Title Bar' setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(!imagePartAsChild.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Child 'Hide Title Bar' setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(NavigationTreePartAsChromeless.Header.IsTitleBarHidden, "Fail: Title bar is not hidden when Chromeless 'Hide Title Bar' setting is set to default.");

                    // Default small-title state: only the child part shows a small title bar. The
                    // chromeless part is not checked here because its title bar is hidden by
                    // default.
                    FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsBaseContent.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Base Content 'Use Small Title' setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(!richTextPartAsContainer.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Container 'Use Small Title' setting is set to default.");
                    FrameworkUnitTestAssertion.Assert(imagePartAsChild.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Child 'Use Small Title' setting is set to default.");

                    // change the setting with value changes
                    portal.SilverPartChromelessHideHeader = false;
                    portal.SilverPartBaseSmallTitle = true;
                    portal.SilverPartChromelessSmallTitle = true;
                    portal.SilverPartContainerSmallTitle = true;
                    // SaveSettings takes no argument, so the test relies on it storing the
                    // PortalSettings instance changed above. The refresh then lets the page render
                    // with the new values.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // After each refresh a new HomePage is built and every component is looked up
                    // again, instead of reusing page objects created before the reload.
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();

                    flowRunSilverPartAsBaseContent = homePage.GetComponentByID<FlowRunSilverPart>("e8b4a272-50d7-40cd-9331-946a4134eb26");
                    richTextPartAsContainer = homePage.GetComponentByID<RichTextPart>("70133258-8629-4245-aca5-722132ef9943");
                    imagePartAsChild = homePage.GetComponentByID<ImagePart>("f48069fd-ebf6-4700-969f-d3a7f8e4334a");
                    NavigationTreePartAsChromeless = homePage.GetComponentByID<NavigationTreePart>("27f2f8a7-f3a9-41a2-a9b2-46990c5d1854");

                    // Chromeless must now show its title bar, and that is what makes its
                    // small-title check below meaningful.
                    FrameworkUnitTestAssertion.Assert(!NavigationTreePartAsChromeless.Header.IsTitleBarHidden, "Fail: Title bar is still hidden when Chromeless 'Hide Title Bar' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsBaseContent.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Base Content 'Use Small Title' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(richTextPartAsContainer.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Container 'Use Small Title' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(NavigationTreePartAsChromeless.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Chromeless 'Use Small Title' setting is set to true.");

                    // Step three hides every header. The small-title flags keep their step-two
                    // values but are not asserted while the title bars are hidden.
                    portal.SilverPartBaseHideHeader = true;
                    portal.SilverPartChildHideHeader = true;
                    portal.SilverPartChromelessHideHeader = true;
                    portal.SilverPartContainerHideHeader = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    flowRunSilverPartAsBaseContent = homePage.GetComponentByID<FlowRunSilverPart>("e8b4a272-50d7-40cd-9331-946a4134eb26");
                    richTextPartAsContainer = homePage.GetComponentByID<RichTextPart>("70133258-8629-4245-aca5-722132ef9943");
                    imagePartAsChild = homePage.GetComponentByID<ImagePart>("f48069fd-ebf6-4700-969f-d3a7f8e4334a");
                    NavigationTreePartAsChromeless = homePage.GetComponentByID<NavigationTreePart>("27f2f8a7-f3a9-41a2-a9b2-46990c5d1854");

                    // All four headers must now be hidden, including base, child and container,
                    // which were visible in every earlier step.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsBaseContent.Header.IsTitleBarHidden, "Fail: Title bar is not hidden when Base Content 'Hide Title Bar' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(richTextPartAsContainer.Header.IsTitleBarHidden, "Fail: Title bar is not hidden when Container 'Hide Title Bar' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(imagePartAsChild.Header.IsTitleBarHidden, "Fail: Title bar is not hidden when Child 'Hide Title Bar' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(NavigationTreePartAsChromeless.Header.IsTitleBarHidden, "Fail: Title bar is not hidden when Chromeless 'Hide Title Bar' setting is set to true.");

                    // Step four shows every header again without touching the small-title flags,
                    // so the small-title state from step two becomes visible.
                    portal.SilverPartBaseHideHeader = false;
                    portal.SilverPartChildHideHeader = false;
                    portal.SilverPartChromelessHideHeader = false;
                    portal.SilverPartContainerHideHeader = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    flowRunSilverPartAsBaseContent = homePage.GetComponentByID<FlowRunSilverPart>("e8b4a272-50d7-40cd-9331-946a4134eb26");
                    richTextPartAsContainer = homePage.GetComponentByID<RichTextPart>("70133258-8629-4245-aca5-722132ef9943");
                    imagePartAsChild = homePage.GetComponentByID<ImagePart>("f48069fd-ebf6-4700-969f-d3a7f8e4334a");
                    NavigationTreePartAsChromeless = homePage.GetComponentByID<NavigationTreePart>("27f2f8a7-f3a9-41a2-a9b2-46990c5d1854");

                    FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsBaseContent.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Base Content 'Hide Title Bar' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!richTextPartAsContainer.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Container 'Hide Title Bar' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!imagePartAsChild.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Child 'Hide Title Bar' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!NavigationTreePartAsChromeless.Header.IsTitleBarHidden, "Fail: Title bar is hidden when Chromeless 'Hide Title Bar' setting is set to false.");

                    // All four parts expect a small title. Base, container and chromeless were set
                    // true in step two, and child kept the default that was already small. If the
                    // child default were off, the child check here would fail even though this
                    // test never sets that flag before this point.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPartAsBaseContent.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Base Content 'Use Small Title' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(richTextPartAsContainer.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Container 'Use Small Title' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(NavigationTreePartAsChromeless.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Chromeless 'Use Small Title' setting is set to true.");
                    FrameworkUnitTestAssertion.Assert(imagePartAsChild.Header.IsTitleBarSmall, "Fail: Small title bar is not displayed when Child 'Use Small Title' setting is set to true.");


                    // Step five turns every small-title flag off. All headers are still shown from
                    // step four, so all four parts are expected to show regular title bars.
                    portal.SilverPartChildSmallTitle = false;
                    portal.SilverPartBaseSmallTitle = false;
                    portal.SilverPartChromelessSmallTitle = false;
                    portal.SilverPartContainerSmallTitle = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();

                    flowRunSilverPartAsBaseContent = homePage.GetComponentByID<FlowRunSilverPart>("e8b4a272-50d7-40cd-9331-946a4134eb26");
                    richTextPartAsContainer = homePage.GetComponentByID<RichTextPart>("70133258-8629-4245-aca5-722132ef9943");
                    imagePartAsChild = homePage.GetComponentByID<ImagePart>("f48069fd-ebf6-4700-969f-d3a7f8e4334a");
                    NavigationTreePartAsChromeless = homePage.GetComponentByID<NavigationTreePart>("27f2f8a7-f3a9-41a2-a9b2-46990c5d1854");

                    // With small titles off, even the child part, which started small by default,
                    // must show a regular title bar.
                    FrameworkUnitTestAssertion.Assert(!flowRunSilverPartAsBaseContent.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Base Content 'Use Small Title' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!richTextPartAsContainer.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Container 'Use Small Title' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!NavigationTreePartAsChromeless.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Chromeless 'Use Small Title' setting is set to false.");
                    FrameworkUnitTestAssertion.Assert(!imagePartAsChild.Header.IsTitleBarSmall, "Fail: Small title bar is displayed when Child 'Use Small Title' setting is set to false.");
                }
                finally
                {
                    // resetting values with initial settings
                    portal.SilverPartBaseHideHeader = baseContentHideTitleBar;
                    // Restores every flag from the locals captured before the run and saves once.
                    // No refresh follows, because the browser is not checked again.
                    portal.SilverPartBaseSmallTitle = baseContentUseSmallTileBar;
                    portal.SilverPartChildHideHeader = childHideTitleBar;
                    portal.SilverPartChildSmallTitle = childContentUseSmallTileBar;
                    portal.SilverPartChromelessHideHeader = chromelessHideTitleBar;
                    portal.SilverPartChromelessSmallTitle = chromelessUseSmallTileBar;
                    portal.SilverPartContainerHideHeader = containerHideTitleBar;
                    portal.SilverPartContainerSmallTitle = containerUseSmallTileBar;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Turns on the four password rules one at a time: minimum length 5, mixed case, symbol and
        /// number. Each time it reopens the Add Account dialog, types a value that breaks only the
        /// newest rule, then adds text that satisfies it. With all four rules on, it clears the
        /// field and builds a valid password piece by piece, checking that the count of fatal
        /// validations drops by one for each rule that is met.
        /// </summary>
        [Test]
        public void PasswordSettings()
        {
            // The four password settings are read before the browser run, so their original values
            // are available to the finally block.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            int minPassword = portal.MinPasswordChars;
            bool upperAndLowerCase = portal.IsUpperLowerCase;
            bool symbols = portal.IsSymbole;
            bool number = portal.IsNumber;

            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    HomePage homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    homePage.WaitForPortalSpinner();

                    PortalActionsBar actionBar = new PortalActionsBar(homePage);
                    // The action bar must be loaded before Create Account can be clicked. The
                    // check is given a wait of 5.
                    FrameworkUnitTestAssertion.Assert(actionBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on 'Accounts Page' of 'Accounts' folder");

                    // Opens the Add Account dialog through the secondary 'All' group of the action
                    // bar. The dialog is then located by its title.
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    homePage.WaitForPortalSpinner();
                    PropertyGridDialog createUser = new PropertyGridDialog(homePage, "Add Account", true, true);
                    // The password editor is found by its data label. Every later reopen repeats
                    // this lookup against the new dialog.
                    PasswordTextModeEditor password = createUser.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");
                    password.Text = "abc";
                    // Before any setting changes, 'abc' must produce no validation. The test
                    // therefore expects the stored minimum length to allow three characters and no
                    // composition rule to be on.
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog, when entered value as 'abc'.");

                    // Each rule is saved, the browser refreshed and the dialog reopened from the
                    // action bar, so the new dialog comes from a page loaded after the save.
                    portal.MinPasswordChars = 5;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    createUser = new PropertyGridDialog(homePage, "Add Account", true, true);
                    password = createUser.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");

                    // The failure messages describe the value after the next assignment as
                    // 'abcde', so setting Text is expected to add to the field's content rather
                    // than replace it. With a minimum of 5, 'abc' has three characters and fails.
                    // Adding 'de' reaches five, and the validation must clear.
                    password.Text = "abc";
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password must be at least 5 characters"), "Fail: Password field does not has expected validation on 'Add Account' property grid dialog after entering value as 'abc', when 'Min Password Chars' setting is set To 5.");

                    password.Text = "de";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog after entering value as 'abcde', when 'Min Password Chars' setting is set To 5.");


                    portal.IsUpperLowerCase = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    createUser = new PropertyGridDialog(homePage, "Add Account", true, true);
                    password = createUser.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");

                    // 'abcde' is long enough but all lower case, so only the new mixed-case rule
                    // fails. Appending 'F' gives 'abcdeF' and clears it.
                    password.Text = "abcde";
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password must Contain Upper and Lower case"), "Fail: Password field does not has expected validation on 'Add Account' property grid dialog after entering value as 'abcde', when 'Require Upper And Lower Case' setting is set To true.");

                    password.Text = "F";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog after entering value as 'abcdeF', when 'Require Upper And Lower Case' setting is set To true.");


                    portal.IsSymbole = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    createUser = new PropertyGridDialog(homePage, "Add Account", true, true);
                    password = createUser.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");

                    // 'abcdE' already has five characters and both cases, which leaves the symbol
                    // rule as the only one failing. The ';' added next supplies the symbol.
                    password.Text = "abcdE";
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password must Contain Symbol"), "Fail: Password field does not has expected validation on 'Add Account' property grid dialog after entering value as 'abcdE', when 'Require Symbols' setting is set To true.");

                    password.Text = ";";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog after entering value as 'abcdE;', when 'Require Symbols' setting is set To true.");


                    portal.IsNumber = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();

                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    actionBar = new PortalActionsBar(homePage);
                    actionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    createUser = new PropertyGridDialog(homePage, "Add Account", true, true);
                    password = createUser.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");

                    // 'abcE}' meets the length, both cases and a symbol, so only the number rule
                    // fails until '0' is added.
                    password.Text = "abcE}";
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password must Contain number"), "Fail: Password field does not has expected validation on 'Add Account' property grid dialog after entering value as 'abcE}', when 'Require Numbers' setting is set To true.");

                    password.Text = "0";
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog after entering value as 'abcdE;0', when 'Require Numbers' setting is set To true.");

                    // With all four rules on, an empty field breaks every one of them, which gives
                    // four fatal validations.
                    password.Clear();
                    password.WaitUntilSpinnerGone();
                    password.Validation.AssertFatalValidationsCount(4, "Not getting expected count of validation on password field after clearing its value.");

                    // Worked sequence: 'Ab' meets mixed case, leaving symbol, number and length
                    // (3). Adding a double quote leaves number and length (2). Adding '3' leaves
                    // only length, since 'Ab"3' has four of the five required characters (1).
                    // Adding 'r' makes five characters and clears all of them.
                    password.Text = "Ab";
                    password.Tabout();
                    password.Validation.AssertFatalValidationsCount(3, "Not getting expected count of validation on password field after entering text as 'Ab'.");
                    // Checks that a message is absent pass an explicit two-second span, while
                    // checks that a message is present call the overload without one.
                    FrameworkUnitTestAssertion.Assert(!password.Validation.HasValidationWithMessage("Password must Contain Upper and Lower case", TimeSpan.FromSeconds(2)), "Fail: Password field has Contains Upper and Lower case validation on 'Add Account' property grid dialog after entering value as 'Ab', when 'Require Upper And Lower Case' setting is set To true.");

                    password.Text = "\"";
                    // A Tab key press is sent to the editor before the count is taken, as Tabout
                    // was used after the previous entry.
                    password.SendKey(Keys.Tab);
                    password.Validation.AssertFatalValidationsCount(2, "Not getting expected count of validation on password field after entering text as 'Ab\"'.");
                    FrameworkUnitTestAssertion.Assert(!password.Validation.HasValidationWithMessage("Password must Contain Symbol", TimeSpan.FromSeconds(2)), "Fail: Password field has Require Symbols validation on 'Add Account' property grid dialog after entering value as 'Ab\"', when 'Require Symbols' setting is set To true.");

                    password.Text = "3";
                    password.Validation.AssertFatalValidationsCount(1, "Not getting expected count of validation on password field after entering text as 'Ab\"3'.");
                    FrameworkUnitTestAssertion.Assert(!password.Validation.HasValidationWithMessage("Password must Contain number", TimeSpan.FromSeconds(2)), "Fail: Password field has Require Numbers validation on 'Add Account' property grid dialog after entering value as 'Ab\"3', when 'Require Numbers' setting is set To true.");
                    // The length message must still be present: 'Ab"3' meets every composition
                    // rule but is one character short of five.
                    FrameworkUnitTestAssertion.Assert(password.Validation.HasValidationWithMessage("Password must be at least 5 characters"), "Fail: Password field does not has expected validation on 'Add Account' property grid dialog after entering value as 'Ab\"3', when 'Min Password Chars' setting is set To 5.");

                    password.Text = "r";
                    password.SendKey(Keys.Tab);
                    // 'Ab"3r' has five characters plus both cases, a symbol and a number, so no
                    // validation may remain.
                    FrameworkUnitTestAssertion.Assert(password.Validation.WaitUntilAllValidationsGone(5), "Fail: Password field has validation on 'Add Account' property grid dialog after entering value as 'Ab\"3r'");
                }
                finally
                {
                    //restoring original settings 
                    portal.MinPasswordChars = minPassword;
                    // Restores all four password settings and saves once. An assertion failure at
                    // any step still reaches this block.
                    portal.IsUpperLowerCase = upperAndLowerCase;
                    portal.IsSymbole = symbols;
                    portal.IsNumber = number;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }
    }
}
