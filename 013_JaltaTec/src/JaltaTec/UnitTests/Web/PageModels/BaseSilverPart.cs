/*
 * Adds what chart and image parts share to the component page model: a cached header, the inner
 * SilverPartSection element, a part-type check and a centring assertion. MainContainer is looked
 * up again on each access with MainContainerSelector, which subclasses may override, and
 * AssertImageAlignedToCenter measures the img element against that container, first horizontally
 * and then vertically.
 */
using System;
using OpenQA.Selenium;
using Welnotec.Components;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using TorveNor.Design.Properties;


namespace JaltaTec.UnitTests.Web.PageModels
{
	public abstract class BaseSilverPart : BasePageControl
	{
		private Header header = null;
		protected IWebElement silverPartSection;

		protected BaseSilverPart(BasePage page, string componentId)
			: base(page, componentId)
		{
			// The ?. leaves silverPartSection null when the constructor found no root element.
			silverPartSection = SilverPartLayoutElement?.FindElementSafe(By.ClassName("SilverPartSection"));
		}

		public Header Header
		{
			get
			{
				// Built on first access from the driver and root element, then reused.
				if (header == null)
					header = new Header(_driver, SilverPartLayoutElement);
				return header;
			}
		}

		public bool IsPartTypeMatching(string partType)
		{
			// Exact, case-sensitive comparison with the root element's data-container-type
			// attribute.
			return this.SilverPartLayoutElement.GetAttribute("data-container-type").Equals(partType);
		}


		protected virtual string MainContainerSelector
		{
			get
			{
				return ".ChartContainer";
			}
		}

		protected IWebElement MainContainer
		{
			get
			{
				return FindElementByCss(SilverPartLayoutElement, MainContainerSelector);
			}
		}

		protected IWebElement ImageElement
		{
			get
			{
				return SilverPartLayoutElement.FindElementSafe(By.TagName("img"));
			}
		}

		public void AssertImageAlignedToCenter()
		{
			bool isImageAlignedHorizontally = WebTestsHelper.IsHorizontallyAligned(MainContainer, ImageElement, LabelAlignment.Center);
			FrameworkUnitTestAssertion.Assert(isImageAlignedHorizontally, "Fail: Image is not horizontally aligned to center.");

			bool isImageAlignedVertically = WebTestsHelper.IsVerticallyAligned(MainContainer, ImageElement, LabelVerticalAlignment.Middle);
			FrameworkUnitTestAssertion.Assert(isImageAlignedVertically, "Fail: Image is not vertically aligned to center.");
		}
	}
}
