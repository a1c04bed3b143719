/*
 * Page-model base for one component on a page: the constructor finds the component's root element
 * by its data-component-id attribute, and every query here (size, visibility, overlay, fonts, CSS,
 * tooltip, load state, edges) reads from that one element. Members that wait poll through
 * WaitUntil and return whatever their last attempt saw.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
using System.Drawing;


namespace JaltaTec.UnitTests.Web.PageModels
{
	public abstract class BasePageControl : BaseSubPage
	{
		protected IWebElement SilverPartLayoutElement;

		protected BasePageControl(BasePage page, string componentId)
			: base(page)
		{
			// With a null or empty id the element stays null, and Size, IsVisible and IsEnable
			// then read it directly, so they need an id. Example: id abc gives the selector
			// [data-component-id='abc'].
			if (!String.IsNullOrEmpty(componentId))
				SilverPartLayoutElement = page.GetElementByCss("[data-component-id='" + componentId + "']");

		}

		public virtual Size Size
		{
			get
			{
				return SilverPartLayoutElement.Size;
			}
		}

		public bool IsVisible
		{
			get
			{
				return SilverPartLayoutElement.Displayed;
			}
		}

		public virtual bool IsEnable
		{
			get
			{
				// The control counts as enabled when FindElementSafe returns null for a descendant
				// with class ControlOverlay.
				return SilverPartLayoutElement.FindElementSafe(By.ClassName("ControlOverlay")) == null;
			}
		}

		public virtual bool HasFontFamily(string cssValue)
		{
			return this.HasFontFamily(SilverPartLayoutElement, cssValue);
		}

		public virtual void AssertCssStyle(string css, string cssValue, string message)
		{
			AssertCssValue(SilverPartLayoutElement, css, cssValue, message);
		}

		public string HelpMessage
		{
			get
			{
				string title = "";
				// Hovers over the element and rereads its title for up to 5 seconds until the
				// title is non-empty; title keeps the last value read.
				WaitUntil(() =>
				{
					title = SilverPartLayoutElement.Hover().GetAttribute("title");
					return !String.IsNullOrEmpty(title);
				}, TimeSpan.FromSeconds(5));
				return title;
			}
		}

        public bool IsURLMatched(string actualURL, string expectedURL)
        {
            bool isMatched = false;
            WaitUntil(() =>
            {
                return isMatched = actualURL.Contains(expectedURL);
            });

            return isMatched;
        }

        public virtual bool IsLoaded
        {
            get
            {
                var isLoaded = false;
                WaitUntil(() =>
                {
                    // The null test comes first so the short-circuit && skips IsStale and
                    // Displayed when no element was found.
                    isLoaded = SilverPartLayoutElement != null && !SilverPartLayoutElement.IsStale() && SilverPartLayoutElement.Displayed;
                    return isLoaded;
                }, TimeSpan.FromSeconds(10));
                return isLoaded;
            }
        }		

		public bool HasEdges(int timeout = 2)
		{
			return this.HasEdges(SilverPartLayoutElement, timeout);
		}
	}
}
