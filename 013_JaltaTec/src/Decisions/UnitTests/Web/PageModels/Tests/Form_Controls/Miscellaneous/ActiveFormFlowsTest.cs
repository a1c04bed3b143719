/*
 * Drives two form flows in a browser through WebTestRunner and checks how their rules, data flows
 * and validations show on the rendered controls. Each test opens a RunFlowPage on the driver it is
 * handed and waits for the portal spinner. It then fetches controls by ID as typed page models and
 * asserts their visibility, enabled state, text and numbers. The first test checks the whole
 * startup state of a reporting form, then clicks an event button and types currency values to
 * check what rules and data flows derive from them. The second raises validations and clears them
 * with an event button. Assertions run strictly in order, so later checks depend on what earlier
 * steps left on the page.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using System.Linq;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Miscellaneous
{
    /// <summary>
    /// Puts the fixture under the two category names in the string array. The array size 2 must
    /// equal the number of initializer entries, or the attribute will not compile.
    /// </summary>
    [FrameworkUnitTestCategory(new string[2]
    {
        "Form Rules",
        "Active Form Flows"
    })]
    [TestFixture]
    public class ActiveFormFlowsTest : BaseUnitTest
    {
        // Opens one reporting form flow and walks it through three phases. First every startup
        // rule and data flow result is asserted, then 'Check My Work' is clicked, then currency
        // values are typed into the two data repeaters. The order matters because the click and
        // the typed values change the visibility, enabled state and totals that the earlier
        // assertions expect in their load-time state.
        [Test]
        public void FormControlTestWithNewRulePattern()
        {
            // All steps run inside the lambda, which receives the RemoteWebDriver that
            // WebTestRunner supplies. Every page model below is built from that one driver, so all
            // lookups and clicks act on the same browser session.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The ID string passed with the driver selects which flow the page runs. Every
                // control ID below is looked up on the page this opens, so they only resolve
                // against this flow's form.
                RunFlowPage activeFormFlowOi = new RunFlowPage(driver, "2317b660-d323-11ea-9ce5-902b34b3f4ae");
                // Waits for the portal spinner before the first lookup, so the controls below are
                // queried on the loaded form rather than while it is still loading.
                activeFormFlowOi.WaitForPortalSpinner();
                // Each lookup passes a control ID and names the page-model class in the type
                // argument. That class decides which checks the result offers, such as IsCollapsed
                // and ClickOnCollapseButton here, or the row lookups on DataRepeater further down.
                SilverHeaderPartContainer headerContainer = activeFormFlowOi.GetComponentByID<SilverHeaderPartContainer>("c7bb4954-93b6-42a5-9b95-95cf30dead81");
                SilverVerticalStack verticalStackPageHeader = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("0adefac4-57f1-497c-9d21-0f5bbecdabc3");
                // The header container must be loaded and collapsed at load, with IsCollapsed
                // given 5. Only after that state is confirmed does ClickOnCollapseButton expand
                // it, so the collapsed check has to stay above the click.
                FrameworkUnitTestAssertion.Assert(headerContainer.IsLoaded, "Fail: HeaderContainer control with HeaderTitle as Workflow Actions is not loaded on form");
                FrameworkUnitTestAssertion.Assert(headerContainer.IsCollapsed(5), "Fail: HeaderContainer with WorkFlow Actions is not collapsed at form load");
                // Expanding the container is needed before the three header buttons are checked,
                // because the visibility assertions that follow expect the expanded state.
                headerContainer.ClickOnCollapseButton();
                SilverButton buttonReturntoHome = activeFormFlowOi.GetComponentByID<SilverButton>("70d49786-e088-4a57-9397-7a4f29a3cd8a");
                SilverButton buttonStartOver = activeFormFlowOi.GetComponentByID<SilverButton>("4e42b921-d05a-49ba-9d1b-5df9a438211e");
                SilverButton buttonCancel = activeFormFlowOi.GetComponentByID<SilverButton>("fd33d093-9af3-469e-a464-ce7f06110a31");
                // 'Return To Home' and 'Clear & Start Over' must appear once the container is
                // expanded. 'Cancel Submission' must stay hidden, so expanding alone does not show
                // it; its startup visibility rule decides that.
                FrameworkUnitTestAssertion.Assert(buttonReturntoHome.IsVisibleWithWait(), "'Return To Home' button is not visible on the header container after expanding it.");
                FrameworkUnitTestAssertion.Assert(buttonStartOver.IsVisibleWithWait(), "'Clear & Start Over' button is not visible on the header container after expanding it.");
                FrameworkUnitTestAssertion.Assert(buttonCancel.IsHiddenWithWait(), "'Cancel Submission' button is expected to be hidden when visibility rule triggers at startup but it is visible.");
                // The stack holding 'Check My Work' must be visible at load. The button is then
                // checked for visibility and enabled state, because it is clicked after all
                // load-time checks and must be usable then.
                SilverVerticalStack schoolBoardVS = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("eca9a031-f0a3-4bd1-b754-dc6ac2be69a0");
                FrameworkUnitTestAssertion.Assert(schoolBoardVS.IsVisibleWithWait(), "Silver vertical stack named as 'Vertical Stack Check Work' which has 'Check My Work' event button is not visible on form load but it is hidden");
                SilverEventButton checkMyWorkEventButton = activeFormFlowOi.GetComponentByID<SilverEventButton>("cb3e0290-22fe-497b-9c75-407daffd10cb");
                FrameworkUnitTestAssertion.Assert(checkMyWorkEventButton.IsVisibleWithWait(), "Event button with text as 'Check My Work' is not visible on form load via visibility rule which triggers at startup.");
                FrameworkUnitTestAssertion.Assert(checkMyWorkEventButton.IsEnabledWithWait(), "Event button with text as 'Check My Work' is not enabled on form load.");
                // 'Continue' must be loaded and visible but disabled at load. The 'Check My Work'
                // click later enables it, and this load-time disabled check is what gives that
                // later enabled check its meaning.
                SilverButton continueButton = activeFormFlowOi.GetComponentByID<SilverButton>("1a6c0a66-6d56-4a46-bf4b-8e7e92f894df");
                FrameworkUnitTestAssertion.Assert(continueButton.IsLoaded, "'Continue' button is loaded on form.");
                FrameworkUnitTestAssertion.Assert(continueButton.IsVisibleWithWait(), "Silver button with text as 'Continue' is not visible on form load even when settings it visibility behavior as true at design time.");
                FrameworkUnitTestAssertion.Assert(continueButton.IsDisabledWithWait(), "Silver button with text as 'Continue' is not disabled on form load even when settings it behavior as disabled at design time, or it might get enabled via rule which should not trigger at startup.");
                // The confirm-expenditures stack starts hidden. The same ID is looked up again
                // further down. It is expected to turn visible after 'Check My Work' is clicked,
                // then hidden again once the total actual expenditure is set to 5.
                SilverVerticalStack verticalStackConfirmExpenditures = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("cd7a37d3-b325-472b-9870-bdb90e294fbb");
                FrameworkUnitTestAssertion.Assert(verticalStackConfirmExpenditures.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmExpenditures' is expected to be hidden when visibility rule triggered at startup and evaluates result as false but it is visible.");
                // The investment grid and the investment-percentage stack are the visible outcomes
                // of their startup rules. The investment confirmation stack just after is a hidden
                // outcome, so between them both branches of the startup visibility rules are
                // covered.
                SilverGrid tableInvestmentSummary = activeFormFlowOi.GetComponentByID<SilverGrid>("625d626b-c2a3-48a9-8c36-eed5fc40e553");
                FrameworkUnitTestAssertion.Assert(tableInvestmentSummary.IsVisibleWithWait(), "Silver grid layout named as 'InvestmentGrid' is expected to be visible when visibility rule triggered at startup and evaluates result as true but it is hidden.");
                SilverVerticalStack verticalStackInvestmentPercentageCalculation = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("e27f5666-8a40-4e9e-97bb-59682244854e");
                FrameworkUnitTestAssertion.Assert(verticalStackInvestmentPercentageCalculation.IsVisibleWithWait(), "Silver vertical stack named as 'Vertical Stack Investments Percentage' is expected to be visible when visibility rule triggered at startup and evaluates result as true but it is hidden.");
                // Both labels inside the percentage stack must be visible along with it. The
                // second one, lblInWisconsinInvestmentP, is kept for later: its Text is checked as
                // '0.00' at load and as '50.00' after both investment amounts are set.
                SilverLabel lblInWisconsinInvestments = activeFormFlowOi.GetComponentByID<SilverLabel>("11ab5c56-7b0c-49a3-a9ac-29cef82b517e");
                FrameworkUnitTestAssertion.Assert(lblInWisconsinInvestments.IsVisibleWithWait(), "Silver label with text as 'In Wisconsin Investment' present within silver vertical stack named as 'Vertical Stack Investments Percentage' is expected to be visible when vertical stack gets visible via visibility rule triggered at startup.");
                SilverLabel lblInWisconsinInvestmentP = activeFormFlowOi.GetComponentByID<SilverLabel>("95fc8a0b-b78a-4d50-943b-70fae7b44719");
                FrameworkUnitTestAssertion.Assert(lblInWisconsinInvestmentP.IsVisibleWithWait(), "Silver label as 'InWisconsinInvestmentPercentage' showing percentage value which is present within silver vertical stack named as 'Vertical Stack Investments Percentage' is expected to be visible when vertical stack gets visible via visibility rule triggered at startup.");
                // The investment confirmation stack starts hidden. The four currency box and label
                // pairs below are each checked hidden at load, one box and one label per pair.
                SilverVerticalStack verticalStackInvestmentConfirm = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("2597ad0e-059f-4815-a8d2-4704301f0987");
                FrameworkUnitTestAssertion.Assert(verticalStackInvestmentConfirm.IsHiddenWithWait(), "Silver vertical stack named as 'Vertical Stack Investments Percentage' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // First pair: the other-private-capital box and its label are both expected hidden
                // at load.
                SilverCurrencyBox currencyboxInvestmentOtherPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("de47a44b-6e36-4f8e-abc4-ca41229d2a00");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentOtherPrivate.IsHiddenWithWait(), "Silver currency box as 'Other Private Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                SilverLabel labelInvestmentOtherPrivate = activeFormFlowOi.GetComponentByID<SilverLabel>("f1d083d2-f71f-425a-b98a-b9ac842cb73c");
                FrameworkUnitTestAssertion.Assert(labelInvestmentOtherPrivate.IsHiddenWithWait(), "Silver label control name/text as 'Other Private Capital Label'/'Other Private Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // Second pair: the other-public-capital box and its label are both expected hidden
                // at load.
                SilverCurrencyBox currencyboxInvestmentOtherPublic = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("decc2405-cef1-4adb-b90e-da2e69406fb4");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentOtherPublic.IsHiddenWithWait(), "Silver currency box as 'Other Public Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                SilverLabel labelInvestmentOtherPublic = activeFormFlowOi.GetComponentByID<SilverLabel>("ce5819a7-5509-4ffa-a071-60852623bff1");
                FrameworkUnitTestAssertion.Assert(labelInvestmentOtherPublic.IsHiddenWithWait(), "Silver label control name/text as 'Other Public Capital Label'/'Other Public Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // Third pair: the recipient-capital box and its label are both expected hidden at
                // load.
                SilverCurrencyBox currencyboxInvestmentRecipient = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c0a3ee96-e6e3-4f2d-81d9-65c27b91f802");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentRecipient.IsHiddenWithWait(), "Silver currency box as 'Recipient Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                SilverLabel labelInvestmentRecipient = activeFormFlowOi.GetComponentByID<SilverLabel>("2ebae21d-d3cc-4085-b5d2-ecd158bf4160");
                FrameworkUnitTestAssertion.Assert(labelInvestmentRecipient.IsHiddenWithWait(), "Silver label control name/text as 'Recipient Capital Label'/'Recipient Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // Fourth pair: the NORNETIA funds-drawn box and its label are both expected hidden
                // at load.
                SilverCurrencyBox currencyboxInvestmentNORNETIA = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("4ead5b48-5c24-4c7b-89fd-90d320d2f9df");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentNORNETIA.IsHiddenWithWait(), "Silver currency box as 'NORNETIA Funds Drawn Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                SilverLabel labelInvestmentNORNETIA = activeFormFlowOi.GetComponentByID<SilverLabel>("beb73faa-673d-4ee2-8a4d-c72f2bae7161");
                FrameworkUnitTestAssertion.Assert(labelInvestmentNORNETIA.IsHiddenWithWait(), "Silver label control name/text as 'NORNETIA Funds Drawn Label'/'NORNETIA Funds Drawn ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // The confirmation stack and the four pairs above are looked up again by the same
                // IDs into the existing variables and asserted hidden a second time. Each
                // GetComponentByID call yields a page model for the ID, so the second round checks
                // the form as it stands at this point.
                verticalStackInvestmentConfirm = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("2597ad0e-059f-4815-a8d2-4704301f0987");
                FrameworkUnitTestAssertion.Assert(verticalStackInvestmentConfirm.IsHiddenWithWait(), "Silver vertical stack named as 'Vertical Stack Investments Percentage' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                currencyboxInvestmentOtherPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("de47a44b-6e36-4f8e-abc4-ca41229d2a00");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentOtherPrivate.IsHiddenWithWait(), "Silver currency box as 'Other Private Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                labelInvestmentOtherPrivate = activeFormFlowOi.GetComponentByID<SilverLabel>("f1d083d2-f71f-425a-b98a-b9ac842cb73c");
                FrameworkUnitTestAssertion.Assert(labelInvestmentOtherPrivate.IsHiddenWithWait(), "Silver label control name/text as 'Other Private Capital Label'/'Other Private Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                currencyboxInvestmentOtherPublic = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("decc2405-cef1-4adb-b90e-da2e69406fb4");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentOtherPublic.IsHiddenWithWait(), "Silver currency box as 'Other Public Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                labelInvestmentOtherPublic = activeFormFlowOi.GetComponentByID<SilverLabel>("ce5819a7-5509-4ffa-a071-60852623bff1");
                FrameworkUnitTestAssertion.Assert(labelInvestmentOtherPublic.IsHiddenWithWait(), "Silver label control name/text as 'Other Public Capital Label'/'Other Public Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                currencyboxInvestmentRecipient = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c0a3ee96-e6e3-4f2d-81d9-65c27b91f802");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentRecipient.IsHiddenWithWait(), "Silver currency box as 'Recipient Capital Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                labelInvestmentRecipient = activeFormFlowOi.GetComponentByID<SilverLabel>("2ebae21d-d3cc-4085-b5d2-ecd158bf4160");
                FrameworkUnitTestAssertion.Assert(labelInvestmentRecipient.IsHiddenWithWait(), "Silver label control name/text as 'Recipient Capital Label'/'Recipient Capital ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                currencyboxInvestmentNORNETIA = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("4ead5b48-5c24-4c7b-89fd-90d320d2f9df");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentNORNETIA.IsHiddenWithWait(), "Silver currency box as 'NORNETIA Funds Drawn Currency Box' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");
                labelInvestmentNORNETIA = activeFormFlowOi.GetComponentByID<SilverLabel>("beb73faa-673d-4ee2-8a4d-c72f2bae7161");
                FrameworkUnitTestAssertion.Assert(labelInvestmentNORNETIA.IsHiddenWithWait(), "Silver label control name/text as 'NORNETIA Funds Drawn Label'/'NORNETIA Funds Drawn ($)' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as true.");

                // verticalStackCapexDiscrete is traced through all three phases. It is hidden here
                // at load and visible after 'Check My Work'. It hides again once both investment
                // amounts in the first repeater row are 5 and the investments confirmation-needed
                // check box has turned false.
                SilverVerticalStack verticalStackCapexDiscrete = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("36950fb8-7a83-47cb-ba81-bdd808060021");
                FrameworkUnitTestAssertion.Assert(verticalStackCapexDiscrete.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmInvestments' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false.");

                // The capex-discrete stack and its two labels start hidden. The value label's ID
                // is read again later as lblFlowActualCapexD, and that read goes through
                // GetValueViaJS rather than Text.
                SilverVerticalStack verticalStackActualCapexDiscrete = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("49bae0cf-86b4-4ae3-a083-6b624db2f2ae");
                FrameworkUnitTestAssertion.Assert(verticalStackActualCapexDiscrete.IsHiddenWithWait(), "Silver vertical stack named as 'Vertical Stack Capex Discrete' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false.");

                // Both labels inside the capex-discrete stack must be hidden with it, the caption
                // label first and then the value label.
                SilverLabel lblActualCapexDiscrete = activeFormFlowOi.GetComponentByID<SilverLabel>("14a673ab-e89a-4909-a0cb-0e52a6101760");
                FrameworkUnitTestAssertion.Assert(lblActualCapexDiscrete.IsHiddenWithWait(), "Silver label with text as 'Capital Expenditures' present within silver vertical stack named as 'Vertical Stack Capex Discrete' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                SilverLabel lblActualCapexDiscreteValue = activeFormFlowOi.GetComponentByID<SilverLabel>("ab096480-237b-4d93-8599-cc0eaf5ce1f6");
                FrameworkUnitTestAssertion.Assert(lblActualCapexDiscreteValue.IsHiddenWithWait(), "Silver label as 'Actual Capex (discrete)' showing value which is present within silver vertical stack named as 'Vertical Stack Capex Discrete' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                // The capex-discrete stack is fetched again by its ID and asserted hidden once
                // more before the leverage stacks are checked.
                SilverVerticalStack verticalStackActualCapex = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("58b681ae-2e49-4dda-94b8-5cb6bfd1248c");
                verticalStackActualCapexDiscrete = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("49bae0cf-86b4-4ae3-a083-6b624db2f2ae");
                FrameworkUnitTestAssertion.Assert(verticalStackActualCapexDiscrete.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmInvestments' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false.");

                // The simple and discrete leverage stacks mirror each other: each stack and both
                // of its labels must be hidden at load. Their value labels are later read through
                // GetValueViaJS and expected to hold '0.00' at every stage of the test.
                SilverVerticalStack verticalStackLeverageSimple = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("14955be6-59bd-4192-8c0c-c7004bc19ac3");
                FrameworkUnitTestAssertion.Assert(verticalStackLeverageSimple.IsHiddenWithWait(), "Silver vertical stack named as 'Vertical Stack Leverage Simple' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false.");

                SilverLabel lblLeverageSimple = activeFormFlowOi.GetComponentByID<SilverLabel>("ebb1e5f7-a1dd-4030-98fd-7996a91cfdbe");
                FrameworkUnitTestAssertion.Assert(lblLeverageSimple.IsHiddenWithWait(), "Silver label with text as 'Leverage' present within silver vertical stack named as 'Vertical Stack Leverage Simple' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                SilverLabel lblLeverageSimpleValue = activeFormFlowOi.GetComponentByID<SilverLabel>("f4fd93fe-3682-49e5-9db9-6fe1bcd7c63b");
                FrameworkUnitTestAssertion.Assert(lblLeverageSimpleValue.IsHiddenWithWait(), "Silver label as 'Leverage Total (Simple)' showing value which is present within silver vertical stack named as 'Vertical Stack Leverage Simple' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                // The discrete leverage stack gets the same three checks as the simple one: the
                // stack, its caption label and its value label must all be hidden.
                SilverVerticalStack verticalStackLeverageDiscrete = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("17ad3d38-0cea-4ac1-9d99-51bcbfd98d22");
                FrameworkUnitTestAssertion.Assert(verticalStackLeverageDiscrete.IsHiddenWithWait(), "Silver vertical stack named as 'Vertical Stack Leverage Discrete' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false.");

                SilverLabel lblLeverageDiscrete = activeFormFlowOi.GetComponentByID<SilverLabel>("8a9b0a4a-3bad-4743-b608-4997d8d19513");
                FrameworkUnitTestAssertion.Assert(lblLeverageDiscrete.IsHiddenWithWait(), "Silver label with text as 'Leverage' present within silver vertical stack named as 'Vertical Stack Leverage Discrete' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                SilverLabel lblLeverageDiscreteValue = activeFormFlowOi.GetComponentByID<SilverLabel>("ed75b658-8b65-415a-b9fa-ebb5db3b04f7");
                FrameworkUnitTestAssertion.Assert(lblLeverageDiscreteValue.IsHiddenWithWait(), "Silver label as 'Leverage Total (Discrete)' showing value which is present within silver vertical stack named as 'Vertical Stack Leverage Discrete' is expected to be hidden when vertical stack is hidden via visibility rule triggered at startup.");

                verticalStackActualCapex = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("58b681ae-2e49-4dda-94b8-5cb6bfd1248c");

                SilverCurrencyBox cbOtherPrivateCapital = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("20953ae6-948e-45cc-92a8-bd4a083344ec");
                FrameworkUnitTestAssertion.Assert(currencyboxInvestmentOtherPrivate.IsHiddenWithWait(), "Silver currency box as 'Other Private Capital Currency Box' is expected to be hidden on form load.");

                // The passthrough-expenditure stack is on the hidden side of its startup rule. The
                // required-artifacts stack just below is on the visible side, together with its
                // label and data repeater.
                SilverVerticalStack verticalStackPassthroughExpenditures = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("f95e5c49-52f5-4a6a-a1fd-2e3594dac7a1");
                FrameworkUnitTestAssertion.Assert(verticalStackPassthroughExpenditures.IsHiddenWithWait(), "Silver vertical stack named as 'PassthroughExpenditureVerticalStack' is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false but it is visible.");

                // The artifacts stack must be visible, and so must the label and data repeater
                // inside it. The repeater's rows are inspected further down through this same ID.
                SilverVerticalStack verticalStackArtifacts = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("d399c81d-15f1-47a4-974c-16ec653e0c25");
                FrameworkUnitTestAssertion.Assert(verticalStackArtifacts.IsVisibleWithWait(), "Silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible on form load when visibility rule triggered at startup and evaluates result as true but it is hidden.");

                SilverLabel lblArtifacts = activeFormFlowOi.GetComponentByID<SilverLabel>("58344540-2844-4308-8d54-9f657a7d99fa");
                FrameworkUnitTestAssertion.Assert(lblArtifacts.IsVisibleWithWait(), "Silver label with text as 'Required Supporting Documentation' present within silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible when vertical stack is visible via visibility rule triggered at startup but it is hidden.");

                // The artifacts repeater only needs to be visible here. Whether it is loaded is
                // checked later, just before its row controls are looked up through it.
                DataRepeater dataRepeaterArtifacts = activeFormFlowOi.GetComponentByID<DataRepeater>("204434fb-dc4e-45fc-a843-d4288576bccd");
                FrameworkUnitTestAssertion.Assert(dataRepeaterArtifacts.IsVisibleWithWait(), "'RequiredArtifactsDataRepeater' present within silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible when vertical stack is visible via visibility rule triggered at startup but it is hidden.");

                // The artifacts stack, its label and its repeater are fetched again by the same
                // IDs and re-asserted visible, so the visible state holds on a second lookup as
                // well.
                verticalStackArtifacts = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("d399c81d-15f1-47a4-974c-16ec653e0c25");
                FrameworkUnitTestAssertion.Assert(verticalStackArtifacts.IsVisibleWithWait(), "Silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible on form load when visibility rule triggered at startup and evaluates result as true but it is hidden.");

                lblArtifacts = activeFormFlowOi.GetComponentByID<SilverLabel>("58344540-2844-4308-8d54-9f657a7d99fa");
                FrameworkUnitTestAssertion.Assert(lblArtifacts.IsVisibleWithWait(), "Silver label with text as 'Required Supporting Documentation' present within silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible when vertical stack is visible via visibility rule triggered at startup but it is hidden.");

                dataRepeaterArtifacts = activeFormFlowOi.GetComponentByID<DataRepeater>("204434fb-dc4e-45fc-a843-d4288576bccd");
                FrameworkUnitTestAssertion.Assert(dataRepeaterArtifacts.IsVisibleWithWait(), "'RequiredArtifactsDataRepeater' present within silver vertical stack named as 'RequiredArtifactsVerticalStack' is expected to be visible when vertical stack is visible via visibility rule triggered at startup but it is hidden.");

                // Both direct-expenditure stacks must be visible, and so must the repeater inside
                // the second one. That repeater's rows are inspected next, and its total box is
                // the value typed into after 'Check My Work'.
                SilverVerticalStack verticalStackExpenditureDirect = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("0f86017e-78d0-4863-9514-e57bf558b22c");
                FrameworkUnitTestAssertion.Assert(verticalStackExpenditureDirect.IsVisibleWithWait(), "Silver vertical stack named as 'VerticalStackDirectExpenditureStandardSectionInstructions' is expected to be visible on form load when visibility rule triggered at startup and evaluates result as false but it is hidden.");

                SilverVerticalStack verticalStackAnotherExpenditureDirect = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("54dd6932-2b96-44c0-83e7-c679f80bba89");
                FrameworkUnitTestAssertion.Assert(verticalStackAnotherExpenditureDirect.IsVisibleWithWait(), "Silver vertical stack named as 'SomethingElseVerticalStackDirectExpenditure' is expected to be visible on form load when visibility rule triggered at startup and evaluates result as false but it is hidden.");

                // dataRepeaterDirectExpenditure is kept and used for every row lookup that
                // follows. Those lookups resolve IDs through the repeater rather than through the
                // page.
                DataRepeater dataRepeaterDirectExpenditure = activeFormFlowOi.GetComponentByID<DataRepeater>("e9f17dab-cbdb-4f10-9f4a-67cb80b29ef7");
                FrameworkUnitTestAssertion.Assert(dataRepeaterDirectExpenditure.IsVisibleWithWait(), "'Data Repeater - Direct Expenditure Data Repeater' present within silver vertical stack named as 'SomethingElseVerticalStackDirectExpenditure' is expected to be visible when vertical stack is visible via visibility rule triggered at startup but it is hidden.");

                // Confirm-expenditures is asserted hidden again after the direct-expenditure
                // section is checked, so it is still hidden just before the repeater row checks
                // begin.
                verticalStackConfirmExpenditures = activeFormFlowOi.GetComponentByID<SilverVerticalStack>("cd7a37d3-b325-472b-9870-bdb90e294fbb");
                FrameworkUnitTestAssertion.Assert(verticalStackConfirmExpenditures.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmExpenditures' is expected to be hidden when visibility rule triggered at startup and evaluates result as false but it is visible.");

                // The repeater is fetched again and must be loaded before its child controls are
                // looked up through it.
                dataRepeaterDirectExpenditure = activeFormFlowOi.GetComponentByID<DataRepeater>("e9f17dab-cbdb-4f10-9f4a-67cb80b29ef7");
                FrameworkUnitTestAssertion.Assert(dataRepeaterDirectExpenditure.IsLoaded, "'Direct Expenditure Data Repeater' is not loaded on the form");

                // Four currency boxes in the repeater row are asserted hidden at load. Three of
                // the same IDs are then fetched into new variables and asserted enabled, so hidden
                // and enabled are checked as separate properties of the same controls.
                SilverCurrencyBox cbOtherPrivateCapitalDRow = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("88ba275b-eb88-45b2-9a5d-9c77b736d16e");
                FrameworkUnitTestAssertion.Assert(cbOtherPrivateCapitalDRow.IsHiddenWithWait(), "Silver currency box as 'OtherPrivateCapital' within Direct Expenditure Data Repeater is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false but it is visible.");

                SilverCurrencyBox cbOtherPublicCapital = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("4dc77e65-a3a7-44b2-9371-139af4abbf58");
                FrameworkUnitTestAssertion.Assert(cbOtherPublicCapital.IsHiddenWithWait(), "Silver currency box as 'OtherPublicCapital' within Direct Expenditure Data Repeater is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false but it is visible.");

                SilverCurrencyBox cbRecipientCapital = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("9e5d7157-7a13-4426-8e54-d881f612a590");
                FrameworkUnitTestAssertion.Assert(cbRecipientCapital.IsHiddenWithWait(), "Silver currency box as 'RecipientCapital' within Direct Expenditure Data Repeater is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false but it is visible.");

                SilverCurrencyBox cbNORNETIAFundsDrawn = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("1c8ffde1-bfcf-4f99-ab4d-6b9fb3c3d046");
                FrameworkUnitTestAssertion.Assert(cbNORNETIAFundsDrawn.IsHiddenWithWait(), "Silver currency box as 'NORNETIAFundsDrawn' within Direct Expenditure Data Repeater is expected to be hidden on form load when visibility rule triggered at startup and evaluates result as false but it is visible.");

                // The re-fetch uses the same IDs as the hidden checks just above. Only the enabled
                // state is asserted through these new variables.
                SilverCurrencyBox cbOtherPrivateCapitalDRow1 = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("88ba275b-eb88-45b2-9a5d-9c77b736d16e");
                FrameworkUnitTestAssertion.Assert(cbOtherPrivateCapitalDRow1.IsEnabledWithWait(), "Silver currency box as 'OtherPrivateCapital' within Direct Expenditure Data Repeater is expected to be enabled on form load when visibility rule triggered at startup and evaluates result as false but it is disabled.");

                SilverCurrencyBox cbOtherPublicCapitalDRow1 = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("4dc77e65-a3a7-44b2-9371-139af4abbf58");
                FrameworkUnitTestAssertion.Assert(cbOtherPublicCapitalDRow1.IsEnabledWithWait(), "Silver currency box as 'OtherPublicCapital' within Direct Expenditure Data Repeater is expected to be enabled on form load when visibility rule triggered at startup and evaluates result as false but it is disabled.");

                SilverCurrencyBox cbRecipientCapitalDRow1= dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("9e5d7157-7a13-4426-8e54-d881f612a590");
                FrameworkUnitTestAssertion.Assert(cbRecipientCapitalDRow1.IsEnabledWithWait(), "Silver currency box as 'RecipientCapital' within Direct Expenditure Data Repeater is expected to be enabled on form load when visibility rule triggered at startup and evaluates result as false but it is disabled.");

                // The row's total-actual-expenditure box must be enabled because it is typed into
                // later. Its value is first asserted to be 0, and setting it to 5 then drives the
                // total box outside the repeater.
                SilverCurrencyBox cbTotalActualExpenditure = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("27c5e368-4387-4ed2-9088-0a5751139640");
                FrameworkUnitTestAssertion.Assert(cbTotalActualExpenditure.IsEnabledWithWait(), "Silver currency box as 'TotalActualExpenditures' within Direct Expenditure Data Repeater is expected to be enabled on form load when visibility rule triggered at startup and evaluates result as false but it is disabled.");

                // The investment repeater must be loaded before its two amount boxes are looked
                // up. Without a row index, these lookups are the first row's boxes, the same ones
                // later fetched per row and typed into, so both must be visible and enabled.
                DataRepeater dataRepeaterInvestmentExpenditure = activeFormFlowOi.GetComponentByID<DataRepeater>("49d34f21-a1a9-4010-805c-446f5516d442");
                FrameworkUnitTestAssertion.Assert(dataRepeaterInvestmentExpenditure.IsLoaded, "'Investment Expenditure Data Repeater' is not loaded on the form");

                // Each amount box gets a visibility check and an enabled check, one after the
                // other.
                SilverCurrencyBox cbWisconsinAmount = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmount.IsVisibleWithWait(), "Silver currency box as 'WisconsinAmount' within Investment Expenditure Data Repeater is expected to be visible on form load but it is hidden.");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmount.IsEnabledWithWait(), "Silver currency box as 'WisconsinAmount' within Investment Expenditure Data Repeater is expected to be enabled on form load but it is disabled when rule trigger at startup.");

                SilverCurrencyBox cbOutofStateAmount = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmount.IsVisibleWithWait(), "Silver currency box as 'OutofStateAmount' within Investment Expenditure Data Repeater is expected to be visible on form load but it is hidden.");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmount.IsEnabledWithWait(), "Silver currency box as 'OutofStateAmount' within Investment Expenditure Data Repeater is expected to be enabled on form load but it is disabled when rule trigger at startup.");

                // The artifacts repeater is fetched once more and must be loaded before its row
                // controls are looked up through it.
                dataRepeaterArtifacts = activeFormFlowOi.GetComponentByID<DataRepeater>("204434fb-dc4e-45fc-a843-d4288576bccd");
                FrameworkUnitTestAssertion.Assert(dataRepeaterArtifacts.IsLoaded, "'RequiredArtifactsDataRepeater' is not loaded on the form");

                // In the artifacts row, the file upload, replace-file check box, open-URL button,
                // artifact-type label and comment text box must all be enabled at load.
                SilverFileUpload fileUploadArtifactsDRow = dataRepeaterArtifacts.GetComponentByID<SilverFileUpload>("40b1ff5e-b737-4c14-8381-0c72d58d2767");
                FrameworkUnitTestAssertion.Assert(fileUploadArtifactsDRow.IsEnabledWithWait(), "File Upload control within RequiredArtifactsDataRepeater is expected to be enabled on form load when rule evaluates false and triggers at startup but it is disabled.");

                SilverCheckBox cbReplaceFileDRow = dataRepeaterArtifacts.GetComponentByID<SilverCheckBox>("c2366ac5-9a92-4dce-bbe4-f4c16ca1e683");
                FrameworkUnitTestAssertion.Assert(cbReplaceFileDRow.IsEnabledWithWait(), "CheckBox control with name as 'ReplaceFileBoolean' within RequiredArtifactsDataRepeater is expected to be enabled on form load when rule evaluates false and triggers at startup but it is disabled.");

                SilverHyperLinkButtonOpenURL buttonUrlArtifactsDRow = dataRepeaterArtifacts.GetComponentByID<SilverHyperLinkButtonOpenURL>("5470057b-408b-4b25-acd8-a022384e10e5");
                FrameworkUnitTestAssertion.Assert(buttonUrlArtifactsDRow.IsEnabledWithWait(), "SilverHyperLinkButtonOpenURL as 'Get Template/More Info' within RequiredArtifactsDataRepeater is expected to be enabled on form load when rule evaluates false and triggers at startup but it is disabled.");

                SilverLabel lblArtifactTypeArtifactsDRow = dataRepeaterArtifacts.GetComponentByID<SilverLabel>("4710b34c-aca8-437e-a9b6-90dbb8d01561");
                FrameworkUnitTestAssertion.Assert(lblArtifactTypeArtifactsDRow.IsEnabledWithWait(), "Label showing 'Artifact Type' value within RequiredArtifactsDataRepeater is expected to be enabled on form load when rule evaluates false and triggers at startup but it is disabled.");

                SilverTextBox tbArtifactCommentArtifactsDRow = dataRepeaterArtifacts.GetComponentByID<SilverTextBox>("fa37849f-695e-4f7b-aced-6122e755defd");
                FrameworkUnitTestAssertion.Assert(tbArtifactCommentArtifactsDRow.IsEnabledWithWait(), "TextBox as 'ArtifactComments' value within RequiredArtifactsDataRepeater is expected to be enabled on form load when rule evaluates false and triggers at startup but it is disabled.");

                // The sub-flow button in the same row is the one control here expected hidden
                // rather than enabled.
                SilverSubDataFlowButton buttonReplaceArtifactsDRow = dataRepeaterArtifacts.GetComponentByID<SilverSubDataFlowButton>("6bdfef7d-f1b8-424f-af28-13231161ffc1");
                FrameworkUnitTestAssertion.Assert(buttonReplaceArtifactsDRow.IsHiddenWithWait(), "SilverSubDataFlowButton within RequiredArtifactsDataRepeater is expected to be hidden on form load when rule evaluates false and triggers at startup but it is visible.");

                // The replace-file check box that was just asserted enabled is also asserted
                // hidden. Enabled and hidden are independent states, and both must hold at load.
                FrameworkUnitTestAssertion.Assert(cbReplaceFileDRow.IsHiddenWithWait(), "CheckBox control with name as 'ReplaceFileBoolean' within RequiredArtifactsDataRepeater is expected to be hidden on form load when rule evaluates false and triggers at startup but it is visible.");

                // The open-URL button must be visible as well as enabled, since it is clicked
                // further down to open a second window.
                FrameworkUnitTestAssertion.Assert(buttonUrlArtifactsDRow.IsVisibleWithWait(), "SilverHyperLinkButtonOpenURL as 'Get Template/More Info' within RequiredArtifactsDataRepeater is expected to be visible on form load but it is hidden.");


                // The two friendly-name labels are compared through Text with ==, which reads the
                // text once with no wait. The AssertUntilTextMatch calls further down either get a
                // time limit or are called without one.
                SilverLabel labelFlowFriendlyName = activeFormFlowOi.GetComponentByID<SilverLabel>("7d910040-416c-47fe-b4b1-6e3502726144");
                FrameworkUnitTestAssertion.Assert(labelFlowFriendlyName.Text == "Submit a Performance Report", "Text on silver label as 'FlowFriendlyName' does not match. Expected: 'Submit a Performance Report' and Actual: '" + labelFlowFriendlyName.Text + "'.");
                SilverLabel labelFlowFriendlyName2 = activeFormFlowOi.GetComponentByID<SilverLabel>("fc8d4683-530d-4391-aa07-d20ffd4d60e5");
                FrameworkUnitTestAssertion.Assert(labelFlowFriendlyName2.Text == "Project Financing & Expenditures Reporting", "Text on silver label as 'FlowFriendlyName' does not match. Expected: 'Project Financing & Expenditures Reporting' and Actual: '" + labelFlowFriendlyName2.Text + "'.");

                // The planned-expenditure box is disabled at load and holds 1250000, while the
                // total-actual box in the same row starts at 0. IsDoubleValueMatched takes a
                // number rather than a string for both checks.
                SilverCurrencyBox cbPlannedExpenditureDRow = dataRepeaterDirectExpenditure.GetComponentByID<SilverCurrencyBox>("aa330484-d161-47e7-abbd-3c39bf89b1ab");
                FrameworkUnitTestAssertion.Assert(cbPlannedExpenditureDRow.IsDisabledWithWait(), "Silver currency box as 'PlannedExpenditures' within Direct Expenditure Data Repeater is expected to be disabled on form load but it is enabled.");
                FrameworkUnitTestAssertion.Assert(cbPlannedExpenditureDRow.IsDoubleValueMatched(1250000), "'PlannedExpenditures' CurrencyBox value within Direct Expenditure Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbTotalActualExpenditure.IsDoubleValueMatched(0), "'TotalActualExpenditures' CurrencyBox value within Direct Expenditure Data Repeater does not matched on form load.");

                // The budget-category text box is disabled and must read 'Project Expenditures'.
                // AssertUntilTextMatch is given a 10-second TimeSpan for the text to match.
                SilverTextBox tbBudgetCategory = dataRepeaterDirectExpenditure.GetComponentByID<SilverTextBox>("cb27c4ce-64fd-4ce7-a659-768bdaddc586");
                FrameworkUnitTestAssertion.Assert(tbBudgetCategory.IsDisabledWithWait(), "Silver text box as 'BudgetCategory' within Direct Expenditure Data Repeater is expected to be disabled on form load but it is enabled.");
                tbBudgetCategory.AssertUntilTextMatch("Project Expenditures", "Value of 'BudgetCategory' text box present within Direct Expenditure Data Repeater does not match on form load", TimeSpan.FromSeconds(10));
                
                // The investment repeater must reach 5 rows within 10 seconds before rows are
                // fetched by index. The row count in the failure message comes from GetAllItems
                // when string.Format runs, which is before Assert is called, even when the check
                // passes.
                FrameworkUnitTestAssertion.Assert(dataRepeaterInvestmentExpenditure.MatchRowCountWithWait(5, TimeSpan.FromSeconds(10)), string.Format("Row count does not match on the Investment Data Repeater, Expected: '5' but Getting: '{0}'", dataRepeaterInvestmentExpenditure.GetAllItems().Count()));
                // The lookup without an index is assigned to the Row1 variable, and indexes 1 to 4
                // to Row2 through Row5. The row count checked above is what makes index 4 resolve.
                // The Row1 boxes are the ones typed into after 'Check My Work'.
                SilverCurrencyBox cbWisconsinAmountRow1 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74");
                SilverCurrencyBox cbWisconsinAmountRow2 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74", 1);
                SilverCurrencyBox cbWisconsinAmountRow3 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74", 2);
                SilverCurrencyBox cbWisconsinAmountRow4 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74", 3);
                SilverCurrencyBox cbWisconsinAmountRow5 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("e9371fb8-0408-4772-9410-02a6bdf1be74", 4);
                // All five WisconsinAmount boxes must start at 0. Only row 1 is changed later, so
                // the totals then checked equal that single value.
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmountRow1.IsDoubleValueMatched(0), "First row 'WisconsinAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmountRow2.IsDoubleValueMatched(0), "Second row 'WisconsinAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmountRow3.IsDoubleValueMatched(0), "Third row 'WisconsinAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmountRow4.IsDoubleValueMatched(0), "Fourth row 'WisconsinAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbWisconsinAmountRow5.IsDoubleValueMatched(0), "Fifth row 'WisconsinAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                // The OutofStateAmount column is fetched the same way: no index gives row 1 and
                // indexes 1 to 4 give rows 2 to 5. All five must start at 0 as well.
                SilverCurrencyBox cbOutofStateAmountRow1 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480");
                SilverCurrencyBox cbOutofStateAmountRow2 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480", 1);
                SilverCurrencyBox cbOutofStateAmountRow3 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480", 2);
                SilverCurrencyBox cbOutofStateAmountRow4 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480", 3);
                SilverCurrencyBox cbOutofStateAmountRow5 = dataRepeaterInvestmentExpenditure.GetComponentByID<SilverCurrencyBox>("9512a0e5-b263-4b72-b1eb-c41f13a04480", 4);
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmountRow1.IsDoubleValueMatched(0), "First row 'OutofStateAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmountRow2.IsDoubleValueMatched(0), "Second row 'OutofStateAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmountRow3.IsDoubleValueMatched(0), "Third row 'OutofStateAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmountRow4.IsDoubleValueMatched(0), "Fourth row 'OutofStateAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");
                FrameworkUnitTestAssertion.Assert(cbOutofStateAmountRow5.IsDoubleValueMatched(0), "Fifth row 'OutofStateAmount' CurrencyBox value within Investment Data Repeater does not matched on form load.");

                // The file upload must be visible, and the open-URL button must show 'Get
                // Template/More Info' before it is clicked.
                FrameworkUnitTestAssertion.Assert(fileUploadArtifactsDRow.IsVisibleWithWait(), "File Upload control within RequiredArtifactsDataRepeater is expected to be visible on form load but it is hidden.");
                buttonUrlArtifactsDRow.AssertUntilTextMatch("Get Template/More Info","HyperlinkOpenURL control display text value doesnot not match.");
                // Clicking the button opens a new window. SwitchToNextWindow returns a
                // NewWindowPage, used below to read that window's URL and to close it.
                buttonUrlArtifactsDRow.Click();
                NewWindowPage newWindowPageInUrl = buttonUrlArtifactsDRow.SwitchToNextWindow();
                string expectedURL = "https://documentation.vendor.example/docs";
                // The URL check goes through the button's IsURLContains with the expected address.
                // The failure message reads the actual address from the new window page instead.
                FrameworkUnitTestAssertion.Assert(buttonUrlArtifactsDRow.IsURLContains(expectedURL), "Open window URL does not match when open URL button is peresent with the data repeater. Expected URL - '" + expectedURL + "', Received URL - '" + newWindowPageInUrl.GetCurrentURL() + "'");
                // The new window is closed before SwitchBack, and WaitUntilSpinnerGone runs after
                // the switch. The remaining artifact-row checks are therefore made on the form
                // page once it has settled.
                newWindowPageInUrl.Close();
                buttonUrlArtifactsDRow.SwitchBack();
                activeFormFlowOi.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(lblArtifactTypeArtifactsDRow.IsVisibleWithWait(), "Label showing 'Artifact Type' value within RequiredArtifactsDataRepeater is expected to be visible on form load but it is hidden.");
                // The artifact-type label must be visible and read 'Financial Statements'.
                // AssertUntilTextMatch gets no timeout argument here, unlike the budget-category
                // check.
                lblArtifactTypeArtifactsDRow.AssertUntilTextMatch("Financial Statements", "Artifact Type label value does not match on form load.");
                FrameworkUnitTestAssertion.Assert(tbArtifactCommentArtifactsDRow.IsVisibleWithWait(), "TextBox as 'ArtifactComments' value within RequiredArtifactsDataRepeater is expected to be visible on form load but it is hidden.");

                // Four hidden check boxes hold values set by the startup data flow. Each value is
                // checked with a wait, and each box must also be hidden. GetCheckBoxValue inside
                // string.Format runs before Assert, so the message always carries the value read
                // at that moment.
                SilverCheckBox cbFlowShowKPICapex = activeFormFlowOi.GetComponentByID<SilverCheckBox>("e58bdf2e-a7ff-4723-a1dd-d52f9fcbb04f");
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPICapex.IsCheckBoxValueMatchedWithWait(false), string.Format("Fail: Check box with name as 'Flow: ShowKPICapex' value does not match when data flow triggers at startup, Expected: 'false' and Actual: {0}", cbFlowShowKPICapex.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPICapex.IsHiddenWithWait(), "Check box with name as 'Flow: ShowKPICapex' is expected to be 'hidden' but it is visible");

                SilverCheckBox cbFlowShowKPIDiscrete = activeFormFlowOi.GetComponentByID<SilverCheckBox>("133f9b49-8b13-4bd8-b73d-1c13aed109d9");
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPIDiscrete.IsCheckBoxValueMatchedWithWait(false), string.Format("Fail: Check box with name as 'Flow: ShowKPIDiscrete' value does not match when data flow triggers at startup, Expected: 'false' and Actual: {0}", cbFlowShowKPIDiscrete.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPIDiscrete.IsHiddenWithWait(), "Check box with name as 'Flow: ShowKPIDiscrete' is expected to be 'hidden' but it is visible");

                SilverCheckBox cbFlowShowKPILeverage = activeFormFlowOi.GetComponentByID<SilverCheckBox>("2c72c061-fb42-4eac-9542-a085da1ebb94");
                // Capex and discrete are expected false and leverage and simple true, so the
                // startup data flow has to set both values for the four checks to pass.
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPILeverage.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Check box with name as 'Flow: ShowKPILeverage' value does not match when data flow triggers at startup, Expected: 'True' and Actual: {0}", cbFlowShowKPILeverage.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPILeverage.IsHiddenWithWait(), "Check box with name as 'Flow: ShowKPILeverage' is expected to be 'hidden' but it is visible");

                SilverCheckBox cbFlowShowKPISimple= activeFormFlowOi.GetComponentByID<SilverCheckBox>("6c94694c-ef7f-4803-8244-f31ee0cb20f7");
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPISimple.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Check box with name as 'Flow: ShowKPISimple' value does not match when data flow triggers at startup, Expected: 'True' and Actual: {0}", cbFlowShowKPISimple.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(cbFlowShowKPISimple.IsHiddenWithWait(), "Check box with name as 'Flow: ShowKPISimple' is expected to be 'hidden' but it is visible");

                // Three of these value labels were asserted hidden earlier, and their values are
                // read through GetValueViaJS. The simple-capex label just after is compared
                // through Text instead. All four must be '0.00' after the startup data flow.
                SilverLabel lblFlowActualCapexD = activeFormFlowOi.GetComponentByID<SilverLabel>("ab096480-237b-4d93-8599-cc0eaf5ce1f6");
                FrameworkUnitTestAssertion.Assert(lblFlowActualCapexD.GetValueViaJS() == "0.00", "Value of silver label as 'Actual Capex (discrete)' which is present within silver vertical stack named as 'Vertical Stack Capex Discrete' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowActualCapexD.GetValueViaJS() + "'.");

                // The simple-capex label was not part of the earlier hidden checks, and its Text
                // is compared directly with '0.00'.
                SilverLabel lblFlowActualCapexS = activeFormFlowOi.GetComponentByID<SilverLabel>("44928fc0-499b-470e-8382-cb8d552dfdb5");
                FrameworkUnitTestAssertion.Assert(lblFlowActualCapexS.Text == "0.00", "Value of silver label as 'Flow: Actual Capex (simple)' which is present within silver vertical stack named as 'Vertical Stack Capex Simple' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowActualCapexS.Text + "'.");

                SilverLabel lblFlowLeverageTotalD = activeFormFlowOi.GetComponentByID<SilverLabel>("ed75b658-8b65-415a-b9fa-ebb5db3b04f7");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalD.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Discrete)' which is present within silver vertical stack named as 'Vertical Stack Leverage Discrete' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalD.GetValueViaJS() + "'.");

                SilverLabel lblFlowLeverageTotalS = activeFormFlowOi.GetComponentByID<SilverLabel>("f4fd93fe-3682-49e5-9db9-6fe1bcd7c63b");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalS.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Simple)' which is present within silver vertical stack named as 'Vertical Stack Leverage Simple' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalS.GetValueViaJS() + "'.");

                // The currency boxes in the form-control-variables stack hold the startup data
                // flow totals. Each must read '0.00' as text, and each Text comparison reads once
                // with no wait.
                SilverCurrencyBox cbCapexTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("42b43e53-0c08-4409-8b6f-d66fb4bd859b");
                FrameworkUnitTestAssertion.Assert(cbCapexTotal.Text == "0.00", "Value of Currency Box as 'Capex Total' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbCapexTotal.Text + "'.");

                SilverCurrencyBox cbLeverageTotalCostShare = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("8ecf0c8d-d644-4051-84c9-ee29cb63c2cc");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalCostShare.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageCostShare' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotalCostShare.Text + "'.");

                SilverCurrencyBox cbLeverageTotalPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c5b1640d-fb09-458c-9fab-c8af511f88bb");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPrivate.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePrivate' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotalPrivate.Text + "'.");

                SilverCurrencyBox cbLeverageTotalPublic = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("f9b4b1c9-6c04-4c9c-ba59-8fc4178027ee");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPublic.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePublic' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotalPublic.Text + "'.");

                SilverCurrencyBox cbLeverageTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("17cd25b9-1754-4f70-8f12-a81ec1b83d22");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotal.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageTotal' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotal.Text + "'.");

                SilverCurrencyBox cbLeverageWorkforceTraining = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("9144230e-1b3c-4220-a079-ca059cddb141");
                // The workforce-training box is expected to have empty text rather than '0.00',
                // unlike every other total above.
                FrameworkUnitTestAssertion.Assert(cbLeverageWorkforceTraining.Text == "", "Value of Currency Box as 'Leverage Total - MeasurementActualWorkforceTrainingExpenditures' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: 'null value' and Actual: '" + cbLeverageWorkforceTraining.Text + "'.");

                // The investment totals section must show 'Total' as its investment type, read
                // from a SilverTextBox.
                SilverTextBox labelInvestmentGridInvestmentType = activeFormFlowOi.GetComponentByID<SilverTextBox>("989749b0-5e89-4537-ae19-c58267baeb3c");
                FrameworkUnitTestAssertion.Assert(labelInvestmentGridInvestmentType.Text == "Total", "Value of Text Box as 'Flow: InvestmentGridDataTotals(SingleItem).InvestmentType [TextBox]' does not match on form load. Expected: 'Total' and Actual: '" + labelInvestmentGridInvestmentType.Text + "'.");

                // The first totals box must be loaded and read '0.00'. It is kept because it must
                // become 5 once row 1's WisconsinAmount is set to 5.
                SilverCurrencyBox cbInvestmentWisconsinTest = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("6838b99f-cd7c-47c6-80a0-ca66d2b9fb66");
                FrameworkUnitTestAssertion.Assert(cbInvestmentWisconsinTest.IsLoaded, "Currency Box as 'Flow: InvestmentGridDataTotals.WisconsinAmount Currency Box' is not loaded.");
                FrameworkUnitTestAssertion.Assert(cbInvestmentWisconsinTest.Text == "0.00", "Value of Currency Box as 'Flow: InvestmentGridDataTotals.WisconsinAmount Currency Box' does not match on form load. Expected: '0.00' and Actual: '" + cbInvestmentWisconsinTest.Text + "'.");

                // The second totals box must also be loaded and read '0.00'. It is kept and later
                // expected to become 5 once row 1's OutofStateAmount is set to 5.
                SilverCurrencyBox cbInvestmentOfWisconsinAmountTest = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("fe017534-c561-4737-beb5-ecb5da0e323b");
                FrameworkUnitTestAssertion.Assert(cbInvestmentOfWisconsinAmountTest.IsLoaded, "Value of Currency Box as 'Flow: InvestmentGridDataTotals.WisconsinAmount Currency Box' is not loaded.");
                FrameworkUnitTestAssertion.Assert(cbInvestmentOfWisconsinAmountTest.Text == "0.00", "Value of Currency Box as 'Flow: InvestmentGridDataTotals.OutofStateAmount Currency Box' does not match on form load. Expected: '0.00' and Actual: '" + cbInvestmentOfWisconsinAmountTest.Text + "'.");
                
                // The simple leverage label and two leverage totals are fetched again and
                // re-asserted at '0.00' before any input, fixing the baseline the later checks
                // compare against.
                lblFlowLeverageTotalS = activeFormFlowOi.GetComponentByID<SilverLabel>("f4fd93fe-3682-49e5-9db9-6fe1bcd7c63b");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalS.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Simple)' which is present within silver vertical stack named as 'Vertical Stack Leverage Simple' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalS.GetValueViaJS() + "'.");

                cbLeverageTotalPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c5b1640d-fb09-458c-9fab-c8af511f88bb");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPrivate.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePrivate' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotalPrivate.Text + "'.");

                cbLeverageTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("17cd25b9-1754-4f70-8f12-a81ec1b83d22");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotal.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageTotal' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + cbLeverageTotal.Text + "'.");

                // The expenditure confirmation text box is hidden but must still hold its full
                // confirmation sentence, which is compared exactly through Text.
                SilverTextBox txtBoxExpenditureCheckConfirm = activeFormFlowOi.GetComponentByID<SilverTextBox>("2a5d6f03-a242-4712-99c7-d510cebdbfda");
                FrameworkUnitTestAssertion.Assert(txtBoxExpenditureCheckConfirm.IsHiddenWithWait(), "Text box with name as 'Flow: ExpendituresConfirmationCheckboxText [TextBox]' is expected to be 'hidden' on form load but it is visible");
                FrameworkUnitTestAssertion.Assert(txtBoxExpenditureCheckConfirm.Text == "That's correct, there have been no expenditures during the reporting period", "Value of Text Box with name as 'Flow: ExpendituresConfirmationCheckboxText [TextBox]' does not match on form load. Expected: 'That's correct, there have been no expenditures during the reporting period' and Actual: '" + txtBoxExpenditureCheckConfirm.Text + "'.");
                // The expenditures confirmation-needed check box must be hidden and hold true at
                // load.
                SilverCheckBox cbFlowExpenditureConfirm = activeFormFlowOi.GetComponentByID<SilverCheckBox>("4c88e67d-6468-4e6a-83f3-84969cfe7de8");
                FrameworkUnitTestAssertion.Assert(cbFlowExpenditureConfirm.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Check box with name as 'Flow: ExpendituresConfirmationNeeded [CheckBox]' value does not match when data flow triggers at startup, Expected: 'True' and Actual: {0}", cbFlowExpenditureConfirm.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(cbFlowExpenditureConfirm.IsHiddenWithWait(), "Check box with name as 'Flow: ExpendituresConfirmationNeeded [CheckBox]' is expected to be 'hidden' on form load but it is visible");

                // The investment confirmation text box follows the same pattern: it must be hidden
                // and hold its exact sentence.
                SilverTextBox txtBoxInvestmentCheckConfirm = activeFormFlowOi.GetComponentByID<SilverTextBox>("c6083f17-b908-48fb-8a98-e6cd02046387");
                FrameworkUnitTestAssertion.Assert(txtBoxInvestmentCheckConfirm.IsHiddenWithWait(), "Text box with name as 'Flow: InvestmentsConfirmationCheckboxText [TextBox]' is expected to be 'hidden' on form load but it is visible");
                FrameworkUnitTestAssertion.Assert(txtBoxInvestmentCheckConfirm.Text == "That's correct, there have been zero investments from the project start date through the end of this reporting period.", "Value of Text Box with name as 'Flow: InvestmentsConfirmationCheckboxText [TextBox]' does not match on form load. Expected: 'That's correct, there have been zero investments from the project start date through the end of this reporting period.' and Actual: '" + txtBoxInvestmentCheckConfirm.Text + "'.");

                // This lookup is typed as SilverCheckBox, so its value is read with
                // IsCheckBoxValueMatchedWithWait. It must be true and hidden now, and it is
                // asserted false later, after row 1's amounts are set.
                SilverCheckBox txtBoxInvestmentCheck = activeFormFlowOi.GetComponentByID<SilverCheckBox>("2a6e3fe9-b21c-4ee9-b7f0-eb2c9f89d8fa");
                FrameworkUnitTestAssertion.Assert(txtBoxInvestmentCheck.IsCheckBoxValueMatchedWithWait(true), string.Format("Fail: Check box with name as 'Flow: InvestmentsConfirmationNeeded [CheckBox]' value does not match when data flow triggers at startup, Expected: 'True' and Actual: {0}", txtBoxInvestmentCheck.GetCheckBoxValue()));
                FrameworkUnitTestAssertion.Assert(txtBoxInvestmentCheck.IsHiddenWithWait(), "Check box with name as 'Flow: InvestmentsConfirmationNeeded [CheckBox]' is expected to be 'hidden' on form load but it is visible");

                // The percentage label reads '0.00' at load, when every investment amount is 0. It
                // is read again after row 1's two amounts are set.
                FrameworkUnitTestAssertion.Assert(lblInWisconsinInvestmentP.Text == "0.00", "Silver label as 'InWisconsinInvestmentPercentage' showing percentage value does not match on form load when data flow triggers at form load. Expected is '0.00' and actual is '" + lblInWisconsinInvestmentP.Text + "'.");

                // Clicking 'Check My Work' ends the load-time phase. The button must then
                // disappear, 'Continue' must become enabled and the confirm-expenditures stack
                // must appear. The earlier hidden, enabled and disabled checks on these controls
                // must stay above this click.
                checkMyWorkEventButton.Click();
                FrameworkUnitTestAssertion.Assert(checkMyWorkEventButton.IsHiddenWithWait(), "Event button with text as 'Check My Work' does not get hidden after clicking on it via visibility rule.");
                // 'Continue' was asserted disabled at load, so this enabled check shows the change
                // the click causes.
                FrameworkUnitTestAssertion.Assert(continueButton.IsEnabledWithWait(), "Silver button with text as 'Continue' does not get enabled via rule which gets trigger when clicking on the 'Check My Work' event button");
                FrameworkUnitTestAssertion.Assert(verticalStackConfirmExpenditures.IsVisibleWithWait(), "Silver vertical stack named as 'VerticalStackConfirmExpenditures' is expected to be visible when clicked on 'Check My Work' event button but it is hidden.");

                // The no-expenditures check box must be visible and carry a validation while the
                // total actual expenditure is still 0.
                SilverCheckBox noExpendituresConfirmedCheckBox = activeFormFlowOi.GetComponentByID<SilverCheckBox>("953387c5-b24b-4ae3-82c8-2f6de09992b1");
                FrameworkUnitTestAssertion.Assert(noExpendituresConfirmedCheckBox.IsVisibleWithWait(), "CheckBox control with name as 'NoExpendituresConfirmed' below Direct Expenditure Data Repeater is expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(noExpendituresConfirmedCheckBox.HasValidations(), "CheckBox as 'NoExpendituresConfirmed' does not have validation when 'Total Actual Expenditures Currency Box' currency box has zero value on it");
                // Setting ValueAsDouble to 5 is followed by Tabout before anything is asserted.
                // The next checks expect the data flow to copy 5 into the total box outside the
                // repeater.
                cbTotalActualExpenditure.ValueAsDouble = 5;
                cbTotalActualExpenditure.Tabout();
                // The total box outside the repeater is looked up only now. It must be loaded and
                // hold 5, the value just typed into the row's total box.
                SilverCurrencyBox currencyBoxTotalActualExpendituresCurrency = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("fd040506-2f13-4cfd-b884-4d7635ddcdb8");
                FrameworkUnitTestAssertion.Assert(currencyBoxTotalActualExpendituresCurrency.IsLoaded, "CurrencyBox control with name as 'Total Actual Expenditures Currency Box' below Direct Expenditure Data Repeater is expected to be visible on form load.");
                FrameworkUnitTestAssertion.Assert(currencyBoxTotalActualExpendituresCurrency.IsDoubleValueMatched(5), "CurrencyBox control with name as 'Total Actual Expenditures Currency Box' value does not get updated via DF when providing value on 'TotalActualExpenditures' currency box which is present within 'Direct Expenditure Data Repeater', Expected:'5', but getting:'" + currencyBoxTotalActualExpendituresCurrency.Text + "'");
                // With the total at 5, the check box and the confirm-expenditures stack both go
                // hidden. The stack is the same variable that was hidden at load and visible right
                // after the click.
                FrameworkUnitTestAssertion.Assert(noExpendituresConfirmedCheckBox.IsHiddenWithWait(), "CheckBox control with name as 'NoExpendituresConfirmed' below Direct Expenditure Data Repeater is expected to get hidden when 'Total Actual Expenditures Currency Box' currency box has some value on it but is visible");
                FrameworkUnitTestAssertion.Assert(verticalStackConfirmExpenditures.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmExpenditures' below Direct Expenditure Data Repeater is expected to get hidden when 'Total Actual Expenditures Currency Box' currency box has some value on it but is visible");


                // After the expenditure change, the capex and leverage labels and boxes are
                // fetched again. They must all still read '0.00', so setting the
                // direct-expenditure total to 5 leaves them unchanged.
                lblFlowActualCapexD = activeFormFlowOi.GetComponentByID<SilverLabel>("ab096480-237b-4d93-8599-cc0eaf5ce1f6");
                FrameworkUnitTestAssertion.Assert(lblFlowActualCapexD.GetValueViaJS() == "0.00", "Value of silver label as 'Actual Capex (discrete)' which is present within silver vertical stack named as 'Vertical Stack Capex Discrete' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowActualCapexD.GetValueViaJS() + "'.");

                lblFlowActualCapexS = activeFormFlowOi.GetComponentByID<SilverLabel>("44928fc0-499b-470e-8382-cb8d552dfdb5");
                // The simple-capex label is again compared through Text, while the hidden labels
                // around it are read through GetValueViaJS, as at load.
                FrameworkUnitTestAssertion.Assert(lblFlowActualCapexS.Text == "0.00", "Value of silver label as 'Flow: Actual Capex (simple)' which is present within silver vertical stack named as 'Vertical Stack Capex Simple' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + lblFlowActualCapexS.Text + "'.");

                lblFlowLeverageTotalD = activeFormFlowOi.GetComponentByID<SilverLabel>("ed75b658-8b65-415a-b9fa-ebb5db3b04f7");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalD.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Discrete)' which is present within silver vertical stack named as 'Vertical Stack Leverage Discrete' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalD.GetValueViaJS() + "'.");

                lblFlowLeverageTotalS = activeFormFlowOi.GetComponentByID<SilverLabel>("f4fd93fe-3682-49e5-9db9-6fe1bcd7c63b");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalS.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Simple)' which is present within silver vertical stack named as 'Vertical Stack Leverage Simple' does not match which gets its value via data flow which trigger at startup. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalS.GetValueViaJS() + "'.");

                cbCapexTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("42b43e53-0c08-4409-8b6f-d66fb4bd859b");
                FrameworkUnitTestAssertion.Assert(cbCapexTotal.Text == "0.00", "Value of Currency Box as 'Capex Total' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + cbCapexTotal.Text + "'.");

                cbLeverageTotalCostShare = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("8ecf0c8d-d644-4051-84c9-ee29cb63c2cc");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalCostShare.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageCostShare' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotalCostShare.Text + "'.");

                cbLeverageTotalPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c5b1640d-fb09-458c-9fab-c8af511f88bb");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPrivate.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePrivate' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotalPrivate.Text + "'.");

                cbLeverageTotalPublic = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("f9b4b1c9-6c04-4c9c-ba59-8fc4178027ee");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPublic.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePublic' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotalPublic.Text + "'.");

                cbLeverageTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("17cd25b9-1754-4f70-8f12-a81ec1b83d22");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotal.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageTotal' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotal.Text + "'.");

                // The workforce-training box must still have empty text after the expenditure
                // change.
                cbLeverageWorkforceTraining = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("9144230e-1b3c-4220-a079-ca059cddb141");
                FrameworkUnitTestAssertion.Assert(cbLeverageWorkforceTraining.Text == "", "Value of Currency Box as 'Leverage Total - MeasurementActualWorkforceTrainingExpenditures' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when trigger at data repeater value change event. Expected: 'null value' and Actual: '" + cbLeverageWorkforceTraining.Text + "'.");

                // The stack hidden at load must now be visible, since 'Check My Work' has been
                // clicked and no investment amount has been entered yet.
                FrameworkUnitTestAssertion.Assert(verticalStackCapexDiscrete.IsVisibleWithWait(), "Silver vertical stack named as 'VerticalStackConfirmInvestments' is expected to be visible when clicked on 'Check My Work' event button but it is hidden.");

                // The no-investments check box must be visible and carry a validation while every
                // investment amount is still 0.
                SilverCheckBox cbNoInvestmentsConfirmed = activeFormFlowOi.GetComponentByID<SilverCheckBox>("6d41f9b9-1948-4037-8c1e-c206464bafab");
                FrameworkUnitTestAssertion.Assert(cbNoInvestmentsConfirmed.IsVisibleWithWait(), "CheckBox control with name as 'NoInvestmentsConfirmed' below Investment Data repeater is expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(cbNoInvestmentsConfirmed.HasValidations(), "CheckBox as 'NoInvestmentsConfirmed' does not have validation when 'Total Actual Expenditures Currency Box' currency box has zero value on it");

                // Row 1 gets 5 in both amount columns, each followed by Tabout, while rows 2 to 5
                // stay at 0. Both totals below are therefore expected to read 5, row 1's value
                // plus four zero rows.
                cbWisconsinAmountRow1.ValueAsDouble = 5;
                cbWisconsinAmountRow1.Tabout();
                cbOutofStateAmountRow1.ValueAsDouble = 5;
                cbOutofStateAmountRow1.Tabout();
                // Both totals boxes go from '0.00' to 5, compared as numbers with
                // IsDoubleValueMatched.
                FrameworkUnitTestAssertion.Assert(cbInvestmentWisconsinTest.IsDoubleValueMatched(5), "CurrencyBox control with name as 'Flow: InvestmentGridDataTotals.WisconsinAmount Currency Box' value does not get updated via DF when providing value on 'WisconsinAmount' currency box which is present within 'Investment Data repeater', Expected:'5', but getting:'" + cbInvestmentWisconsinTest.Text + "'");
                FrameworkUnitTestAssertion.Assert(cbInvestmentOfWisconsinAmountTest.IsDoubleValueMatched(5), "CurrencyBox control with name as 'Flow: InvestmentGridDataTotals.OutofStateAmount Currency Box' value does not get updated via DF when providing value on 'OutofStateAmount' currency box which is present within 'Investment Data repeater', Expected:'5', but getting:'" + cbInvestmentOfWisconsinAmountTest.Text + "'");

                // With nonzero investments entered, the investments confirmation-needed check box
                // must turn from true to false.
                FrameworkUnitTestAssertion.Assert(txtBoxInvestmentCheck.IsCheckBoxValueMatchedWithWait(false), string.Format("Fail: investmentsConfirmationNeededCheckBox value not match when it gets value via data flow which triggers by data repeater value change event, Expected: 'false' and Actual: {0}", txtBoxInvestmentCheck.GetCheckBoxValue()));

                // verticalStackCapexDiscrete must now hide again, completing the sequence hidden,
                // visible, hidden over the three phases.
                FrameworkUnitTestAssertion.Assert(verticalStackCapexDiscrete.IsHiddenWithWait(), "Silver vertical stack named as 'VerticalStackConfirmInvestments' below Investment Data repeater is expected to get hidden when 'Flow: InvestmentGridDataTotals.WisconsinAmount Currency Box' and 'Flow: InvestmentGridDataTotals.OutofStateAmount Currency Box' currency box has get some value and it sets 'Flow: InvestmentsConfirmationNeeded [CheckBox]' as false and because of value change event of checkbox visibility rule triggers, it but is visible");

                // The expected percentage is '50.00': with 5 in each column, the in-state amount
                // is 5 out of a combined 5 + 5 = 10.
                FrameworkUnitTestAssertion.Assert(lblInWisconsinInvestmentP.Text == "50.00", "Silver label as 'InWisconsinInvestmentPercentage' showing percentage value does not get updated via DF after providing value on 'WisconsinAmount' and  'OutofStateAmount' currency box. Expected is '50.00' and actual is '" + lblInWisconsinInvestmentP.Text + "'.");

                // The simple leverage label and the private and total leverage boxes stay at
                // '0.00' after the investment change as well.
                lblFlowLeverageTotalS = activeFormFlowOi.GetComponentByID<SilverLabel>("f4fd93fe-3682-49e5-9db9-6fe1bcd7c63b");
                FrameworkUnitTestAssertion.Assert(lblFlowLeverageTotalS.GetValueViaJS() == "0.00", "Value of silver label as 'Flow: Leverage Total (Simple)' which is present within silver vertical stack named as 'Vertical Stack Leverage Simple' does not match which gets its value via data flow when rule trigger via data repeater value change event. Expected: '0.00' and Actual: '" + lblFlowLeverageTotalS.GetValueViaJS() + "'.");

                cbLeverageTotalPrivate = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("c5b1640d-fb09-458c-9fab-c8af511f88bb");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotalPrivate.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeveragePrivate' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when rule trigger via data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotalPrivate.Text + "'.");

                cbLeverageTotal = activeFormFlowOi.GetComponentByID<SilverCurrencyBox>("17cd25b9-1754-4f70-8f12-a81ec1b83d22");
                FrameworkUnitTestAssertion.Assert(cbLeverageTotal.Text == "0.00", "Value of Currency Box as 'Leverage Total - MeasurementActualLeverageTotal' which is present within silver vertical stack named as 'Vertical Stack Form Control Variables' does not match which gets its value via data flow when rule trigger via data repeater value change event. Expected: '0.00' and Actual: '" + cbLeverageTotal.Text + "'.");

                // The last check reuses the artifacts repeater variable fetched earlier. It
                // expects a validation on the repeater now that 'Check My Work' has been clicked.
                FrameworkUnitTestAssertion.Assert(dataRepeaterArtifacts.HasValidations(), "Data Repeater - RequiredArtifactsDataRepeater' does not have validation when clicked on the 'Check My Work' Event button");
            });
        }

        // Opens a second flow whose rules set validations on two text boxes and two buttons, and
        // checks that the 'Clear All Validation' event button removes every one. Each clear comes
        // after the validations are asserted present, so WaitUntilAllValidationsGone shows that
        // the clear removed them, not that none were raised.
        [Test]
        public void ClearAllValidationStep()
        {
            // Same pattern as the first test: every step runs inside the lambda on the driver
            // WebTestRunner supplies.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // A different flow ID from the first test, so all control IDs below belong to this
                // second form.
                RunFlowPage activeFormFlowOi = new RunFlowPage(driver, "d6bbe59f-c825-11ea-9ce3-902b34b3f4ae");
                activeFormFlowOi.WaitForPortalSpinner();
                // The five controls are only asserted loaded here. Their validation state is set
                // entirely by the steps that follow.
                SilverTextBox tbTxtBox = activeFormFlowOi.GetComponentByID<SilverTextBox>("ee513eca-59c1-47da-8b4e-378159fe070a");
                FrameworkUnitTestAssertion.Assert(tbTxtBox.IsLoaded, "Fail: SilverTextBox as 'TextBox' is not loaded on form");
                SilverTextBox tbTxtBox1 = activeFormFlowOi.GetComponentByID<SilverTextBox>("10bd777a-fa0c-44e5-b365-8b5f663ae6d4");
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.IsLoaded, "Fail: SilverTextBox as 'TextBox 1' is not loaded on form");
                SilverButton buttonButton = activeFormFlowOi.GetComponentByID<SilverButton>("e44bce92-54fa-468f-b119-29de07b7ed8b");
                FrameworkUnitTestAssertion.Assert(buttonButton.IsLoaded, "Fail: SilverButton as 'Button' is not loaded on form");
                SilverButton buttonButton1 = activeFormFlowOi.GetComponentByID<SilverButton>("353b49ed-f8bd-4c8d-94cc-4c4c07e6648b");
                FrameworkUnitTestAssertion.Assert(buttonButton1.IsLoaded, "Fail: SilverButton as 'Button 1' is not loaded on form");
                SilverEventButton eventbuttonClearAllValidation = activeFormFlowOi.GetComponentByID<SilverEventButton>("a89f44db-0102-418b-aca6-f8462fbdf1c0");
                FrameworkUnitTestAssertion.Assert(eventbuttonClearAllValidation.IsLoaded, "Fail: SilverEventButton as 'Clear All Validation' is not loaded on form");

                // Typing 'ad' into TextBox 1 fires its value-change rule, and 'Value should be
                // admin' must appear within 10 seconds.
                tbTxtBox1.Text = "ad";
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.HasValidationWithMessage("Value should be admin",TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox 1' though rule evaluates false when rule gets trigger via TextBox 1 value change event");
                // Button 1 must stay free of validations after that change, because the
                // value-change path sets none on it.
                FrameworkUnitTestAssertion.Assert(buttonButton1.HasNoValidations(), "Validation is displayed on the SilverButton as 'Button 1' even when Set validation step is not used for the button control.");
                // First clear: TextBox 1 must lose its validation and Button 1 must still have
                // none.
                eventbuttonClearAllValidation.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox 1, but its still present");
                FrameworkUnitTestAssertion.Assert(buttonButton1.HasNoValidations(), "Validation is displayed on the SilverButton as 'Button 1' after triggering the rule which has 'Clear All Validation'.");

                // Clicking Button 1 runs its outcome rule, which must put the same message on both
                // TextBox 1 and Button 1.
                buttonButton1.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox 1' though rule evaluates false when rule gets trigger via Button 1 'Run On Outcome' event.");
                FrameworkUnitTestAssertion.Assert(buttonButton1.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverButton as 'Button 1' though rule evaluates false when rule gets trigger via Button 1 'Run On Outcome' event.");
                // This clear must remove validations from both controls, so Button 1 is checked
                // with WaitUntilAllValidationsGone this time rather than HasNoValidations.
                eventbuttonClearAllValidation.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox 1, but its still present");
                FrameworkUnitTestAssertion.Assert(buttonButton1.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the Button 1, but its still present");

                // The same pattern on the first text box and button: 'ad' raises the error message
                // on the text box.
                tbTxtBox.Text = "ad";
                FrameworkUnitTestAssertion.Assert(tbTxtBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox' though rule evaluates false when rule gets trigger via TextBox value change event");
                // The button gets a warning rather than an error, with a different message,
                // checked through AssertHasWarningValidationWithMessage.
                buttonButton.AssertHasWarningValidationWithMessage("TextBox value should be admin", "Even rule evaluates false when rule gets trigger via TextBox value change event");
                // The clear must remove both the text box error and the button warning.
                eventbuttonClearAllValidation.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox, but its still present");
                FrameworkUnitTestAssertion.Assert(buttonButton.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the Button, but its still present");

                // Clicking the button must raise the message on the text box, while on the button
                // only HasValidations is checked, with no specific message.
                buttonButton.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox' though rule evaluates false when rule gets trigger via Button 'Run On Outcome' event.");
                FrameworkUnitTestAssertion.Assert(buttonButton.HasValidations(), "Validation is not shown on the SilverButton as 'Button' though rule evaluates false when rule gets trigger via Button 'Run On Outcome' event.");
                // The clear again has to remove both validations, checked per control with a wait.
                eventbuttonClearAllValidation.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox, but its still present");
                FrameworkUnitTestAssertion.Assert(buttonButton.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the Button, but its still present");

                // Both text boxes get 'Hello', which also fails the rule, so the two errors and
                // the button warning appear together.
                tbTxtBox1.Text = "Hello";
                tbTxtBox.Text = "Hello";
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox 1' though rule evaluates false when rule gets trigger via TextBox 1 value change event");
                FrameworkUnitTestAssertion.Assert(tbTxtBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Validation is not shown on the SilverTextBox as 'TextBox' though rule evaluates false when rule gets trigger via TextBox value change event");
                buttonButton.AssertHasWarningValidationWithMessage("TextBox value should be admin", "Even rule evaluates false when rule gets trigger via TextBox value change event");
                // A single clear must then remove all three validations, checked one control at a
                // time.
                eventbuttonClearAllValidation.Click();
                FrameworkUnitTestAssertion.Assert(tbTxtBox1.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox 1, but its still present");
                FrameworkUnitTestAssertion.Assert(tbTxtBox.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the TextBox, but its still present");
                FrameworkUnitTestAssertion.Assert(buttonButton.WaitUntilAllValidationsGone(), "Fail: 'Clear All Validation' step is not working. Validation should get removed from the Button, but its still present");
            });
        }
    }
}
