using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    /// <summary>
    /// Page interactions for Inline ImageGallery control
    /// </summary>
    public class SilverImageGallery : BaseDataControl
    {
        #region Variables

        /// <summary>
        /// Created only by the two-argument constructor, so zoom and fit calls on a gallery built
        /// with the page-only constructor find it null.
        /// </summary>
        private ImageZoomer imageZoomer;

        #endregion

        #region constructors

        public SilverImageGallery(BasePage page) : base(page)
        {
        }

        public SilverImageGallery(BasePage page, string componentId) : base(page, componentId)
        {
            imageZoomer = new ImageZoomer(this);
        }

        #endregion

        #region Properties

        private IWebElement _imageThumbnailContainer;
        private IWebElement _previewContainer;
        private IWebElement _selectionInfoElem;
        private IWebElement _addImageLink;
        private IWebElement _searchBox;

        /// <summary>
        /// Whether this control preview images in dialog
        /// </summary>
        public bool PreviewInDialog{ get; set; }

        /// <summary>
        /// Whether this control allow select images
        /// </summary>
        public bool AllowSelection { get; set; }

        /// <summary>
        /// Control Layout Element
        /// </summary>
        public IWebElement ControlHolder => ControlLayoutElement;

        /// <summary>
        /// Container that holds the image thumbnails (preview strip)
        /// </summary>
        private IWebElement ImageThumbnailContainer => _imageThumbnailContainer != null && !_imageThumbnailContainer.IsStale() ? _imageThumbnailContainer : 
            _imageThumbnailContainer =  ControlLayoutElement.FindElement(By.ClassName(PreviewInDialog ? "imageContainerForDialogPreview" : "imageContainer"));

        /// <summary>
        /// Preview container
        /// </summary>
        public IWebElement PreviewContainer => PreviewInDialog ? _driver.FindElement(By.ClassName("imagePreviewDialogContainer")) :
             _previewContainer != null && !_previewContainer.IsStale() ? _previewContainer :
            _previewContainer = ControlLayoutElement.FindElement(By.ClassName("previewContainer"));

        /// <summary>
        /// Cached handles are found again once stale, because the control re-renders and replaces
        /// its elements. The Safe lookup leaves null when the control has no such element.
        /// </summary>
        private IWebElement SelectionInfoElem =>
            _selectionInfoElem != null && !_selectionInfoElem.IsStale() ? _selectionInfoElem :
            _selectionInfoElem = ControlLayoutElement.FindElementSafe(By.ClassName("selectionInfo"));

        private IWebElement AddImageLink =>
            _addImageLink != null && !_addImageLink.IsStale() ? _addImageLink :
            _addImageLink = ControlLayoutElement.FindElementSafe(By.ClassName("addImageLink"));

        private IWebElement SearchBox =>
            _searchBox != null && !_searchBox.IsStale() ? _searchBox :
            _searchBox = ControlLayoutElement.FindElementSafe(By.CssSelector(".imageGallerySearchBox > input"));

        #endregion

        #region Methods

        /// <summary>
        /// Switches to preview frame
        /// </summary>
        /// <returns></returns>
        private IDisposable ImagePreviewFrame()
        {
            // The frame switch lasts until the returned object is disposed, so callers wrap it in
            // using and read inside the preview frame only.
            return new BaseFrameSwitcher(_driver, PreviewContainer.FindElementSafe(By.TagName("iframe")));
        }

        /// <summary>
        /// Get all image visible images count
        /// </summary>
        /// <returns></returns>
        public int GetAllImagesCount()
        {
            // Hidden thumbnails are left out below, so the count follows what a search or filter
            // leaves on screen, not the whole gallery.
            var images = ImageThumbnailContainer.FindElementsSafe(By.ClassName("image"));
            if (images != null)
            {
                return images.Where(t => t.Displayed).Count();
            }

            return 0;
        }

        /// <summary>
        ///     Assert to check images count
        /// </summary>
        /// <param name="expectedImagesCount"></param>
        /// <param name="message"></param>
        public void AssertImagesCount(int expectedImagesCount, string message)
        {
            // Kept outside the wait so the last poll result decides the failure, and the message
            // reads the count once more after the wait ends.
            var imagesCountAsExpected = false;
            //we cannot wait longer in assert, peformance suffers
            WaitUntil(() => {
                imagesCountAsExpected = GetAllImagesCount() == expectedImagesCount;
                return imagesCountAsExpected;
            }, TimeSpan.FromSeconds(5));
            if (!imagesCountAsExpected)
                throw new FrameworkAssertion(string.Format("{0}, expected images = {1}, actual = {2}", message,
                    expectedImagesCount, GetAllImagesCount()));
        }

        /// <summary>
        /// Index is 1-based: 1 maps to position 0. Zero, a negative number or an index past the end
        /// returns null.
        /// </summary>
        public IWebElement GetImageThumbnailElement(int index)
        {
            var images = ImageThumbnailContainer.FindElements(By.ClassName("image"));
            return images?.ElementAtOrDefault(index - 1);
        }

        /// <summary>
        /// Previews/maxmizes image of specified index (1-based), Images order can be seen from image gallery config UI,
        /// Method should only be used after image is NOT selected, is image is selected then the preview image will the previously selected image and NOT the one that is clicked 
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public bool PreviewImage(int index)
        {
            var imageThumbnail = GetImageThumbnailElement(index);
            // An out-of-range index gives a null thumbnail, so this click throws rather than
            // returning false.
            imageThumbnail.Click();
            return IsPreviewLoaded();
        }

        private bool IsPreviewLoaded()
        {
            var previewImageElement = PreviewContainer.FindElementSafe(By.TagName("iframe"));
            return Helpers.IsImageLoaded(previewImageElement.GetAttribute("src"));
        }

        /// <summary>
        /// change selection only if image Gallery allows selection 
        /// </summary>
        /// <param name="index"></param>
        public void ChangeImageSelection(int index)
        {
            // The selection flag is set by the test, not read from the page, so it must match how
            // the gallery is set up.
            if (!AllowSelection)
                throw new FrameworkAssertion("Image selection can be change only if AllowSelection is true.");
            
            var imageThumbnail = GetImageThumbnailElement(index);
            if (imageThumbnail != null)
            {
                // The select and delete handles are reached only after hovering, so the hover must
                // come before the lookup.
                imageThumbnail.Hover();
                var select = imageThumbnail.FindElementSafe(By.ClassName("select"));
                // A missing select handle is ignored silently, and the call then changes nothing.
                select?.Click();
            }
        }

        /// <summary>
        /// Deletes image at given index
        /// </summary>
        /// <param name="index"></param>
        public void DeleteImage(int index)
        {
            if (!AllowSelection)
                throw new FrameworkAssertion("Image selection can be change only if AllowSelection is true.");

            var imageThumbnail = GetImageThumbnailElement(index);
            if (imageThumbnail != null)
            {
                imageThumbnail.Hover();
                var deleteSelection = imageThumbnail.FindElementSafe(By.ClassName("delete"));
                if (deleteSelection != null)
                {
                    deleteSelection.Click();
                    // Deleting asks for confirmation, and the image stays until the Warning dialog
                    // is answered.
                    ConfirmDeleteAction();
                }
            }
        }

        /// <summary>
        /// Select Yes in Dialog Box
        /// </summary>
        public void ConfirmDeleteAction()
        {
            var deleteConfirmDialog = WebElementHelper.GetDialogByTitle(WaitableDriver, "Warning");
            var yesButton = deleteConfirmDialog.FindElementSafe(By.Id("btnYesDialog"));
            // When the Yes button is not found, the dialog stays open and nothing is reported.
            yesButton?.Click();
        }

        /// <summary>
        /// Get Selection info
        /// </summary>
        /// <returns></returns>
        public string GetSelectionInfo()
        {
            return SelectionInfoElem.FindElementSafe(By.ClassName("selectedImageInfo")).Text;
        }

        /// <summary>
        /// Clear Selection
        /// </summary>
        public void ClearSelection()
        {
            var clearSelectionLink = SelectionInfoElem.FindElementSafe(By.ClassName("clearSelectionLink"));
            if (clearSelectionLink != null)
            {
                clearSelectionLink.Click();
            }
        }

        /// <summary>
        /// Get selected previewed image size = height and width
        /// </summary>
        /// <returns></returns>
        public Size GetPreviewImageSize()
        {
            // The image sits inside the preview iframe, so it is looked up only while the frame is
            // switched in.
            using (ImagePreviewFrame())
            {
                var image = _driver.FindElementSafeWithWait(By.TagName("img"));
                if (image != null)
                {
                    return image.Size;
                }
                throw new FrameworkAssertion("No preview Image Found.");
            }
        }

        /// <summary>
        /// To see the original size of the image
        /// </summary>
        /// <returns></returns>
        public Size GetNaturalSizeOfPreviewImage()
        {
            var image = PreviewContainer.FindElementSafeWithWait(By.TagName("iframe"));
            if (image != null)
            {
                // The img is read through jQuery contents() from the host page, so no frame switch
                // is needed. naturalHeight and naturalWidth give the file's pixel size, not the
                // drawn size.
                var height = Convert.ToInt32(_driver.ExecuteScript("return $(arguments[0]).contents().find('img').prop('naturalHeight')", image));
                var width = Convert.ToInt32(_driver.ExecuteScript("return $(arguments[0]).contents().find('img').prop('naturalWidth')", image));
                return new Size(width, height);
            }
            throw  new FrameworkAssertion("No preview Image Found.");
        }

        public int GetSelectedImagesCount()
        {
            // Only select handles marked active count, so an image counts as selected when its
            // select handle has the active class.
            return ImageThumbnailContainer.FindElementsSafe(By.CssSelector(".image > .select.active"))?.Count ?? 0;
        }

        /// <summary>
        /// Get selected preview height and width scroll, we need this for testing scroll bars
        /// </summary>
        /// <returns></returns>
        public Size GetPreviewContainerScroll()
        {
            using (ImagePreviewFrame())
            {
                var image = _driver.FindElementSafeWithWait(By.TagName("body")); //this selector may not always work
                // Each variable holds the other axis, but the Size built below gets width, then
                // height, so its values come out in the usual order.
                var scrollHeight = Convert.ToInt32(_driver.ExecuteScript("return arguments[0].scrollWidth", image));
                var scrollWidth = Convert.ToInt32(_driver.ExecuteScript("return arguments[0].scrollHeight", image));
                return new Size(scrollHeight, scrollWidth);
            }
        }

        /// <summary>
        /// assert height and width of the image in the preview
        /// </summary>
        /// <param name="changeImageSizeByFactor"></param>
        public void AssertPreviewImageSize(double changeImageSizeByFactor)
        {
            // Read before switching into the frame, because GetPreviewImageSize opens and closes
            // its own frame switch.
            var actualSize = GetPreviewImageSize();
            int expectedHeight;
            int expectedWidth;
            using (ImagePreviewFrame())
            {
                var body = _driver.FindElement(By.TagName("body"));
                var height = Convert.ToInt32(_driver.ExecuteScript("return arguments[0].clientHeight", body));
                var width = Convert.ToInt32(_driver.ExecuteScript("return arguments[0].clientWidth", body));
                // Expected size is the frame body's client area times the factor, for example 800
                // by 600 at 0.5 gives 400 by 300, rounded to whole pixels.
                expectedHeight = Convert.ToInt32(height * changeImageSizeByFactor);
                expectedWidth = Convert.ToInt32(width * changeImageSizeByFactor);
            }
            // Each side may differ by up to 5 pixels before the size counts as wrong.
            if (Math.Abs(actualSize.Height - expectedHeight) > 5 ||
                Math.Abs(actualSize.Width - expectedWidth) > 5)
            {
                throw new FrameworkAssertion(string.Format("Incorrect preview image size, expected - {0} * {1}, actual - {2} * {3}",
                    expectedHeight, expectedWidth, actualSize.Height, actualSize.Width));
            }
        }

        /// <summary>
        /// assert width of image in preview
        /// </summary>
        /// <param name="expected"></param>
        /// <param name="assertMessage"></param>
        public void AssertWidth(Size expected, string assertMessage)
        {
            var isSizeMatch = false;
            WaitUntil(() =>
            {
                // The 5-pixel tolerance matches AssertPreviewImageSize. The 10-second wait allows
                // time for zoom or fit changes to redraw.
                isSizeMatch = Math.Abs(GetPreviewImageSize().Width - expected.Width) <= 5;
                return isSizeMatch;
            }, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isSizeMatch,
                $"Fail: {assertMessage}. Expected width - {expected.Width} and actual width - {GetPreviewImageSize().Width}");
        }

        /// <summary>
        /// assert height of image in preview
        /// </summary>
        /// <param name="expected"></param>
        /// <param name="assertMessage"></param>
        public void AssertHeight(Size expected, string assertMessage)
        {
            var isSizeMatch = false;
            WaitUntil(() =>  
            {
                isSizeMatch = Math.Abs(GetPreviewImageSize().Height - expected.Height) <= 5;
                return isSizeMatch;
            }, TimeSpan.FromSeconds(10));
            FrameworkUnitTestAssertion.Assert(isSizeMatch,
                $"Fail: {assertMessage}. Expected height - {expected.Height} and actual height- {GetPreviewImageSize().Height}");
        }

        public bool IsPreviewDialogOpen()
        {
            return _driver.FindElementSafe(By.ClassName("imagePreviewDialogContainer")) != null;
        }

        /// <summary>
        /// method to change image selection from Preview Dialog
        /// </summary>
        /// <param name="index"></param>
        public void ChangeImageSelectionFromPreviewDialog(int index)
        {
            if (!IsPreviewDialogOpen())
            {
                // GetImageThumbnailElement can return null here, and the click would then throw.
                GetImageThumbnailElement(index).Click(); //it does not close the current preview, instead it updates the preview to clicked images, hence click
            }

            var selectImageBtn = PreviewContainer.FindElements(By.ClassName("imageGallerybuttons"))?.FirstOrDefault(); //assumption is that the selection image button is the very first one
            selectImageBtn?.Click();
        }

        /// <summary>
        /// Close buttom is the very last button in the preview 
        /// </summary>
        public void ClosePreviewDialog()
        {
            if (IsPreviewDialogOpen())
            {
                // Only runs while the dialog is open, so it does nothing when the preview is shown
                // inline.
                var closeDialogBtn = PreviewContainer.FindElements(By.ClassName("imageGallerybuttons"))?.LastOrDefault();
                closeDialogBtn?.Click();
            }
        }

        public void DeleteImageFromPreviewDialog(int index)
        {
            if (!IsPreviewDialogOpen())
            {
                GetImageThumbnailElement(index).Click(); //it does not close the current preview, instead it updates the preview to clicked images, hence click
            }

            var deleteBtn = PreviewContainer.FindElementSafe(By.ClassName("dialogPreviewDelete"));
            if (deleteBtn != null)
            {
                deleteBtn.Click();
                ConfirmDeleteAction();
            }
        }

        #endregion

        #region Image Zooming

        public void ChangeImageFit(ImageFit imageFit)
        {
            imageZoomer.ChangeImageFit(imageFit);
        }

        public void ChangeImageSizeUsingDropDown(string sizeInPercent)
        {
            imageZoomer.ChangeImageSizeUsingDropDown(sizeInPercent);
        }

        #endregion

        #region Methods to Add Image To Preview

        public void AddFiles(string[] filePaths)
        {
            // The upload dialog opens from this link, so the dialog object is created only after
            // the click.
            AddImageLink.Click();
            var dialog = new FileUploadDialog(this);
            foreach (var filePath in filePaths)
            {
                //Drag and release images to the upload control box
                dialog.DragAndDropFile(filePath);
                //Wait until loaded
                dialog.WaitTillUploadComplete();
            }
            // Each upload finishes before the next drop, so OK is pressed only once every file has
            // loaded.
            dialog.ClickOk();
        }

        #endregion

        #region Methods to Search Image

        /// <summary>
        /// Search image in the gallery using search box
        /// </summary>
        /// <param name="searchText"></param>
        public void SearchImage(string searchText)
        {
            ClearSearchBox();
            SearchBox.SendKeys(searchText);
            SearchBox.SendKeys(Keys.Enter);
        }

        /// <summary>
        /// Clear the search box
        /// </summary>
        public void ClearSearchBox() 
        {
            SearchBox.Clear();
            // The extra Backspace raises a key event after Clear, which sets the value without
            // typing, so the gallery sees the box change.
            SearchBox.SendKeys(Keys.Backspace);
        }

        #endregion
    }
}
