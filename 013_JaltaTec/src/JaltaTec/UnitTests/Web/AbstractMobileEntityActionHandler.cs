/*
 * Base for one mobile action-tree step: its jQuery filter keeps visible elements whose own text,
 * without child elements, equals ActionName, and Run clicks the match.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web
{
	public abstract class AbstractMobileEntityActionHandler
	{

		public string ActionName { get; set; }

		protected AbstractMobileEntityActionHandler(string actionName)
		{
			ActionName = actionName;
		}
		public virtual string GetContainerQuery()
		{
			return $"filter(function(){{return $(this).is(\":visible\") && $.trim($(this).clone().children().remove().end().text())=='{ActionName}'}})";
		}

		public virtual void Run(IWebElement element)
		{
			element.Click();
		}
	}
}
