/*
 * Wraps an image control in a page model for browser tests. It finds the control's img element and
 * checks its src against expected paths or substrings, and it checks the rendered size. Size
 * checks have two modes: with no size set through SetSizeToImage, the img element's measured size
 * is compared; once a natural size is set, the expected display size is worked out from the layout
 * element's box and the image's aspect ratio. Polling assertions retry until a timeout and then
 * assert on the last values read.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Drawing;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverImage : BaseDataControl
    {
		/// <summary>
		/// Natural image size. While it is empty, AssertImageSize compares the img element's
		/// measured size instead of a calculated one.
		/// </summary>
		private SizeF actualImageSize;
		public SilverImage(BasePage page) : base(page) { }

        public SilverImage(BasePage page, string componentId) : base(page, componentId) { }

		/// <summary>
		/// Looked up again on every access, waiting up to 10 for an img inside the layout element.
		/// </summary>
		private IWebElement imgElement => ControlLayoutElement.FindElementSafeWithWait(By.TagName("img"), 10);

		public void SetSizeToImage(SizeF actualImageSize)
		{
			this.actualImageSize = actualImageSize;
		}
		public virtual bool HasImage(string source, bool relative = true)
        {
            return imgElement.HasSource(source, relative);
        }

        public string GetImageSource()
        {
            return imgElement.GetAttribute("src");
        }

        /// <summary>
        /// Asserts the source contains the passed image path.
        /// </summary>
        /// <param name="imagePath">The image path.</param>
        /// <param name="assertionMessage">The assertion message.</param>
        public void AssertImageSourceFromFile(string imagePath, string assertionMessage)
        {
            var actualPath = imgElement.GetAttribute("src") ?? "";
            if (!string.IsNullOrEmpty(imagePath))
            {
                // Once the path starts with "/decisions", every occurrence is removed before the
                // substring check. For example, "/decisions/img/a.png" becomes "/img/a.png".
                if (imagePath.StartsWith("/decisions"))
                {
                    imagePath = imagePath.Replace("/decisions", string.Empty);
                }
            }
            FrameworkUnitTestAssertion.Assert(actualPath.Contains(imagePath), $"{assertionMessage}. Image source '{actualPath}' should contain '{imagePath}'");
        }

        public void AssertImageSource(string failMesssage = null)
        {
            var actualPath = imgElement.GetAttribute("src") ?? "";
			// The source must contain both the file-stream endpoint under the base URL and this
			// control's componentId followed by a fileId parameter. The fileId value itself is not
			// checked.
			var expectedPath = Helpers.GetBaseUrl() + "/Primary/API/FormService/JS/GetFileStream";
			var compPathPostFix = "&componentId=" + ComponentId + "&fileId=";
            FrameworkUnitTestAssertion.Assert(actualPath.Contains(expectedPath) && actualPath.Contains(compPathPostFix), "Source of image file data is not matching " + failMesssage + ", actual source '" + actualPath + "', expected source contains '" + expectedPath + "' and " + compPathPostFix + "'");
        }

		public void AssertSourceContent(string contentSubString, string assertionMessage="")
		{
			var imgSrc = string.Empty;

			// Polls for up to 5 seconds. The last src read stays in imgSrc, so the final assertion
			// reports it even after a timeout.
			WaitUntil(() =>
			{
				imgSrc = GetImageSource();
				return imgSrc.Contains(contentSubString);
			}, TimeSpan.FromSeconds(5));

			FrameworkUnitTestAssertion.Assert(imgSrc.Contains(contentSubString), $"{assertionMessage} Image source '{imgSrc}' should contain '{contentSubString}'");
		}

		/// <summary>
		/// Determines whether the image is loaded
		/// </summary>
		/// <returns>
		///   <c>true</c> if the image is loaded; otherwise, <c>false</c>.
		/// </returns>
		public bool IsImageLoaded()
        {
            var imgSrc = imgElement.GetAttribute("src");
            return Helpers.IsImageLoaded(imgSrc);
        }

		private Size GetLayoutSize()
		{
			// Waits for a non-stale layout element before reading its size.
			WaitUntil(() => !this.ControlLayoutElement.IsStale());
			return ControlLayoutElement.Size;
		}

		private float GetImageHeight(SizeF actualImageSize)
		{
			var layoutSize = GetLayoutSize();
			var layoutHeight = (layoutSize.Height);
			var layoutWidth = (layoutSize.Width);
			var adjustedLayoutHeight = layoutHeight - 3;//3px for border
			// Fits the height to the layout width, capped at the layout height less 3. Example: an
			// 800x600 image in a 400x400 layout gives 600/800*400 = 300, which is under 397 and is
			// kept.
			var calculatedImageHeight = (actualImageSize.Height / actualImageSize.Width) * layoutWidth;

			calculatedImageHeight = calculatedImageHeight > adjustedLayoutHeight ? adjustedLayoutHeight : calculatedImageHeight;
			return calculatedImageHeight;
		}

		private float GetImageWidth(SizeF actualImageSize)
		{
			float imageWidth = ControlLayoutElement.Size.Width;
			float adjustedImageWidth = imageWidth - 3;//3px for border
			// Dividing both sides by their GCD reduces the ratio. Example: 800x600 gives a GCD of
			// 200, so 4/3; a height of 300 times 4/3 is 400, capped at 397. Each side is capped on
			// its own, so the pair can depart from the aspect ratio.
			float gcd = GCD(actualImageSize.Width, actualImageSize.Height);
			float width = actualImageSize.Width / gcd;

			float height = actualImageSize.Height / gcd;
			float aspectRatioWidth = width / height;

			float imageHeight = GetImageHeight(actualImageSize);
			float calculatedImageWidth = (imageHeight) * aspectRatioWidth;

			calculatedImageWidth = calculatedImageWidth > adjustedImageWidth ? adjustedImageWidth : calculatedImageWidth;
			return calculatedImageWidth;
		}

		//greatest common divisor
		private float GCD(float imageWidth, float imageHeight)
		{
			// Euclid's algorithm on floats. (800,600) → (600,200) → (200,0) returns 200; a zero
			// height returns the width unchanged.
			while (imageHeight != 0)
			{
				var tmp = imageWidth % imageHeight;
				imageWidth = imageHeight;
				imageHeight = tmp;
			}
			return imageWidth;
		}

		public void AssertImageSize(SizeF expectedImageSize, string assertMessage, int timeOut = 5, float delta = 1)
		{
			SizeF sizeToCheck = new SizeF();
			
			bool isHeightMatched = false;
			bool isWidthMatched = false;
			WaitUntil(() => 
			{
				// Chooses the mode on each poll, so a size set later is picked up.
				sizeToCheck = (actualImageSize.IsEmpty) ? imgElement.Size : GetCalculatedSize();
				// Each side may differ by up to delta px. The sizes and flags from the last poll are
				// kept for the failure messages below.
				isHeightMatched = Math.Abs(sizeToCheck.Height - expectedImageSize.Height) <= delta;
				isWidthMatched = Math.Abs(sizeToCheck.Width - expectedImageSize.Width) <= delta;
				return isHeightMatched && isWidthMatched;
			}, TimeSpan.FromSeconds(timeOut));
			
			FrameworkUnitTestAssertion.Assert( isHeightMatched,
				$"Fail: {assertMessage}. Expected height - {expectedImageSize.Height} and actual height- {sizeToCheck.Height}");
			FrameworkUnitTestAssertion.Assert( isWidthMatched,
				$"Fail: {assertMessage}. Expected width - {expectedImageSize.Width} and actual width - {sizeToCheck.Width}");
		}

		private SizeF GetCalculatedSize()
		{
			// GetImageWidth computes the height again, so the layout size is read more than once
			// per poll.
			var imageHeight = GetImageHeight(actualImageSize);
			var imageWidth = GetImageWidth(actualImageSize);
			var actualSize = new SizeF(imageWidth, imageHeight);
			return actualSize;
		}

	}
}
