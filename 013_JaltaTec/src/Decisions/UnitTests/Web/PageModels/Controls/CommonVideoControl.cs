/*
 * Drives an HTML video element inside a given control layout by running JavaScript through the
 * page's driver. It reads the video's source, duration and playback position, and it calls play
 * and pause. The video element is searched for again under the layout element on each use. The
 * wait methods pass a lambda that stores each check in a local flag, so the flag holds the result
 * of the last check made.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace Decisions.UnitTests.Web.PageModels.Controls
{
	public class CommonVideoControl : JaltaTec.UnitTests.Web.BaseSubPage
	{
		private IWebElement VideoElement
		{
			get => controlLayoutElement.FindElementSafe(By.TagName("video"));
		}

		string controlID;
		IWebElement controlLayoutElement = null;
		/// <summary>
		/// Last playback position read as a double; it is kept when a later script result is not a
		/// double.
		/// </summary>
		double currentTime = 0;

		public CommonVideoControl(BasePage page, IWebElement controlLayoutElement, string controlID) : base(page)
		{
			this.controlLayoutElement = controlLayoutElement;
			this.controlID = controlID;
		}

		public bool IsVideoLoaded(int timeout = 5)
		{
			bool result = false;
			this.WaitUntil(() => result = this.VideoElement != null && this.VideoElement.Displayed, TimeSpan.FromSeconds(timeout));
			return result;
		}

		public string Source
		{
			get => _driver.ExecuteScript("return arguments[0].currentSrc", this.VideoElement) as string;
		}

		public String Duration
		{
			get
			{
				// The duration in seconds is formatted as hours, minutes and seconds; for example,
				// 125.4 gives "00:02:05".
				double a = (double)_driver.ExecuteScript("return arguments[0].duration", this.VideoElement);
				return TimeSpan.FromSeconds(a).ToString(@"hh\:mm\:ss");
			}
		}

		public double CurrentTime
		{
			get
			{
				var value = _driver.ExecuteScript("return arguments[0].currentTime", this.VideoElement);
				if (value is double)
					currentTime = (double)value;
				return currentTime;
			}
		}

		public bool IsVideoStarted()
		{
			bool result = false;
			// Playback counts as started once the position passes 0; this check allows 10 seconds.
			this.WaitUntil(() => result = this.CurrentTime > 0,TimeSpan.FromSeconds(10));
			return result;
		}

		public void Play()
		{
			_driver.ExecuteScript("arguments[0].play()", this.VideoElement);
		}


		public void Pause()
		{
			_driver.ExecuteScript("arguments[0].pause()", this.VideoElement);
		}

		public void AssertFileDataVideoSource(string failMesssage = null)
		{
			// File-data videos stream from the form service, so the source must contain this path
			// on the base URL and the component-id query fragment; the file id that follows is not
			// checked.
			string exceptedURLPath = JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/Primary/API/FormService/JS/GetFileStream";
			string componentIdWithFileId = "&componentId="+controlID+"&fileId=";
			FrameworkUnitTestAssertion.Assert(Source.Contains(exceptedURLPath) && Source.Contains(componentIdWithFileId), "Source of video given as file data is not matching " + failMesssage
					+ ", actual source '" + Source + "', expected source contains '" + exceptedURLPath + "' and " + componentIdWithFileId + "'");
		}

		public void AssertVideoSorurce(string URL, string failMessage = null)
		{
			bool result = false;
			this.WaitUntil(() => result = Source.Contains(URL));
			FrameworkUnitTestAssertion.Assert(result, "Video URL does not matched " + failMessage + ". The actual URL '" + Source + "' does not contain expected '" + URL + "'");
		}

		public void AssertVideoStyle(string css, string cssValue)
		{
			this.AssertCssValue(VideoElement, css, cssValue, "'" + css + "' style does not matched", 2, true);
		}

		public void WaitForVideoToStart()
		{
			this.WaitUntil(() => this.CurrentTime != 0);
		}

	}
}
