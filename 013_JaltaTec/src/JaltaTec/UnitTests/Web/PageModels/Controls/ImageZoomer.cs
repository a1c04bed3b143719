/*
 * Drives the zoom controls of a SilverImageGallery preview, either by clicking one of four fit
 * buttons or by choosing a size from a combo box. Every element lookup goes through the gallery.
 * When the gallery previews in a dialog, the zoomer container is searched under PreviewContainer;
 * otherwise it is searched under ControlHolder. Each fit button is cached and looked up again
 * under Container when the cache is null or IsStale reports true.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    internal class ImageZoomer
    {
        #region variables

        private SilverImageGallery imageGallery;

        #endregion

        #region Constructors

        public ImageZoomer(SilverImageGallery imageGallery)
        {
            this.imageGallery = imageGallery;
        }

        #endregion

        #region Properties

        private IWebElement _container;
        private ComboBoxPageElement _dropdown;
        private IWebElement _fitToFrameElem;
        private IWebElement _verticalStretchElem;
        private IWebElement _horizontalStretchElem;
        private IWebElement _actualSizeElem;
        /// <summary>
        /// In dialog mode the container is found again on every read and never cached, and the ?.
        /// yields null when PreviewContainer is null; otherwise the cached element is reused until
        /// it goes stale.
        /// </summary>
        private IWebElement Container =>imageGallery.PreviewInDialog ? imageGallery.PreviewContainer?.FindElementSafe(By.ClassName("imageZoomer")) :
            _container != null && !_container.IsStale() ? _container :
             _container = imageGallery.ControlHolder.FindElement(By.ClassName("imageZoomer"));

        /// <summary>
        /// The combo box is built once, from whatever Container returns at first use, and is not
        /// rebuilt later even if that container is replaced.
        /// </summary>
        private ComboBoxPageElement DropDown =>
            _dropdown ?? (_dropdown = new ComboBoxPageElement(imageGallery, Container));

        private IWebElement FitToFrameElem => _fitToFrameElem != null && !_fitToFrameElem.IsStale() ? _fitToFrameElem :
            _fitToFrameElem = Container.FindElement(By.ClassName("zoomFit"));

        private IWebElement VerticalStretchElem => _verticalStretchElem != null && !_verticalStretchElem.IsStale() ? _verticalStretchElem :
            _verticalStretchElem = Container.FindElement(By.ClassName("verticalStreachContainer"));

        private IWebElement HorizontalStretchElem => _horizontalStretchElem != null && !_horizontalStretchElem.IsStale() ? _horizontalStretchElem :
            _horizontalStretchElem = Container.FindElement(By.ClassName("horizontalStreachContainer"));

        private IWebElement ActualSizeElem =>
            _actualSizeElem != null && !_actualSizeElem.IsStale() ? _actualSizeElem : _actualSizeElem = Container.FindElement(By.ClassName("zoomImageSize"));

        #endregion

        #region Methods

        /// <summary>
        /// An ImageFit value other than these four matches no case and clicks nothing.
        /// </summary>
        public void ChangeImageFit(ImageFit imageFit)
        {
            switch (imageFit)
            {
                case ImageFit.ActualSize:
                    ActualSizeElem.Click();
                    break;
                case ImageFit.VerticalStretch:
                    VerticalStretchElem.Click();
                    break;
                case ImageFit.HorizontalStretch:
                    HorizontalStretchElem.Click();
                    break;
                case ImageFit.FitToFrame:
                    FitToFrameElem.Click();
                    break;
            }
        }

        public void ChangeImageSizeUsingDropDown(string size)
        {
            DropDown.SelectItem(size);
        }

        #endregion
    }
}
