/*
 * Two browser-driven tests exercise translation management in the portal, each running inside
 * WebTestRunner.RunTest, whose driver builds every page model. The first adds a long master string
 * and checks that it appears in full in the master list and in a language folder. It then sets a
 * translation and checks that in full, deletes the string from the master list and checks that the
 * language folder still lists it. The second checks the empty-name validation, adds a language,
 * opens it, then deletes it through the confirm dialog. Each finally block removes leftover
 * records through the ORM so that later runs start from the same data.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls.StringAction;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// Both tests change shared portal data (master strings and languages), so a run depends on
    /// earlier runs having been cleaned up by the finally blocks.
    /// </summary>
    [FrameworkUnitTestCategory("Language Translation")]
    
    [TestFixture]
    public class LanguageTranslationTest : JaltaTec.UnitTests.Web.BaseUnitTest
    {
        [Test]
        public void AddingStringTranslation()
        {
            // The lambda's driver is passed to every HomePage, so all navigation in this test
            // happens in one browser session.
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can reset the grid header; it
                // stays null if the test fails before the first grid lookup, and the
                // null-conditional call then skips the reset.
                ReportViewerPart reportViewerPart = null;

                try
                {
                    HomePage homePage;

                    // HomePage takes the folder ID and the expected page title; the master
                    // translation list is opened here before the add action is used.
                    homePage = new HomePage(driver, "SYSTEM/TRANSLATION/MASTERLIST", "Master Translations");
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    // The action bar is checked with a bounded wait before clicking, because
                    // ClickOnAction would otherwise run against a bar that has not rendered yet.
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on 'Master Translation List' folder.");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Add String To Translate");

                    // The dialog model is bound by its title and uses paragraph text, which lets
                    // the long multi-sentence string be entered in full.
                    StringActionHandler stringActionHandler = new StringActionHandler(homePage, GetTextType.ParagraphText, "New string translation");
                    // The string is long on purpose, so the later exact comparison fails if
                    // storage or display shortens it.
                    string stringToTranslation = "Federal Law requires Contoso Lender obtain, verify, and record information that identifies you when you open an account. Contoso Lender will use your name, address, date of birth, and other information for this purpose. By applying, you agree that if approved, we may provide you with a Contoso Lender Credit Card.";
                    stringActionHandler.Text = stringToTranslation;
                    stringActionHandler.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(), "Fail: 'New string translation' dialog does not get closed after clicked on the OK button.");

                    // The add action refreshes the folder, so the test waits for the spinner
                    // before looking up the grid; reading earlier could hit the old grid.
                    homePage.WaitUntilSpinnerGone();
                    // The grid part is found by its component ID, and it is fetched again after
                    // each navigation because each new HomePage replaces the page it was bound to.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("84f226ca-23f3-4718-b3f8-73113df9daec");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'Master Translation List' folder.");
                    // The grid filter narrows rows to those containing the prefix. This makes the
                    // single-row count below meaningful, which holds only if no row is left over
                    // from an earlier run.
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Search("Federal Law");

                    homePage.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, System.TimeSpan.FromSeconds(5)), "Fail: Not getting expected data rows count on report viewer of 'Master Translation List' folder after searching for added string.");
                    
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Federal Law", 10), "Fail: Added string for translation is not present on 'Master Translation List' folder.");
                    // Reads row "0" of the "String To Translate" column; the Translated String
                    // column read below passes 1 as the third argument instead of 0.
                    string cellValue = reportViewerPart.ReportViewer.GridView.GetCellValue("0", "String To Translate", 0);
                    // Exact equality is used rather than a prefix match, so any capping of the
                    // stored text fails the test.
                    FrameworkUnitTestAssertion.Assert(cellValue == stringToTranslation, $"Fail: Added string  to translate which is of 314 char is capped, expected '{stringToTranslation}' and Getting '{cellValue}'.");
                    // Resets the filter and header state so the search does not carry over to
                    // later visits of this folder.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // The language folder is opened by the "Language--" prefixed name, the same
                    // prefix AddLanguageTest uses as the entity_id in its cleanup.
                    homePage = new HomePage(driver, "Language--TEST LANGUAGE", "Language Translations");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("0a31e318-7f0a-4485-94bc-2c6a07107f4a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'TEST LANGUAGE' language folder.");
                    // A string added only to the master list is expected to appear in the language
                    // folder without any extra step.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Federal Law", 10), "Fail: Added string for translation under 'Master Translation List' folder is not present on 'TEST LANGUAGE' language folder.");

                    // The row action opens a dialog with the same title as the add dialog, so a
                    // new handler is built for it.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Federal Law", "Set Translation");
                    stringActionHandler = new StringActionHandler(homePage, GetTextType.ParagraphText, "New string translation");
                    // The translation is even longer than the source string, so the comparison
                    // below checks a second, larger value for capping.
                    string stringTranslated = "La ley federal requiere que Contoso Lender obtenga, verifique y registre información que lo identifique cuando Abres una cuenta.Contoso Lender usará su nombre, dirección, fecha de nacimiento y otra información para este propósito.Al presentar su solicitud, acepta que, si se aprueba, podemos proporcionarle una tarjeta de crédito Contoso Lender.";
                    stringActionHandler.Text = stringTranslated;
                    stringActionHandler.ClickOnOkButton();
                    FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(), "Fail: 'New string translation' dialog does not get closed after clicked on the OK button.");

                    // Waits on the report part itself, since setting the translation refreshes the
                    // grid in place rather than navigating away.
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Search("Federal Law");

                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, System.TimeSpan.FromSeconds(5)), "Fail: Not getting expected data rows count on report viewer of 'Master Translation List' folder after searching for added string.");
                    // Reads the translated value from the first row after the filter has reduced
                    // the grid to one row.
                    cellValue = reportViewerPart.ReportViewer.GridView.GetCellValue("0", "Translated String", 1);
                    FrameworkUnitTestAssertion.Assert(cellValue == stringTranslated, $"Fail: Added translation for string which is of 348 char is capped, expected '{stringTranslated}' and Getting '{cellValue}'.");
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Returns to the master list because deletion is done there, not from the
                    // language folder.
                    homePage = new HomePage(driver, "SYSTEM/TRANSLATION/MASTERLIST", "Master Translations");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("84f226ca-23f3-4718-b3f8-73113df9daec");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'Master Translation List' folder.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Federal Law", 10), "Fail: Added string for translation is not present on 'Master Translation List' folder.");

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Federal Law", "Delete Translation");
                    // The delete confirmation is handled as a property-grid action editor
                    // submitted through its update button.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Confirm Delete", isActionEditor: true, useUpdateButton: true);
                    propertyGridDialog.SubmitValueOnPropertyGrid();

                    homePage.WaitUntilSpinnerGone();
                    // The grid is looked up again after the delete so the presence check reads the
                    // refreshed rows.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("84f226ca-23f3-4718-b3f8-73113df9daec");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'Master Translation List' folder.");
                    // Negated check: the row must be gone. It passes 2 as the second argument
                    // where the presence checks pass 10.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent("Federal Law", 2), "Fail: String for translation is present on 'Master Translation List' folder after deleting it.");

                    homePage = new HomePage(driver, "Language--TEST LANGUAGE", "Language Translations");
                    homePage.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("0a31e318-7f0a-4485-94bc-2c6a07107f4a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'TEST LANGUAGE' language folder.");
                    // Deleting from the master list is expected to leave the language's row in
                    // place, so this is a presence check, not an absence check.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Federal Law", 10), "Fail: String for translation is not present under 'TEST LANGUAGE' language folder when deleted it from 'Master Translation List' folder.");
                }
                finally
                {
                    // Runs even when an assertion fails, so a leftover filter does not affect the
                    // next test on this folder.
                    reportViewerPart?.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    ORM<TranslationEntity> translationEntityORM = new ORM<TranslationEntity>();
                    // Matches by a Contains condition on the string's opening words and removes
                    // only the first match; if no row matches, nothing is deleted.
                    TranslationEntity translationEntity = translationEntityORM.Fetch(new FieldWhereCondition("string_to_translate", QueryMatchType.Contains, "Federal Law requires Contoso Lender obtain")).FirstOrDefault();
                    if (translationEntity != null)
                        translationEntityORM.Delete(translationEntity);

                    ORM<LanguageTranslation> languageTranslationEntityORM = new ORM<LanguageTranslation>();
                    // The language's translation row is keyed by for_string, so it is removed
                    // separately from the master record above.
                    LanguageTranslation languageTranslation = languageTranslationEntityORM.Fetch(new FieldWhereCondition("for_string", QueryMatchType.Contains, "Federal Law requires Contoso Lender obtain")).FirstOrDefault();
                    if (languageTranslation != null)
                        languageTranslationEntityORM.Delete(languageTranslation);
                }
            });
        }

        [Test]
        public void AddLanguageTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This single name feeds the row lookups, the breadcrumb path, the delete action
                // label, the expected confirm message and the cleanup ID, so changing it here
                // keeps them all in step.
                const string languageName = "LanguageTesting";

                try
                {
                    HomePage homePage;

                    homePage = new HomePage(driver, "SYSTEM/TRANSLATION", "Folder View");
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);

                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on the 'Languages' folder.");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Add Language");

                    StringActionHandler stringActionHandler = new StringActionHandler(homePage, GetTextType.ParagraphText, "New Language");
                    // OK is pressed with no text first so that the empty-name validation is
                    // triggered and checked.
                    stringActionHandler.ClickOnOkButton();

                    ValidationDialog validationDialog = new ValidationDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(validationDialog.IsDisplayed(), "Fail: Validation dialog is not displayed when not entered any name for the new language.");
                    string message = validationDialog.GetMessage();
                    FrameworkUnitTestAssertion.Assert(message == "Text cannot be empty", $"Fail: Validation message displayed when not entered any name for the new language does not matched, expected 'Text cannot be empty' but getting '{message}'.");
                    // Dismissing the validation dialog returns to the still-open New Language
                    // dialog, whose text is then filled in.
                    validationDialog.ClickYes();

                    homePage.WaitUntilSpinnerGone();
                    stringActionHandler.Text = languageName;
                    stringActionHandler.ClickOnOkButton();

                    FrameworkUnitTestAssertion.Assert(stringActionHandler.IsDialogClosed(), "Fail: 'New Language' dialog does not get closed after clicked on the OK button.");
                    homePage.WaitUntilSpinnerGone();

                    // The Languages folder grid is found by its own component ID, which differs
                    // from the ID of the language-folder grid used after opening the language.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on the 'Languages' folder.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(languageName, 10), $"Fail: Added language '{languageName}' is not present on the 'Languages' folder.");

                    // Runs the row's default action, which opens the language; the breadcrumb
                    // check confirms the navigation.
                    reportViewerPart.ReportViewer.GridView.RunDefaultActionByName(languageName);
                    
                    homePage.WaitUntilSpinnerGone();
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"System>System Data>Languages>{languageName}", "Correct path is not displayed on breadcrumb after clicking on the added language.");

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("0a31e318-7f0a-4485-94bc-2c6a07107f4a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on the added language folder.");
                    // A new language folder is expected to list existing strings, so a known
                    // string key is used to prove the list loaded.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormControlHelpMessage", 10), "Fail: 'FormControlHelpMessage' for string is not present on the added language folder.");

                    // A fresh action bar model is built because the page content changed after
                    // navigating into the language.
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(5), "Fail: Portal action bar not loaded on the 'Languages' folder.");
                    // The delete action's label embeds the language name in quotes, so it must
                    // match the name exactly.
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", $"Delete \"{languageName}\" Language");

                    ConfirmActionHandler confirmActionHandler = new ConfirmActionHandler(homePage, "Delete language");
                    // The expected message is built with the same quoting as the action label, and
                    // it is compared exactly.
                    string confirmationMessage = $"This language may be used by account, are you sure you want to delete \"{languageName}\" language?";
                    message = confirmActionHandler.GetMessage();
                    FrameworkUnitTestAssertion.Assert(message == confirmationMessage, $"Fail: Not getting correct message on the 'Delete language' dialog, expected '{confirmationMessage}' but getting '{message}'.");

                    confirmActionHandler.ClickOnOkButton();
                    homePage.WaitUntilSpinnerGone();
                    // After deleting the language it was viewing, the page is expected to fall
                    // back to the parent Languages folder.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("System>System Data>Languages", "Correct path is not displayed on breadcrumb after deleting the added language when present on the same folder.");

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on the 'Languages' folder.");
                    // Negated check confirming that the deleted language no longer appears in the
                    // list.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(languageName, 2), $"Fail: Added language '{languageName}' is still present on the 'Languages' folder after deleting it.");
                }
                finally
                {
                    ORM<LanguageData> languageDataEntityORM = new ORM<LanguageData>();
                    // Deletes by condition without fetching first, which also covers runs that
                    // failed before the deletion through the interface; the entity_id is the name
                    // with the "Language--" prefix.
                    languageDataEntityORM.Delete(new FieldWhereCondition("entity_id", QueryMatchType.Equals, $"Language--{languageName}"));
                }
            });
        }
    }
}
