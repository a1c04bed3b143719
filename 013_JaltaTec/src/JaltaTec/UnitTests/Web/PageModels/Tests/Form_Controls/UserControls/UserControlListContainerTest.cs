using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.UserControls
{
    [FrameworkUnitTestCategory("Form Controls", "Form User Controls")]
    [TestFixture]
    public class UserControlListContainerTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The string is the ID of the flow this test runs; all component IDs below belong
                // to forms in that flow and must change with it.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a7bd051c-ab46-11e8-9e88-902b34b80ee3");

                #region Fill and Map list container
                SilverButton button = runFlowPage.GetComponentByID<SilverButton>("1027f7c1-239d-4530-bc70-e56ea5d80331");
                UserControlListContainer mulitInputControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("a419b910-242a-42df-bc54-96c7416c889c");
                FrameworkUnitTestAssertion.Assert(mulitInputControlListContainer.IsLoaded, "Fail: UserControlListContainer as 'mulitInputControlListContainer' is not loaded on the form");
                // Rows may render after the container itself, so the count is polled for up to 10
                // seconds instead of read once; the later lookups by row index assume exactly 2
                // rows.
                FrameworkUnitTestAssertion.Assert(mulitInputControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 2 count on form load.");

                SilverLabel cable_1stRow = mulitInputControlListContainer.GetComponentByID<SilverLabel>("3b8f5a0b-802c-4290-9572-de10e21ed594", 0);
                FrameworkUnitTestAssertion.Assert(cable_1stRow.IsLoaded, "Fail: SilverLabel showing cable value is not loaded on the 1st row");
                SilverNumberBox diameter_1stRow = mulitInputControlListContainer.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                FrameworkUnitTestAssertion.Assert(diameter_1stRow.IsLoaded, "Fail: SilverNumberBox showing diameter value is not loaded on the 1st row");
                SilverLabel routerType_2ndRow = mulitInputControlListContainer.GetComponentByID<SilverLabel>("a3c19beb-e885-4651-9614-86645f603e8d", 1);
                FrameworkUnitTestAssertion.Assert(routerType_2ndRow.IsLoaded, "Fail: SilverLabel showing router type value is not loaded on the 2nd row");
                SilverNumberBox bandInGHz_2ndRow = mulitInputControlListContainer.GetComponentByID<SilverNumberBox>("662e2524-ee59-4ae3-8952-cd1325998b82", 1);
                FrameworkUnitTestAssertion.Assert(bandInGHz_2ndRow.IsLoaded, "Fail: SilverNumberBox showing bandInGHz is not loaded on the 2nd row");

                FrameworkUnitTestAssertion.Assert(cable_1stRow.Text == "UTP", $"Fail: Label value does not matched. Expected is 'UTP' and actual is '{cable_1stRow.Text}'");
                FrameworkUnitTestAssertion.Assert(routerType_2ndRow.Text == "Wireless Router", $"Fail: Label value does not matched. Expected is 'Wireless Router' and actual is '{routerType_2ndRow.Text}'");
                // Decimal comparison ignores trailing zeros, so 5.00M equals a displayed value of
                // 5 or 5.0.
                FrameworkUnitTestAssertion.Assert(diameter_1stRow.ValueAsDecimal == 5.00M, $"Fail: Diameter value does not matched. Expected is '5.00' and actual is '{diameter_1stRow.ValueAsDecimal}'");
                FrameworkUnitTestAssertion.Assert(bandInGHz_2ndRow.ValueAsDecimal == 5.00M, $"Fail: BandInGHz value does not matched. Expected is '5.00' and actual is '{bandInGHz_2ndRow.ValueAsDecimal}'");

                // Only the number boxes are changed in this container; the labels stay as loaded,
                // so after submit the labels must still read "UTP" and "Wireless Router" while the
                // numbers become 10.00 and 20.00.
                diameter_1stRow.ValueAsDecimal = 10.00M;
                bandInGHz_2ndRow.ValueAsDecimal = 20.00M;
                #endregion

                #region Fill and Map empty list container
                UserControlListContainer emptyUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("be95b788-35d2-4d3c-925d-2dc3661210c6");
                FrameworkUnitTestAssertion.Assert(emptyUserControlListContainer.IsLoaded, "Fail: UserControlListContainer as 'emptyUserControlListContainer' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(emptyUserControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Empty user control list container should have 2 count on form load.");

                // The same field ID is used for diameter in the other container; IDs are only
                // unique within one container, so the container the lookup is called on decides
                // which field comes back.
                SilverNumberBox launchedYear_1stRow = emptyUserControlListContainer.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                FrameworkUnitTestAssertion.Assert(launchedYear_1stRow.IsLoaded, "Fail: SilverNumberBox showing launched year is not loaded on the 1st row");
                SilverTextBox gameName_1stRow = emptyUserControlListContainer.GetComponentByID<SilverTextBox>("25e2ae43-7a5a-4c6b-b449-3606e6cfb978", 0);
                FrameworkUnitTestAssertion.Assert(gameName_1stRow.IsLoaded, "Fail: SilverTextBox showing game name is not loaded on the 1st row");
                // The second argument is the zero-based row index, so 1 selects the second row;
                // the row count check above must pass first or this index may not exist yet.
                SilverLabel countryName_2ndRow = emptyUserControlListContainer.GetComponentByID<SilverLabel>("3b8f5a0b-802c-4290-9572-de10e21ed594", 1);
                FrameworkUnitTestAssertion.Assert(countryName_2ndRow.IsLoaded, "Fail: SilverLabel showing country name is not loaded on the 2nd row");
                SilverLabel capitalName_2ndRow = emptyUserControlListContainer.GetComponentByID<SilverLabel>("6e1855ad-1cf5-4833-93ec-d7425cc93594", 1);
                FrameworkUnitTestAssertion.Assert(capitalName_2ndRow.IsLoaded, "Fail: SilverLabel showing capital name is not loaded on the 2nd row");

                // The failure message prints Text rather than ValueAsInt so that a value which
                // cannot be read as a number still shows what the box held.
                FrameworkUnitTestAssertion.Assert(launchedYear_1stRow.ValueAsInt == 2018, $"Fail: Launched year value does not matched. Expected is '2018' and actual is '{launchedYear_1stRow.Text}'");
                FrameworkUnitTestAssertion.Assert(gameName_1stRow.Text == "PUBG", $"Fail: Game name value does not matched. Expected is 'PUBG' and actual is '{gameName_1stRow.Text}'");
                FrameworkUnitTestAssertion.Assert(countryName_2ndRow.Text == "India", $"Fail: Country name value does not matched. Expected is 'India' and actual is '{countryName_2ndRow.Text}'");
                FrameworkUnitTestAssertion.Assert(capitalName_2ndRow.Text == "Delhi", $"Fail: Capital name value does not matched. Expected is 'Delhi' and actual is '{capitalName_2ndRow.Text}'");

                gameName_1stRow.Text = "Mario";
                launchedYear_1stRow.ValueAsInt = 1980;
                // Setting Text alone does not prove the value has reached the row's bound data;
                // waiting for it here, and for the year on the next line, keeps the submit from
                // capturing the old values of "PUBG" and 2018.
                gameName_1stRow.AssertUntilTextMatch("Mario", "Game name does not matched."); // we need to ensure that this value is already mapped before calling map button
                FrameworkUnitTestAssertion.Assert(launchedYear_1stRow.IsIntValueMatched(1980, TimeSpan.FromSeconds(10)), $"Fail: Launched year value does not matched. Expected is '1980' and actual is '{launchedYear_1stRow.Text}'");
                #endregion

                #region Validate the map to control container
                // Submitting carries the edited row values into the next form; the labelled region
                // below checks that this next form has loaded before any of its parts are used.
                button.Click();
                // Lookups made before the submit finishes could find the old form's elements, so
                // this wait must come before the next GetComponentByID.
                runFlowPage.WaitForFormSubmit();
                SilverLabel mappingLabel = runFlowPage.GetComponentByID<SilverLabel>("627c3804-91df-41a0-8e71-d8cdc50f498b");
                FrameworkUnitTestAssertion.Assert(mappingLabel.IsLoaded, "Fail: SilverLabel as 'mappingLabel' is not loaded on the form");
                #endregion

                // The form shown after submit is a new page, so every handle taken before the
                // click may point at elements that no longer exist; the button and all containers
                // and fields are looked up again rather than reused.
                button = runFlowPage.GetComponentByID<SilverButton>("1027f7c1-239d-4530-bc70-e56ea5d80331");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: SilverButton as 'doneButton' is not loaded on the form");
                #region Re-initialize user control list container components
                mulitInputControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("a419b910-242a-42df-bc54-96c7416c889c");
                FrameworkUnitTestAssertion.Assert(mulitInputControlListContainer.IsLoaded, "Fail: UserControlListContainer as 'mulitInputControlListContainer' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(mulitInputControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: User control list container should have 2 count on form load.");

                cable_1stRow = mulitInputControlListContainer.GetComponentByID<SilverLabel>("3b8f5a0b-802c-4290-9572-de10e21ed594", 0);
                FrameworkUnitTestAssertion.Assert(cable_1stRow.IsLoaded, "Fail: SilverLabel showing cable value is not loaded on the 1st row");
                diameter_1stRow = mulitInputControlListContainer.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                FrameworkUnitTestAssertion.Assert(diameter_1stRow.IsLoaded, "Fail: SilverNumberBox showing diameter value is not loaded on the 1st row");
                routerType_2ndRow = mulitInputControlListContainer.GetComponentByID<SilverLabel>("a3c19beb-e885-4651-9614-86645f603e8d", 1);
                FrameworkUnitTestAssertion.Assert(routerType_2ndRow.IsLoaded, "Fail: SilverLabel showing router type value is not loaded on the 2nd row");
                bandInGHz_2ndRow = mulitInputControlListContainer.GetComponentByID<SilverNumberBox>("662e2524-ee59-4ae3-8952-cd1325998b82", 1);
                FrameworkUnitTestAssertion.Assert(bandInGHz_2ndRow.IsLoaded, "Fail: SilverNumberBox showing bandInGHz is not loaded on the 2nd row");
                #endregion

                #region Re-initialize empty user control list container components
                // On the second form the edited rows of the empty container come back in a
                // container with its own ID, while the first container is looked up by the same ID
                // as before; the assertions below rely on that split.
                UserControlListContainer mappedEmptyUserControlListContainer = runFlowPage.GetComponentByID<UserControlListContainer>("4e74429c-31f0-48ef-bada-759951e5d9d9");
                FrameworkUnitTestAssertion.Assert(mappedEmptyUserControlListContainer.IsLoaded, "Fail: UserControlListContainer as 'mappedEmptyUserControlListContainer' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(mappedEmptyUserControlListContainer.MatchRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Fail: Empty user control list container should have 2 count on form load.");

                launchedYear_1stRow = mappedEmptyUserControlListContainer.GetComponentByID<SilverNumberBox>("0abe20d2-590b-4ea8-b84a-a4d56839e72b", 0);
                FrameworkUnitTestAssertion.Assert(launchedYear_1stRow.IsLoaded, "Fail: SilverNumberBox showing launched year is not loaded on the 1st row");
                gameName_1stRow = mappedEmptyUserControlListContainer.GetComponentByID<SilverTextBox>("25e2ae43-7a5a-4c6b-b449-3606e6cfb978", 0);
                FrameworkUnitTestAssertion.Assert(gameName_1stRow.IsLoaded, "Fail: SilverTextBox showing game name is not loaded on the 1st row");
                countryName_2ndRow = mappedEmptyUserControlListContainer.GetComponentByID<SilverLabel>("3b8f5a0b-802c-4290-9572-de10e21ed594", 1);
                FrameworkUnitTestAssertion.Assert(countryName_2ndRow.IsLoaded, "Fail: SilverLabel showing country name is not loaded on the 2nd row");
                capitalName_2ndRow = mappedEmptyUserControlListContainer.GetComponentByID<SilverLabel>("6e1855ad-1cf5-4833-93ec-d7425cc93594", 1);
                FrameworkUnitTestAssertion.Assert(capitalName_2ndRow.IsLoaded, "Fail: SilverLabel showing capital name is not loaded on the 2nd row");
                #endregion

                #region Validate the mapping result
                // Values before submit were: diameter 5.00, band 5.00, game "PUBG", year 2018.
                // Expected after: diameter 10.00, band 20.00, game "Mario", year 1980, with every
                // label unchanged.
                FrameworkUnitTestAssertion.Assert(cable_1stRow.Text == "UTP", $"Fail: Label value does not matched. Expected is 'UTP' and actual is '{cable_1stRow.Text}'");
                FrameworkUnitTestAssertion.Assert(routerType_2ndRow.Text == "Wireless Router", $"Fail: Label value does not matched. Expected is 'Wireless Router' and actual is '{routerType_2ndRow.Text}'");
                FrameworkUnitTestAssertion.Assert(diameter_1stRow.ValueAsDecimal == 10.00M, $"Fail: Diameter value does not matched. Expected is '10.00' and actual is '{diameter_1stRow.ValueAsDecimal}'");
                FrameworkUnitTestAssertion.Assert(bandInGHz_2ndRow.ValueAsDecimal == 20.00M, $"Fail: BandInGHz value does not matched. Expected is '20.00' and actual is '{bandInGHz_2ndRow.ValueAsDecimal}'");

                FrameworkUnitTestAssertion.Assert(launchedYear_1stRow.ValueAsInt == 1980, $"Fail: Launched year value does not mapped correctly. Expected is '1980' and actual is '{launchedYear_1stRow.Text}'");
                FrameworkUnitTestAssertion.Assert(gameName_1stRow.Text == "Mario", $"Fail: Game name value does not mapped correctly. Expected is 'Mario' and actual is '{gameName_1stRow.Text}'");
                // The second row of this container was never edited, so "India" and "Delhi" show
                // that the untouched row was carried over as well as the edited one.
                FrameworkUnitTestAssertion.Assert(countryName_2ndRow.Text == "India", $"Fail: Country name value does not mapped correctly. Expected is 'India' and actual is '{countryName_2ndRow.Text}'");
                FrameworkUnitTestAssertion.Assert(capitalName_2ndRow.Text == "Delhi", $"Fail: Capital name value does not mapped correctly. Expected is 'Delhi' and actual is '{capitalName_2ndRow.Text}'");
                #endregion
            });
        }
    }
}
