/*
 * Base for a mobile entity step: it keeps the target EntityId, and subclasses define what Run does
 * with the found element.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web
{
	public abstract class AbstractMobileEntityCommand
	{


		public abstract void Run(IWebElement element);

		public string EntityId { get; set; }

		protected AbstractMobileEntityCommand(string entityId)
		{
			EntityId = entityId;
		}
	}
}
