/*
 * Exercises the image gallery form control on one flow page in a browser through page models.
 * BasicTest checks the image count, the previews, and the selection counter text as images are
 * toggled, deleted and cleared. It then submits the form and checks a third gallery that is filled
 * after the submit. ImageZoomToolsTest opens the same page and, for both an inline-preview gallery
 * and a dialog-preview gallery, previews the first image and steps the zoom drop-down from 20% to
 * 200%. It then checks each fit button against the container scroll size, the natural image size
 * or the size first shown. Both tests set AllowSelection and PreviewInDialog on the page models
 * before calling any helper.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
   [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
   [TestFixture]
   internal class SilverImageGalleryTest : BaseUnitTest
   {
      #region Private Static String Members
      /// <summary>
      /// Expected selection counter text; {0} is the number of selected images, so two selected
      /// gives "2 file(s) selected".
      /// </summary>
      private const string SELECTED_FILE_INFO_FORMAT = "{0} file(s) selected";
      private const string C_DIRECTORY_PATH =  "C:\\{0}";
      #endregion

      [Test]
      public void BasicTest()
      {
         WebTestRunner.RunTest(
            delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
               // The page is opened without credentials and the test waits for the portal spinner
               // before any component lookup.
               RunFlowPage formPage = new RunFlowPage(driver, "64372bee-ebcd-11e7-9bf4-902b34ce825b");
               formPage.WaitForPortalSpinner(null);

               SilverImageGallery imageGallery = formPage.GetComponentByID<SilverImageGallery>("ac12aa89-66d2-4ef0-b0ce-c575b4d8d978");
               FrameworkUnitTestAssertion.Assert(imageGallery.IsLoaded, "Fail: SilverImageGallery is not loaded on the form");
               // Sets the page model's selection flag before any selection helper is called on
               // this gallery.
               imageGallery.AllowSelection = true;

               SilverImageGallery imageGalleryWithPreviewInDialog = formPage.GetComponentByID<SilverImageGallery>("fb86762d-239a-4602-b55c-46e956630113");
               FrameworkUnitTestAssertion.Assert(imageGalleryWithPreviewInDialog.IsLoaded, "Fail: SilverImageGallery as 'imageGalleryWithPreviewInDialog' is not loaded on the form");
               imageGalleryWithPreviewInDialog.AllowSelection = true;
               // This second gallery is treated as one whose preview opens in a dialog rather than
               // inline.
               imageGalleryWithPreviewInDialog.PreviewInDialog = true;

               // Asserting preview image on hover and click
               int availableGalleryImages = imageGallery.GetAllImagesCount();
               // The form is expected to hold exactly two images, addressed below by indexes 1 and
               // 2.
               FrameworkUnitTestAssertion.Assert(availableGalleryImages == 2, $"Invalid number of images loaded, expected = {2}, actual = {availableGalleryImages}");
               FrameworkUnitTestAssertion.Assert(imageGallery.PreviewImage(1), "First image preview not loaded correctly");
               imageGallery.PreviewImage(1); // Need to call this method twice to get correct results
               FrameworkUnitTestAssertion.Assert(imageGallery.PreviewImage(2), "Second image preview not loaded correctly");
   
               // Asserting Image selection 
                imageGallery.ChangeImageSelection(1);
                string selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 1), "Selection info not updated, when first image is selected");

                imageGallery.ChangeImageSelection(2);
                selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 2), "Selection info not updated, when second image is selected.");

                imageGallery.ChangeImageSelection(1);
                selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 1), "Selection info not updated, when first image is selected");

                imageGallery.ChangeImageSelection(1);
                imageGallery.DeleteImage(1);
                selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 1), "Selection info not updated, when first image is deleted.");

                // After clearing, the counter text is expected to be empty rather than "0 file(s)
                // selected", and no image may stay selected.
                imageGallery.ClearSelection();
                selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Empty, "Selection info is not cleared on clear selection.");
                FrameworkUnitTestAssertion.Assert(imageGallery.GetSelectedImagesCount() == 0, "Image still selected after clicking on clear selection.");

                // One image is selected again in each gallery so that a selection exists when the
                // form is submitted.
                imageGallery.ChangeImageSelection(1);
                selectionInfo = imageGallery.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 1), "Selection info not updated, when first image of 'imageGallery' is selected.");

                imageGalleryWithPreviewInDialog.ChangeImageSelection(1);
                selectionInfo = imageGalleryWithPreviewInDialog.GetSelectionInfo();
                FrameworkUnitTestAssertion.Assert(selectionInfo == string.Format(SELECTED_FILE_INFO_FORMAT, 1), "Selection info not updated, when first image of 'imageGalleryWithPreviewInDialog' is selected.");

                // Submitting the form
                SilverButton submitButton = formPage.GetComponentByID<SilverButton>("b05e71fb-7933-41c8-8903-6edc39f155f6");
                // Submits the form with the selections made above.
                submitButton.Click();

                // After submitting the form Re-Asserting the Image gallery 
                formPage.WaitForFormSubmit();
                SilverImageGallery imageGalleryDataflowAtStartup = formPage.GetComponentByID<SilverImageGallery>("645c24a7-558c-4b93-bd19-55702f26fb0f");
                int imageCount = imageGalleryDataflowAtStartup.GetAllImagesCount();
                // Like the first gallery, this one is expected to load two images, and its first
                // image must preview.
                FrameworkUnitTestAssertion.Assert(imageCount == 2, $"Fail: Invalid number of images loaded from data flow at form startup, expected count is '2' but getting {imageCount} ");
                FrameworkUnitTestAssertion.Assert(imageGalleryDataflowAtStartup.PreviewImage(1), "Fail: First image preview of 'imageGalleryDataflowAtStartup' not loaded");
            });
      }

      [Test]
      public void ImageZoomToolsTest()
      {
         WebTestRunner.RunTest(
            delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
               RunFlowPage formPage = new RunFlowPage(driver, "64372bee-ebcd-11e7-9bf4-902b34ce825b");
               formPage.WaitForPortalSpinner(null);

               SilverImageGallery imageGallery = formPage.GetComponentByID<SilverImageGallery>("ac12aa89-66d2-4ef0-b0ce-c575b4d8d978");
               FrameworkUnitTestAssertion.Assert(imageGallery.IsLoaded, "Fail: SilverImageGallery as 'inlinePreviewImageGallery' is not loaded on the form");
               imageGallery.AllowSelection = true;

               SilverImageGallery imageGalleryWithPreviewInDialog = formPage.GetComponentByID<SilverImageGallery>("fb86762d-239a-4602-b55c-46e956630113");
               FrameworkUnitTestAssertion.Assert(imageGalleryWithPreviewInDialog.IsLoaded, "Fail: SilverImageGallery as 'imageGalleryWithPreviewInDialog' is not loaded on the form");
               imageGalleryWithPreviewInDialog.AllowSelection = true;
               imageGalleryWithPreviewInDialog.PreviewInDialog = true;

               // Asserting preview image on hover and click
               FrameworkUnitTestAssertion.Assert(imageGallery.PreviewImage(1), "First image preview not loaded correctly");

               // Captured when the preview first opens and before any zoom change. It is the
               // baseline for the final fit-to-frame check.
               System.Drawing.Size expectedSize = imageGallery.GetPreviewImageSize();

               // Using Zoom-Level Drop Down
               imageGallery.ChangeImageSizeUsingDropDown("20%");
               // Each zoom percentage maps to a factor of percentage / 100, so "20%" is checked as
               // 0.2 and "200%" as 2.
               imageGallery.AssertPreviewImageSize(0.2);
               imageGallery.ChangeImageSizeUsingDropDown("50%");
               imageGallery.AssertPreviewImageSize(0.5);
               imageGallery.ChangeImageSizeUsingDropDown("70%");
               imageGallery.AssertPreviewImageSize(0.7);
               imageGallery.ChangeImageSizeUsingDropDown("100%");
               imageGallery.AssertPreviewImageSize(1);
               imageGallery.ChangeImageSizeUsingDropDown("150%");
               imageGallery.AssertPreviewImageSize(1.5);
               imageGallery.ChangeImageSizeUsingDropDown("200%");
               imageGallery.AssertPreviewImageSize(2);

               // The natural size is read after the zoom steps and is the baseline for the 1:1
               // check.
               System.Drawing.Size naturalSize = imageGallery.GetNaturalSizeOfPreviewImage();

               // Using Fit-type Buttons
               imageGallery.ChangeImageFit(ImageFit.VerticalStretch);
               // Vertical stretch must make the image height match the preview container scroll
               // size, and horizontal stretch must do the same for the width.
               imageGallery.AssertHeight(imageGallery.GetPreviewContainerScroll(), "VerticalStretch button not working correctly. Height does not match");

               imageGallery.ChangeImageFit(ImageFit.HorizontalStretch);
               imageGallery.AssertWidth(imageGallery.GetPreviewContainerScroll(), "HorizontalStretch button not working correctly. Width does not match");

               // At actual size, both dimensions must equal the natural size read earlier.
               imageGallery.ChangeImageFit(ImageFit.ActualSize);
               imageGallery.AssertHeight(naturalSize, "1:1 button not working correctly. Height does not match");
               imageGallery.AssertWidth(naturalSize, "1:1 button not working correctly. Width does not match");

               // Fit-to-frame must return both dimensions to the size seen when the preview first
               // opened.
               imageGallery.ChangeImageFit(ImageFit.FitToFrame);
               imageGallery.AssertWidth(expectedSize, "FitToFrame not working correctly. Height does not match");
               imageGallery.AssertHeight(expectedSize, "FitToFrame not working correctly. Width does not match");

               // The same sequence is repeated on the dialog-preview gallery; expectedSize is
               // overwritten with that gallery's first preview size.
               FrameworkUnitTestAssertion.Assert(imageGalleryWithPreviewInDialog.PreviewImage(1), "First image preview not loaded correctly");
               expectedSize = imageGalleryWithPreviewInDialog.GetPreviewImageSize();

               // Using Zoom-Level Drop Down
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("20%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(0.2);
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("50%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(0.5);
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("70%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(0.7);
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("100%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(1);
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("150%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(1.5);
               imageGalleryWithPreviewInDialog.ChangeImageSizeUsingDropDown("200%");
               imageGalleryWithPreviewInDialog.AssertPreviewImageSize(2);

               naturalSize = imageGalleryWithPreviewInDialog.GetNaturalSizeOfPreviewImage();

               // Using Fit-type Buttons
               imageGalleryWithPreviewInDialog.ChangeImageFit(ImageFit.VerticalStretch);
               // For the dialog gallery, each stretch is checked on the other dimension against
               // the natural size: vertical stretch checks the width and horizontal stretch checks
               // the height.
               imageGalleryWithPreviewInDialog.AssertWidth(naturalSize, "VerticalStretch button not working correctly. Width does not match");

               imageGalleryWithPreviewInDialog.ChangeImageFit(ImageFit.HorizontalStretch);
               imageGalleryWithPreviewInDialog.AssertHeight(naturalSize, "HorizontalStretch button not working correctly. Height does not match");

               imageGalleryWithPreviewInDialog.ChangeImageFit(ImageFit.ActualSize);
               imageGalleryWithPreviewInDialog.AssertHeight(naturalSize, "1:1 button not working correctly. Height does not match");
               imageGalleryWithPreviewInDialog.AssertWidth(naturalSize, "1:1 button not working correctly. Width does not match");

               // Fit-to-frame in the dialog must restore the size captured when the dialog preview
               // opened.
               imageGalleryWithPreviewInDialog.ChangeImageFit(ImageFit.FitToFrame);
               imageGalleryWithPreviewInDialog.AssertWidth(expectedSize, "FitToFrame not working correctly. Width does not match");
               imageGalleryWithPreviewInDialog.AssertHeight(expectedSize, "FitToFrame not working correctly. Height does not match");
            });
      }
   }
}
