/*
 * Runs browser checks on the image display control inside running flows, asserting on whether it
 * loads, its image source, whether it is visible or enabled, its validation and its rendered size.
 * Each test passes a lambda to WebTestRunner.RunTest, and the driver it supplies is used to build
 * a RunFlowPage for one flow ID. Controls are then looked up on that page by component ID. Within
 * a test the order matters: a control is checked as loaded before its properties are read, and
 * text, selection or submit actions come before the assertions on the rules, validation or data
 * flows they trigger. The class holds no fields, so the five tests share no state, and each opens
 * its own flow page.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Display_Controls
{
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using TorveNor.Utilities.FrameworkUnitTests;
    using System;
    using System.Drawing;
    using System.Linq;
    using NUnit.Framework;

    /// <summary>
    /// Tags the fixture with two category labels through FrameworkUnitTestCategory and marks it for
    /// NUnit. The base class BaseUnitTest is inherited, but this class adds no fields or setup of
    /// its own, so everything a test needs is built inside its own RunTest lambda.
    /// </summary>
    [FrameworkUnitTestCategory(new[] { "Form Controls", "Form Display Controls" })]
    [NUnit.Framework.TestFixture]
    public class SilverImageWebTest : BaseUnitTest
    {
        // Opens one form that holds four image controls, each fed from a different kind of source
        // (URL, data, library, file), plus a button. It checks that all five load, then compares
        // one help message and the image source of each image.
        [NUnit.Framework.Test]
        public void BasicTest()
        {
            // The driver handed to this lambda is the only link to the browser. Every page object
            // below is built from it, so none of them can be created outside the lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument picks the flow to open. Every component ID looked up below
                // has to exist on the form this flow shows, or GetComponentByID will not find it.
                var runFlowPage = new RunFlowPage(driver, "abc9135f-b3d5-11e7-9c11-902b34b80ee3");
                var silverImageWithStaticImageFromURL = runFlowPage.GetComponentByID<SilverImage>("fa4a577e-107c-4a44-bd6a-4520da2ce825");
                var silverImageWithImageFromData = runFlowPage.GetComponentByID<SilverImage>("a167d41c-608a-469a-8535-938ad4ac8a91");
                var silverImageWithStaticImageFromLibrary = runFlowPage.GetComponentByID<SilverImage>("1460ddd6-933c-46c6-b639-264d8e656a7c");
                var silverImageWithStaticImageFromFile = runFlowPage.GetComponentByID<SilverImage>("c93828e8-2f78-46cf-92f8-7c0efd8cd8b4");
                // The button is only checked for loading in this test and is never clicked, so no
                // submit or navigation happens here.
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("09692170-d658-48f3-a0dc-3d2e33b5c110");

                // The load checks run before any property is read. That way a control missing from
                // the form fails with a named message instead of failing inside a later source
                // comparison.
                FrameworkUnitTestAssertion.Assert(silverImageWithStaticImageFromURL.IsLoaded,
                                                    $"Fail: {nameof(SilverImage)} with static image from URL is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(silverImageWithImageFromData.IsLoaded,
                                                    $"Fail: {nameof(SilverImage)} with image from data name is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(silverImageWithStaticImageFromLibrary.IsLoaded,
                                                    $"Fail: {nameof(SilverImage)} with static image from library is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(silverImageWithStaticImageFromFile.IsLoaded,
                                                    $"Fail: {nameof(SilverImage)} with static image from file is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, 
                                                 $"Fail: {nameof(SilverButton)} is not loaded on the form");

                // Only the URL-fed image has its help message compared, and the expected text
                // comes from the shared WebTestConstants.HelpMessage. Changing that constant
                // changes what this check expects.
                FrameworkUnitTestAssertion.Assert(silverImageWithStaticImageFromURL.HelpMessage == WebTestConstants.HelpMessage,
                                                  $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{silverImageWithStaticImageFromURL.HelpMessage}'");

                // Each of the three static images is checked with AssertImageSourceFromFile
                // against a literal string for its expected source. Those strings must be edited
                // whenever the form's configured images change.
                string imageUrlWithStaticImageURLFile = "http://www.images.example/uploads/2014/07/logo.png";
                silverImageWithStaticImageFromURL.AssertImageSourceFromFile(imageUrlWithStaticImageURLFile, "Image source does not matched for silver image given from URL labeled as 'Silver Image With Static Image Using URL'.");

                // The library image is expected to come from an SVG handler path. The path is
                // given already percent-encoded, with width and height of 48 in the query string,
                // so any change to the library entry or the requested size has to be written here
                // in the same encoded form.
                string imageUrlWithStaticImageFromLibraryUrlFile = "/decisions/Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.flow%20step%20%7Cdecisions_100_100.png&width=48&height=48";
                silverImageWithStaticImageFromLibrary.AssertImageSourceFromFile(imageUrlWithStaticImageFromLibraryUrlFile, "Image source does not matched for silver image given from Library labeled as 'Silver Image With Static Image From Library'.");

                // For the file-fed image the expected value is a bare file name with no path in
                // front, unlike the URL and library cases above.
                string imageUrlWithStaticImageFromFileUrlFile = "Cute-Baby-Groot-Guardians-Of-The-Galaxy-Vol.-2-Wallpaper-13723.jpg";
                silverImageWithStaticImageFromFile.AssertImageSourceFromFile(imageUrlWithStaticImageFromFileUrlFile, "Image source does not matched for silver image given from File labeled as 'Silver Image With Static Image From File'.");

                // The data-fed image is checked with AssertImageSource, which takes only a message
                // and no expected path. Its source therefore comes from the flow's data and is not
                // written in this test.
                silverImageWithImageFromData.AssertImageSource("Image source does not matched for silver image labeled as 'SilverImage With Data Name'.");
            });
        }

        // Checks rules that enable, disable, show and hide images, first in their state at load
        // time and then after the text box is set to two different values in turn. Each value
        // flips the images whose rules read it.
        [NUnit.Framework.Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "abc91362-b3d5-11e7-9c11-902b34b80ee3");
                var imageInitiallyEnableAndVisible = runFlowPage.GetComponentByID<SilverImage>("465d6005-90d6-4ca7-8670-017b75a7ed41");
                var imageInitiallyDisableAndVisible = runFlowPage.GetComponentByID<SilverImage>("a27ca976-9576-447e-a8de-569a8bb587c8");
                var imageMakeEnableDisableByRuleFalse = runFlowPage.GetComponentByID<SilverImage>("879336c6-d902-4729-ba4f-148a14e08a59");
                var imageMakeEnableDisableByRuleTrue = runFlowPage.GetComponentByID<SilverImage>("34128536-d30d-47ec-ba7b-b4af8ac728f6");
                var imageMakeVisibleHideByRuleFalse = runFlowPage.GetComponentByID<SilverImage>("30d645da-e10d-488c-927c-6758f5b5f345");
                var imageMakeVisibleHideByRuleTrue = runFlowPage.GetComponentByID<SilverImage>("9e57bbdd-4302-4a0e-a888-8d4814e8a5dd");
                var imageVisibleHideByRuleRunAtStartup = runFlowPage.GetComponentByID<SilverImage>("262232d4-e577-49af-a1cc-ba06dc449706");
                var imageEnableDisableHideShowByRuleRunAtStartup = runFlowPage.GetComponentByID<SilverImage>("31d38e8c-88ed-41e4-94aa-47916c0903e2");
                var imageEnableDisableByRuleAsFormInputData = runFlowPage.GetComponentByID<SilverImage>("148c913f-21b4-4d10-a75a-67d7b5d002c9");
                var imageVisibleHideByRuleAsFormInputData = runFlowPage.GetComponentByID<SilverImage>("882f99f4-de85-4631-ac35-098898d8d515");
                var silverButton = runFlowPage.GetComponentByID<SilverButton>("f59ddc7a-3aee-46ca-81cf-80bee958dc93");
                // The text box is the single input that drives the value-dependent rules checked
                // below.
                var silverText = runFlowPage.GetComponentByID<SilverTextBox>("529b6b86-eb68-42c4-891a-c8c389203c7f");

                // The text box must be loaded before its Text is set later on. This check makes a
                // missing input fail here instead of at the first rule assertion.
                FrameworkUnitTestAssertion.Assert(silverText.IsLoaded, $"Fail: {nameof(SilverTextBox)} is not loaded on the form");

                // The checks on the two initial images mix wait-based calls (IsEnabledWithWait)
                // with direct ones (IsVisible, IsDisabled). The wait-based calls give the state
                // time to settle before the result is read.
                FrameworkUnitTestAssertion.Assert(imageInitiallyEnableAndVisible.IsEnabledWithWait(),
                    $"Fail: 'Initially Enable And Visible Image' expected to be enable but it is disabled.");

                FrameworkUnitTestAssertion.Assert(imageInitiallyEnableAndVisible.IsVisible(),
                    $"Fail: 'Initially Enable And Visible Image' expected to be visible but it is hidden.");

                FrameworkUnitTestAssertion.Assert(imageInitiallyDisableAndVisible.IsDisabled(),
                    $"Fail: 'Initially Disable Visible Image' expected to be disable but it is enabled.");

                FrameworkUnitTestAssertion.Assert(imageInitiallyDisableAndVisible.IsVisible(),
                    $"Fail: 'Initially Disable Visible Image' expected to be visible but it is hidden.");

                // These two images have rules that run at startup. Before any text is entered they
                // are expected to be disabled and hidden respectively, and after the first value
                // is typed both are expected to flip.
                FrameworkUnitTestAssertion.Assert(imageEnableDisableHideShowByRuleRunAtStartup.IsDisabledWithWait(),
                    $"Fail: 'Disable Image By Rule Run At Startup' expected to be disable but it is enabled.");

                FrameworkUnitTestAssertion.Assert(imageVisibleHideByRuleRunAtStartup.IsHiddenWithWait(),
                    $"Fail: 'Hide Image By Rule Run At Startup' expected to be hide but it is visible.");

                // After this first value is set, the images labelled as disabling or hiding on
                // TRUE are expected to become disabled and hidden. The ones labelled FALSE are
                // expected to be enabled and visible, the startup-rule images enabled and visible,
                // and the form-input-data images disabled and hidden.
                silverText.Text = "admin";

                // Every check after a text change uses a WithWait call, because the rule has to be
                // evaluated after the input changes before the control's state is updated.
                FrameworkUnitTestAssertion.Assert(imageMakeEnableDisableByRuleTrue.IsDisabledWithWait(),
                    $"Fail: 'Make Image Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be disable but it is enabled.");

                FrameworkUnitTestAssertion.Assert(imageMakeVisibleHideByRuleTrue.IsHiddenWithWait(),
                    $"Fail: 'Make Image Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be hide but it is visible.");

                FrameworkUnitTestAssertion.Assert(imageMakeEnableDisableByRuleFalse.IsEnabledWithWait(),
                    $"Fail: 'Make Image Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be enable but it is disbaled.");

                FrameworkUnitTestAssertion.Assert(imageMakeVisibleHideByRuleFalse.IsVisibleWithWait(),
                    $"Fail: 'Make Image Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be visible but it is hidden.");

                // The two startup-rule images are rechecked here and now expected to be enabled
                // and visible, the reverse of their state before any text was entered.
                FrameworkUnitTestAssertion.Assert(imageEnableDisableHideShowByRuleRunAtStartup.IsEnabledWithWait(),
                    $"Fail: 'Hide Image By Rule Run At Startup' expected to be enable but it is disabled.");

                FrameworkUnitTestAssertion.Assert(imageVisibleHideByRuleRunAtStartup.IsVisibleWithWait(),
                    $"Fail: 'Disable Image By Rule Run At Startup' expected to be visible but it is hidden.");

                // The two images whose rules take form input data are expected to be disabled and
                // hidden once the first value is set.
                FrameworkUnitTestAssertion.Assert(imageEnableDisableByRuleAsFormInputData.IsDisabledWithWait(),
                    $"Fail: 'Disable Image By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");

                FrameworkUnitTestAssertion.Assert(imageVisibleHideByRuleAsFormInputData.IsHiddenWithWait(),
                    $"Fail: 'Hide Image By Rule With Input Type as Form Input Data' expected to be hide but it is visible.");

                // Setting the second value reverses the TRUE and FALSE pairs. The FALSE images are
                // now expected to be disabled and hidden, and the TRUE images enabled and visible.
                silverText.Text = "Decisions";

                FrameworkUnitTestAssertion.Assert(imageMakeEnableDisableByRuleFalse.IsDisabledWithWait(),
                    $"Fail: 'Make Image Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be disable but it is enabled.");

                FrameworkUnitTestAssertion.Assert(imageMakeVisibleHideByRuleFalse.IsHiddenWithWait(),
                    $"Fail: 'Make Image Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be hide but it is visible.");

                FrameworkUnitTestAssertion.Assert(imageMakeEnableDisableByRuleTrue.IsEnabledWithWait(),
                    $"Fail: 'Make Image Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be enable but it is disbaled.");

                FrameworkUnitTestAssertion.Assert(imageMakeVisibleHideByRuleTrue.IsVisibleWithWait(),
                    $"Fail: 'Make Image Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be visible but it is hidden.");

                // Only the disabled state of the form-input-data image is checked again, with an
                // explicit two-second wait passed in. Its hidden state and the startup-rule images
                // are not rechecked after the second value.
                FrameworkUnitTestAssertion.Assert(imageEnableDisableByRuleAsFormInputData.IsDisabledWithWait(TimeSpan.FromSeconds(2)),
                    $"Fail: 'Disable Image By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");
            });
        }

        // Works in two stages. On the first form it checks validation messages, each image source
        // case and one source driven by a combo box, then fixes the input and submits. On the next
        // form it checks that an image follows a list selection through two rounds of picks.
        [NUnit.Framework.Test]
        public void ValidationAndDataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "abc91365-b3d5-11e7-9c11-902b34b80ee3");
                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("ef19d0f4-26e7-41e3-8170-807dad513da8");
                var imageValidationInDynamicMode = runFlowPage.GetComponentByID<SilverImage>("2d40ac18-42c1-43ee-91d2-2dc812ceb169");
                var imageWithImageFromNoIconImageWhenImageIsMissing = runFlowPage.GetComponentByID<SilverImage>("669b9384-bb3b-4055-b7c8-d20bb5a848c1");
                var imageWithImageFromURL = runFlowPage.GetComponentByID<SilverImage>("b8b27225-cd37-4070-b7e8-8125ccd8d9f1");
                var imageWithImageFromFile = runFlowPage.GetComponentByID<SilverImage>("967790ec-a7be-4609-9456-588739c49b7c");
                var imageWithImageFromLibrary = runFlowPage.GetComponentByID<SilverImage>("12c17b8c-c9e5-4482-809a-0c1455786fc0");
                var imageWithInvalidImage = runFlowPage.GetComponentByID<SilverImage>("71bd3992-3cf5-4018-939d-cb43e477c0e5");
                var imageWithImageFromNoIconImage = runFlowPage.GetComponentByID<SilverImage>("8ac8da03-21e1-4109-854a-56670aee51d6");
                var imageWithoutAssertion = runFlowPage.GetComponentByID<SilverImage>("de723b4e-97e1-40b9-9d3c-7f8761d3cfac");
                var imageWithImageFromDataFlow = runFlowPage.GetComponentByID<SilverImage>("05fcc37a-b919-470b-bc8d-387575bb96f8");

                // The combo box drives the source of the data-flow image. The test compares that
                // image's source before and after a selection.
                var comboBoxWithImageFromUrlColumn = runFlowPage.GetComponentByID<SilverCombo>("c5e1371e-e8a4-4088-8133-c29f85f50151");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("316cf9cc-d5fa-4f3c-af47-4295dfcfac7f");

                // Holds only the data-URI prefix for the file-fed image. The same variable is
                // reassigned later to hold the library image's expected path.
                var imageSourceFromFile = "data:image/jpg;base64,";

                // The text box has to be loaded before it is typed into, because its value decides
                // both the validation checks here and whether the later submit goes through.
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, $"Fail: {nameof(SilverTextBox)} is not loaded on the form");

                // A value other than "admin" is entered, so the rule whose message reads "Value
                // should be admin" is expected to show on both the image and the text box.
                textBox.Text = "decisions";

                FrameworkUnitTestAssertion.Assert(imageValidationInDynamicMode.HasValidationWithMessage("Value should be admin"),
                                                    "Fail: Validation does not visible on image control labeled as 'Validation Border On Image'.");

                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value should be admin"),
                                                    "Fail: Validation does not visible on TextBox control.");

                // This expected URL is set here but only used by the URL image check a few steps
                // below.
                var imageSourceFromUrl = $"https://upload.wikimedia.org/wikipedia/commons/thumb/9/9e/Amitabh_Bachchan_December_2013.png/220px-Amitabh_Bachchan_December_2013.png";
                // AssertSourceContent is given only the data-URI prefix, not the encoded image
                // bytes, so the file-fed image is checked for the kind of source it uses and not
                // for its exact data.
                imageWithImageFromFile.AssertSourceContent(imageSourceFromFile, "Image source does not matched for silver image labeled as 'Image From File'.");

                // The variable now holds the library image's expected handler path. This path has
                // no leading slash and asks for width and height of 48 in its query string.
                imageSourceFromFile = $"Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.basic_foun.16x16.plain%7Cabout.png&width=48&height=48";
                imageWithImageFromLibrary.AssertImageSourceFromFile(imageSourceFromFile, "Image source does not matched for silver image labeled as 'Image From Library'.");

                imageWithImageFromURL.AssertImageSourceFromFile(imageSourceFromUrl, "Image source does not matched for silver image labeled as 'Image From URL'.");

                // An image with an invalid source is expected to fall back to the error image
                // under /decisions/Content/Images.
                imageWithInvalidImage.AssertImageSourceFromFile($"/decisions/Content/Images/image-error.png", "Image source does not matched for silver image labeled as 'Invalid Image'.");

                // The no-icon image is expected to show the no-image placeholder from the same
                // folder.
                imageWithImageFromNoIconImage.AssertImageSourceFromFile($"/decisions/Content/Images/image-no-image.png", "Image source does not matched for silver image labeled as 'No Icon Image'.");

                imageWithImageFromNoIconImageWhenImageIsMissing.AssertImageSourceFromFile("", "Image source does not matched for silver image labeled as 'No Icon Image When Image Is Missing'.");

                // Reads the data-flow image's source before the combo selection. Only inequality
                // is asserted afterwards, so the check proves the source changed but not what it
                // changed to.
                var imageWithImageFromDataFlowDefaultImage = imageWithImageFromDataFlow.GetImageSource();
                comboBoxWithImageFromUrlColumn.SelectItem("Amitabh");
                // The test waits until the combo box reports the new value before reading the
                // image again. Without this, the second read could run before the data flow has
                // updated the image.
                FrameworkUnitTestAssertion.Assert(comboBoxWithImageFromUrlColumn.HasValueWithWait("Amitabh"),
                    "Fail: Dropdown value does not change after changing the dropdown selection. " +
                        $"Expected is 'Amitabh' and actual is '{comboBoxWithImageFromUrlColumn.Text}'.");

                var imageWithImageFromDataFlowAfterChange = imageWithImageFromDataFlow.GetImageSource();

                FrameworkUnitTestAssertion.Assert(imageWithImageFromDataFlowDefaultImage != imageWithImageFromDataFlowAfterChange,
                                                    $"Image from data flow does not change on selection from combo box.");

                // Setting "admin" satisfies the validation rule. The submit click that follows
                // depends on it, and the next form is looked up only after it.
                textBox.Text = "admin";

                submitButton.Click();

                // The wait for the submit makes sure the two components below are looked up on the
                // next form and not on the one just submitted.
                runFlowPage.WaitForFormSubmit();
                var listControlWithImageMultiSelectionData = runFlowPage.GetComponentByID<SilverList>("ca276736-54e6-4645-b537-956ede36f949");
                var imageControlWithImageMultiSelectionData = runFlowPage.GetComponentByID<SilverImage>("80d9d3ed-b66a-4697-a781-ee185e17feea");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsLoaded,
                                                    "Fail: List Control is not loaded on the form.");

                FrameworkUnitTestAssertion.Assert(imageControlWithImageMultiSelectionData.IsLoaded,
                                                    "Fail: Image Control is not loaded on the form.");

                // Before any pick, the list is expected to have no selected item and the image to
                // show the no-image placeholder.
                listControlWithImageMultiSelectionData.AssertSelectedItemCount(0, 
                                                        "Fail: Expected no item should be selected from the list");

                imageControlWithImageMultiSelectionData.AssertSourceContent($"Images/image-no-image.png", 
                                                                            "Fail: Expected invalid image should be display on image control when no value is selected on the list");

                // Each pick follows the same three steps: select the item, wait until the list
                // reports it as selected, then check the image's source content. If the wait
                // fails, the message joins the current selection from GetSelectedItem with commas.
                listControlWithImageMultiSelectionData.SelectItem("Blue Image Of Size 144 Bytes");
                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Blue Image Of Size 144 Bytes"),
                                                    $"Fail: 'Blue Image Of Size 144 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                // For the blue, red and black picks the expected content is a file name. For the
                // green pick it is a full URL.
                imageControlWithImageMultiSelectionData.AssertSourceContent($"blue.png", 
                                                                            "Fail: Blue image should be display on image control via data flow.");

                listControlWithImageMultiSelectionData.SelectItem("Red Image Of Size 144 Bytes");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Red Image Of Size 144 Bytes"),
                                                    $"Fail: 'Red Image Of Size 144 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"red.png", 
                                                                            "Fail: Red image should be display on image control via data flow.");

                listControlWithImageMultiSelectionData.SelectItem("Black Image Of Size 973 Bytes");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Black Image Of Size 973 Bytes"),
                                                    $"Fail: 'Black Image Of Size 973 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"220px-Black.png", 
                                                                            "Fail: Black image should be display on image control via data flow.");

                listControlWithImageMultiSelectionData.SelectItem("Green Image Of Size 1.59KB");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Green Image Of Size 1.59KB"),
                                                    $"Fail: 'Green Image Of Size 1.59KB' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"http://wordpress-blog-assets-production.s3.amazonaws.com/e/wp-content/uploads/2016/01/emerald-green-color-paint-code-swatch-chart-rgb-html-hex.png", 
                                                                            "Fail: Green image should be display on image control via data flow.");

                // A second round picks the four items again in a different order (red, green,
                // blue, black). This shows the image follows every change of selection and not
                // only the first one.
                listControlWithImageMultiSelectionData.SelectItem("Red Image Of Size 144 Bytes");
                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Red Image Of Size 144 Bytes"),
                                                    $"Fail: 'Red Image Of Size 144 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"red.png", 
                                                                            "Fail: Red image should be display on image control via data flow for the second time.");

                listControlWithImageMultiSelectionData.SelectItem("Green Image Of Size 1.59KB");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Green Image Of Size 1.59KB"),
                                                    $"Fail: 'Green Image Of Size 1.59KB' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"http://wordpress-blog-assets-production.s3.amazonaws.com/e/wp-content/uploads/2016/01/emerald-green-color-paint-code-swatch-chart-rgb-html-hex.png", 
                                                                            "Fail: Green image should be display on image control via data flow for the second time.");

                listControlWithImageMultiSelectionData.SelectItem("Blue Image Of Size 144 Bytes");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Blue Image Of Size 144 Bytes"),
                                                    $"Fail: 'Blue Image Of Size 144 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"blue.png", 
                                                                            "Fail: Blue image should be display on image control via data flow for the second time.");

                listControlWithImageMultiSelectionData.SelectItem("Black Image Of Size 973 Bytes");

                FrameworkUnitTestAssertion.Assert(listControlWithImageMultiSelectionData.IsItemSelectedWithWait("Black Image Of Size 973 Bytes"),
                                                    $"Fail: 'Black Image Of Size 973 Bytes' is not selected on the list after selecting it, getting selected item as {string.Join(", ", listControlWithImageMultiSelectionData.GetSelectedItem())}");
                imageControlWithImageMultiSelectionData.AssertSourceContent($"220px-Black.png", 
                                                                            "Fail: Black image should be display on image control via data flow for the second time.");
            });
        }

        // Checks rendered image sizes on a canvas layout. Images whose labels say size-to-image is
        // false are first given a size with SetSizeToImage, then every image's rendered size is
        // compared with an expected SizeF.
        [NUnit.Framework.Test]
        public void ImageSizeTestOnCanvas()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "e653361f-bfa7-11e7-9c12-902b34b80ee3");
                // The page waits for the portal spinner before any component is looked up, so the
                // lookups do not run while the form is still loading.
                runFlowPage.WaitForPortalSpinner();
                var imageFromLocalFileSizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("34a21729-c341-4f48-94e6-b6a539aa1a70");

                FrameworkUnitTestAssertion.Assert(imageFromLocalFileSizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from file is not loaded on the form");

                // Only the three images labelled "false" are given an explicit size. The "true"
                // images keep whatever size they are given without this call.
                imageFromLocalFileSizeToImageSetToFalse.SetSizeToImage(new SizeF(410, 123));

                var imageFromLocalFileSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("9a655e69-9594-4ce2-9c3d-e61197d45f8a");

                FrameworkUnitTestAssertion.Assert(imageFromLocalFileSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from file with full size is not loaded on the form");

                var imageFromURLSizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("44b54956-37ed-43c6-b984-83cff4b45d63");

                FrameworkUnitTestAssertion.Assert(imageFromURLSizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from URL is not loaded on the form");

                imageFromURLSizeToImageSetToFalse.SetSizeToImage(new SizeF(300, 244));

                var imageFromURLSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("5f08611d-8147-4bc8-9053-61072af8f311");

                FrameworkUnitTestAssertion.Assert(imageFromURLSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from URL with full size is not loaded on the form");

                var imageFromLibrarySizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("b8b05b3b-ce26-4b10-97e5-92f9f585957b");

                FrameworkUnitTestAssertion.Assert(imageFromLibrarySizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from library is not loaded on the form");

                imageFromLibrarySizeToImageSetToFalse.SetSizeToImage(new SizeF(32, 32));

                var imageFromLibrarySizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("52477f40-b7df-44af-8fda-9caa7c417de2");

                FrameworkUnitTestAssertion.Assert(imageFromLibrarySizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from library as full size is not loaded on the form");

                // The data-flow image is not given a size with SetSizeToImage. It is only checked
                // against its expected full size.
                var imageFromDataSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("5b75c099-af49-4e35-80b3-6a9d3fb6cc25");

                FrameworkUnitTestAssertion.Assert(imageFromDataSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from data flow as full size is not loaded on the form");

                // All size checks run after every image has been found and sized, and each one
                // passes delta: 5 along with the expected size. As an example of the numbers: the
                // file image was given 410 by 123 and is expected at 133 by 40.8, and both pairs
                // have a width-to-height ratio close to 3.3.
                imageFromLocalFileSizeToImageSetToFalse.AssertImageSize(new SizeF(133f, 40.8f),
                    $"Fail: Size of image labeled as 'Image From File (Size To Image - False)' does not matched", delta: 5);

                imageFromLocalFileSizeToImageSetToTrue.AssertImageSize(new SizeF(120, 120), 
                    $"Size of image labeled as 'Image With Full Size (Size To Image - True)' does not matched", delta: 5);

                imageFromURLSizeToImageSetToFalse.AssertImageSize(new SizeF(47, 41), 
                    $"Fail: Size of image labeled as 'Image From URL (Size To Image - False)' does not matched", delta: 5);

                imageFromURLSizeToImageSetToTrue.AssertImageSize(new SizeF(128, 128), 
                    $"Size of image labeled as 'Image From URL (Size To Image - True)' does not matched", delta: 5);

                // The library image was given 32 by 32 and is expected at 76 by 76, so its square
                // shape is kept while the size differs from the one passed in.
                imageFromLibrarySizeToImageSetToFalse.AssertImageSize(new SizeF(76, 76),
                    $"Fail: Size of image labeled as 'Image From Library (Size To Image - False)' does not matched", delta: 5);

                imageFromLibrarySizeToImageSetToTrue.AssertImageSize(new SizeF(46, 46),
                    $"Size of image labeled as 'Image From Library (Size To Image - True)' does not matched", delta: 5);

                // The data-flow image is expected at 220 by 310. The grid test expects the same
                // size for its own data-flow image.
                imageFromDataSizeToImageSetToTrue.AssertImageSize(new SizeF(220, 310), 
                    $"Size of image labeled as 'Full Size Image From Data Flow' does not matched", delta: 5);
            });
        }

        // Repeats the canvas size scenario on a grid layout, reusing six of the seven component
        // IDs, the same SetSizeToImage values and the same expected sizes for the "true" images.
        // Only the "false" images get different expected sizes.
        [NUnit.Framework.Test]
        public void ImageSizeTestOnGrid()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = new RunFlowPage(driver, "3e6e93c8-c06b-11e7-9c12-902b34b80ee3");
                runFlowPage.WaitForPortalSpinner();
                var imageFromLocalFileSizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("34a21729-c341-4f48-94e6-b6a539aa1a70");

                FrameworkUnitTestAssertion.Assert(imageFromLocalFileSizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from file is not loaded on the form");

                imageFromLocalFileSizeToImageSetToFalse.SetSizeToImage(new SizeF(410, 123));

                var imageFromLocalFileSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("9a655e69-9594-4ce2-9c3d-e61197d45f8a");

                FrameworkUnitTestAssertion.Assert(imageFromLocalFileSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from file with full size is not loaded on the form");

                var imageFromURLSizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("44b54956-37ed-43c6-b984-83cff4b45d63");

                FrameworkUnitTestAssertion.Assert(imageFromURLSizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from URL is not loaded on the form");

                imageFromURLSizeToImageSetToFalse.SetSizeToImage(new SizeF(300, 244));

                var imageFromURLSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("5f08611d-8147-4bc8-9053-61072af8f311");

                FrameworkUnitTestAssertion.Assert(imageFromURLSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from URL with full size is not loaded on the form");

                var imageFromLibrarySizeToImageSetToFalse = runFlowPage.GetComponentByID<SilverImage>("b8b05b3b-ce26-4b10-97e5-92f9f585957b");

                FrameworkUnitTestAssertion.Assert(imageFromLibrarySizeToImageSetToFalse.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from library is not loaded on the form");

                imageFromLibrarySizeToImageSetToFalse.SetSizeToImage(new SizeF(32, 32));

                var imageFromLibrarySizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("52477f40-b7df-44af-8fda-9caa7c417de2");

                FrameworkUnitTestAssertion.Assert(imageFromLibrarySizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from library as full size is not loaded on the form");

                // This is the one component ID that differs from the canvas test, since this
                // flow's data-flow image is a different component.
                var imageFromDataSizeToImageSetToTrue = runFlowPage.GetComponentByID<SilverImage>("19064408-6562-4ed7-9c49-333029c4c1b0");

                FrameworkUnitTestAssertion.Assert(imageFromDataSizeToImageSetToTrue.IsLoaded
                                                    , $"Fail: {nameof(SilverImage)} from data flow as full size is not loaded on the form");

                // The "false" images are expected to be 97 high with the ratio of the size passed
                // in. For example, 97 × 410 / 123 ≈ 323.33 for the file image, and 97 × 300 / 244
                // ≈ 119.26 for the URL image below, which is close to the 119.25 written there.
                imageFromLocalFileSizeToImageSetToFalse.AssertImageSize(new SizeF(323.33f, 97)
                    , $"Fail: Size of image labeled as 'Image From File (Size To Image - False)' does not matched", delta: 5);

                // The expected sizes for the "true" images (120, 128 and 46 square) are the same
                // as on the canvas, so these checks should match between the two tests.
                imageFromLocalFileSizeToImageSetToTrue.AssertImageSize(new SizeF(120, 120)
                    , $"Size of image labeled as 'Image With Full Size (Size To Image - True)' does not matched", delta: 5);

                imageFromURLSizeToImageSetToFalse.AssertImageSize(new SizeF(119.25f, 97)
                    , $"Fail: Size of image labeled as 'Image From URL (Size To Image - False)' does not matched", delta: 5);

                imageFromURLSizeToImageSetToTrue.AssertImageSize(new SizeF(128, 128)
                    , $"Size of image labeled as 'Image From URL (Size To Image - True)' does not matched", delta: 5);

                // The library image was given 32 by 32 and is expected at 97 by 97 here, compared
                // with 76 by 76 on the canvas, so its square shape is kept in both layouts.
                imageFromLibrarySizeToImageSetToFalse.AssertImageSize(new SizeF(97, 97)
                    , $"Fail: Size of image labeled as 'Image From Library (Size To Image - False)' does not matched", delta: 5);

                imageFromLibrarySizeToImageSetToTrue.AssertImageSize(new SizeF(46, 46)
                    , $"Size of image labeled as 'Image From Library (Size To Image - True)' does not matched", delta: 5);

                imageFromDataSizeToImageSetToTrue.AssertImageSize(new SizeF(220, 310)
                    , $"Size of image labeled as 'Full Size Image From Data Flow' does not matched", delta: 5);
            });
        }
    }
}
