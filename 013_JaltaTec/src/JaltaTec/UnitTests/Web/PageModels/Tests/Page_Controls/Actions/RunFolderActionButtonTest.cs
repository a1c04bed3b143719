/*
 * Opens a portal page in a fixed folder and finds seven run-folder action buttons by their
 * component IDs. It checks their rendered text, image, alignment, visibility, enabled state and
 * help message. It then clicks five of them in turn, waiting on the portal spinner after each
 * click. After each wait it wraps the resulting dialog in a page model, checks the dialog title
 * and closes the dialog before the next click. All steps run inside the one driver session that
 * WebTestRunner.RunTest supplies.
 */
using System;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using Assert = TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Actions
{
    [FrameworkUnitTestCategory("Page Controls", "Page Action Controls")]
    [TestFixture]
    public class RunFolderActionButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Folder that holds the test page; it is passed together with the page name when HomePage
        /// is built.
        /// </summary>
        private const string FolderID = "21481970-ab8b-11e8-b112-e0d55e9239a6";

        [Test]
        public void BasicPropertyTest()
        {
            // Page inside FolderID whose components carry the button IDs used below.
            string pageName = "BasicPropertyTestPage";
            WebTestRunner.RunTest(driver =>
            {
                // Open the page 
                var homePage = new HomePage(driver, FolderID, pageName);
                // Waits on the portal spinner with a five-second span before any component is
                // looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                //RunFolderActionButton
                var runFolderActionButtonAsDisable = homePage.GetComponentByID<RunFolderActionButton>("ee040bdc-1741-49eb-b40d-1a080ef26182");
                // Each lookup is followed by a ButtonType assignment, and each assignment matches
                // the variable's name except for this one. Here the button used for the disabled
                // check is typed as PrimaryActionButton. The hidden button below gets no
                // ButtonType, and only its IsVisible is read.
                runFolderActionButtonAsDisable.ButtonType = ButtonType.PrimaryActionButton;
                var runFolderActionButtonAsLink = homePage.GetComponentByID<RunFolderActionButton>("9140e7fc-d651-4406-96f3-1d84f012833c");
                runFolderActionButtonAsLink.ButtonType = ButtonType.Link;
                var runFolderActionButtonAsImageButton = homePage.GetComponentByID<RunFolderActionButton>("53c530f8-a8bd-4813-a6f4-901fa17dcb80");
                runFolderActionButtonAsImageButton.ButtonType = ButtonType.Image;
                var runFolderActionButtonAsPrimaryActionButton = homePage.GetComponentByID<RunFolderActionButton>("c928ef02-57d6-4c3b-903c-65ff6bc58ae4");
                runFolderActionButtonAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                var runFolderActionAsButton = homePage.GetComponentByID<RunFolderActionButton>("feb63439-9217-49fa-8c13-158e749185e4");
                runFolderActionAsButton.ButtonType = ButtonType.Button;
                var runFolderActionAsSecondaryActionButton = homePage.GetComponentByID<RunFolderActionButton>("8a4ec9bb-5fd4-478c-903f-83675304c44a");
                runFolderActionAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                //Hidden
                var runFolderActionButtonAsHidden = homePage.GetComponentByID<RunFolderActionButton>("8b4892f8-a8c0-42c8-b204-62f9b017fe80");

                // Asserting that given text is displayed on the given button
                string buttonText = "Run Folder Action Button (Link): Comment \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Equals needs an exact match, so every escaped quote, backslash and brace in the
                // expected string must render unchanged. The disabled, image and hidden buttons
                // get no text check.
                Assert.Assert(runFolderActionButtonAsLink.Text.Equals(buttonText), $"Fail:Given button text with special character is not displayed on runFolderActionButtonAsLink. expected: {buttonText}, but getting '{runFolderActionButtonAsLink.Text}'");

                // Same special-character suffix as the link button, with a "(Primary)" label in
                // the prefix.
                buttonText = "Run Folder Action Button (Primary): Comment \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                Assert.Assert(runFolderActionButtonAsPrimaryActionButton.Text.Equals(buttonText), $"Fail:Given button text with special character is not displayed on runFolderActionButtonAsPrimaryActionButton. expected:  {buttonText}, but getting '{runFolderActionButtonAsPrimaryActionButton.Text}'");

                // The plain button has no type label in its prefix.
                buttonText = "Run Folder Action Button: Comment \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                Assert.Assert(runFolderActionAsButton.Text.Equals(buttonText), $"Fail:Given button text with special character is not displayed on runFolderActionAsButton. expected:  {buttonText}, but getting '{runFolderActionAsButton.Text}'");

                // This label names the "To Do (Assigned To Me)" action, matching the assignment
                // dialog this button opens further down.
                buttonText = "Run Folder Action Secondary Button: To Do (Assigned To Me) \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                Assert.Assert(runFolderActionAsSecondaryActionButton.Text.Equals(buttonText), $"Fail:Given button text with special character is not displayed on runFolderActionAsSecondaryActionButton. expected:  {buttonText}, but getting '{runFolderActionAsSecondaryActionButton.Text}'");

                // Asserting that Run Folder Action Button is display with given image
                string url = "Action/LoadImageControlImage/?id=53c530f8a8bd4813a6f4901fa17dcb80howcast_100_100png";

                // The id segment of the expected URL is the image button's component ID with its
                // hyphens removed. For example, 53c530f8-a8bd-4813-a6f4-901fa17dcb80 becomes
                // 53c530f8a8bd4813a6f4901fa17dcb80, followed by the image name.
                Assert.Assert(runFolderActionButtonAsImageButton.HasImage(url), "Fail:Given image is not displayed on runFolderActionButtonAsImageButton.");
                //Image Alignment
                runFolderActionButtonAsImageButton.AssertImageAlignedToCenter(2);

                // Asserting Run Folder Primary Action Button is visible or not
                Assert.Assert(runFolderActionButtonAsPrimaryActionButton.IsVisible, "Fail: runFolderActionButtonAsPrimaryActionButton is not visible, even after making its 'Initially Visible' property as true.");
                // Asserting Run Folder Action as Hidden is visible or not
                Assert.Assert(!runFolderActionButtonAsHidden.IsVisible, "Fail: runFolderActionButtonAsHidden is visible, even after making its 'Initially Visible' property as false.");

                // Asserting Run Folder Action as Link Button is enable or not
                Assert.Assert(runFolderActionButtonAsLink.IsEnable, "Fail: runFolderActionButtonAsLink is not enable, even after making its 'Initially Enable' property as true.");
                // Asserting Run Folder Action as Disable Button is enable or not
                Assert.Assert(!runFolderActionButtonAsDisable.IsEnable, "Fail: runFolderActionButtonAsDisable is enable, even after making its 'Initially Enable' property as false.");

                // Asserting correct help message displayed after mouse hover on the button
                Assert.Assert(runFolderActionButtonAsImageButton.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on runFolderActionButtonAsImageButton. Expected '{WebTestConstants.HelpMessage}' and actual is '{runFolderActionButtonAsImageButton.HelpMessage}'");

                // Asserting that Action Dialog open after pressing Action Button
                runFolderActionButtonAsPrimaryActionButton.Click();
                // The wait comes after the click so that the dialog has loaded before the page
                // model is built and its title is read.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The dialog model is built with the expected title, and GetTitle is then compared
                // with that same literal.
                AddCommentDialog addCommentDialog = new AddCommentDialog(homePage,"Comment");
                // Checking the Action Dialog title
                Assert.Assert(addCommentDialog.GetTitle() == "Comment", $"Fail: On Add Comment Dialog Title does not matched, Expected 'Comment', but getting '{addCommentDialog.GetTitle()}' ");
                // Closes the comment dialog before the next button is clicked, so that each title
                // check reads only the dialog just opened.
                addCommentDialog.Close();

                // Unlike the primary button, the image button opens an assignment dialog rather
                // than a comment dialog.
                runFolderActionButtonAsImageButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // AddAssignmentDialog is located by the "To Do (Assigned To Me)" title, the same
                // text that the assertion below expects.
                AddAssignmentDialog addAssignmentsDialog = new AddAssignmentDialog(homePage, "To Do (Assigned To Me)");
                // Checking the Action Dialog title
                Assert.Assert(addAssignmentsDialog.GetTitle() == "To Do (Assigned To Me)", $"Fail: Title of To Do (Assinged To Me) Assingment Dialog which open after clicking on runFolderActionButtonAsImageButton does not matched, Expected '{"To Do (Assigned To Me)"}', but getting '{addAssignmentsDialog.GetTitle()}' ");
                // Closes the assignment dialog before the link button is clicked.
                addAssignmentsDialog.Close();

                // The link button opens the same comment dialog as the primary button.
                runFolderActionButtonAsLink.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Reuses the addCommentDialog variable with a new model for the freshly opened
                // dialog.
                addCommentDialog = new AddCommentDialog(homePage, "Comment");
                // Checking the Action Dialog title
                Assert.Assert(addCommentDialog.GetTitle() == "Comment", $"Fail: Title of Add Comment Dialog which open after clicking on runFolderActionButtonAsLink does not matched, Expected 'Comment', but getting '{addCommentDialog.GetTitle()}' ");
                // Closes the dialog so that the plain button's click starts with no dialog open.
                addCommentDialog.Close();

                // The plain button is also expected to open the "Comment" dialog.
                runFolderActionAsButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Another new model; the earlier instance is left behind after its Close.
                addCommentDialog = new AddCommentDialog(homePage, "Comment");
                // Checking the Action Dialog title
                Assert.Assert(addCommentDialog.GetTitle() == "Comment", $"Fail: Title of Add Comment Dialog which open after clicking on runFolderActionAsButton does not matched, Expected 'Comment', but getting '{addCommentDialog.GetTitle()}' ");
                // Closes the comment dialog before the secondary button is clicked.
                addCommentDialog.Close();

                // Last click; the disabled and hidden buttons are never clicked.
                runFolderActionAsSecondaryActionButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The secondary button opens the same assignment dialog as the image button.
                addAssignmentsDialog = new AddAssignmentDialog(homePage, "To Do (Assigned To Me)");
                // Checking the Action Dialog title
                Assert.Assert(addAssignmentsDialog.GetTitle() == "To Do (Assigned To Me)", $"Fail: Title of To Do (Assinged To Me) Assingment Dialog which open after clicking on runFolderActionAsSecondaryActionButton does not matched, Expected '{"To Do (Assigned To Me)"}', but getting '{addAssignmentsDialog.GetTitle()}' ");
                // Closes the final dialog before the lambda returns and the test run ends.
                addAssignmentsDialog.Close();

            });
        }
    }
}
