/*
 * Two fluent builders for mobile web steps: MobileEntityActionCommandHandler queues entity clicks
 * by id, and MobileEntityActionHandler queues action-tree expand or click steps by action name.
 * Execute runs each queue in insertion order. For each step it polls the shared WebDriverWait
 * until a jQuery lookup yields an element, asserts that it was found and passes it to the
 * command's Run, so every step searches only after the previous one has acted. The last element is
 * returned, or null for an empty queue; Commands is not cleared, so a second Execute replays every
 * step.
 */
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web
{
	internal class MobileEntityActionCommandHandler
	{
		internal MobileEntityActionCommandHandler(WebDriverWait waitableDriver)
		{
			Commands = new List<AbstractMobileEntityCommand>();
			WaitableDriver = waitableDriver;
		}


		public List<AbstractMobileEntityCommand> Commands { get; private set; }
		public WebDriverWait WaitableDriver { get; set; }


		public MobileEntityActionCommandHandler Click(string entityId)
		{
			Commands.Add(new MobileEntityClickCommand(entityId));
			return this;
		}

		public IWebElement Execute()
		{
			IWebElement element =null;
			foreach (var command in Commands)
			{
				element = WaitableDriver.Until(d =>
				{
					var executor = d as IJavaScriptExecutor;
					if (executor == null)
					{
						return null;
					}

					// EntityId is placed unquoted inside the attribute selector. The first matched
					// DOM node returns as an IWebElement, while no match yields undefined, which
					// arrives as null and makes Until keep polling.
					return executor.ExecuteScript($"return $('.ui-content div.ui-btn-text a[data-entity-id={command.EntityId}]')[0]") as IWebElement;

				});
				FrameworkUnitTestAssertion.AssertNotNull(element,$"Entity with Id = {command.EntityId} not found");
				command.Run(element);
			}
			return element;

		}
	}

	public class MobileEntityClickCommand : AbstractMobileEntityCommand
	{
		public MobileEntityClickCommand(string entityId) : base(entityId)
		{
		}

		public override  void Run(IWebElement element)
		{
			element.Click();
		}
	}

	internal class MobileEntityActionHandler
	{
		internal MobileEntityActionHandler(WebDriverWait waitableDriver)
		{
			Commands = new List<AbstractMobileEntityActionHandler>();
			WaitableDriver = waitableDriver;
		}


		public List<AbstractMobileEntityActionHandler> Commands { get; private set; }
		public WebDriverWait WaitableDriver { get; set; }


		public MobileEntityActionHandler Expand(string actionName)
		{
			Commands.Add(new MobileActionTreeExpandCommand(actionName));
			return this;
		}

		public MobileEntityActionHandler Click(string actionName)
		{
			Commands.Add(new MobileActionTreeClickCommand(actionName));
			return this;
		}

		public IWebElement Execute()
		{
			IWebElement element =null;
			foreach (var command in Commands)
			{
				element = WaitableDriver.Until(d =>
				{
					var executor = d as IJavaScriptExecutor;
					if (executor == null)
					{
						return null;
					}
					// The command's query is chained after the '#actions div a' selection. For an
					// expand step named Save, this gives $('#actions div
					// a').find('span.ui-btn-text').filter(...)[0].
					return executor.ExecuteScript($"return $('#actions div a').{command.GetContainerQuery()}[0]") as IWebElement;

				});
				FrameworkUnitTestAssertion.AssertNotNull(element, $"Action with name = {command.ActionName} not found");
				command.Run(element);
			}
			return element;

		}
	}
}
