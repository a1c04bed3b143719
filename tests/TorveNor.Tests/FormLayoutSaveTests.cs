using System.Collections.Concurrent;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Form;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.ServiceLayer.Services.ClientEvents;
using Welnotec.Designers.Forms.Containers;
using Xunit;

namespace TorveNor.Tests
{
	public class FormLayoutSaveTests
	{
		private class SessionSurface : IFormSessionSurface
		{
			public string Id => "surface";
			public IDictionary<string, object> SurfaceData { get; } = new Dictionary<string, object>();
			public IBaseRuleInfo[] FormRules => new IBaseRuleInfo[0];
			public FormSurface FormSurface { get; } = new FormSurface();
			public ConcurrentDictionary<string, FormInfoValidationIssue[]> CustomValidationsByRuleorFlowName { get; } = new ConcurrentDictionary<string, FormInfoValidationIssue[]>();
			public VisiblityEngine VisiblityEngine => null;
		}

		/// <summary>
		/// A split panel's content is stored under its panel and read back there.
		/// </summary>
		[Fact]
		public void ASplitPanelKeepsItsContentThroughSaveAndRead()
		{
			SilverSplitPanelHorizontal panel = new SilverSplitPanelHorizontal();
			panel.Children.Add(new SilverSplitPanelChildInfo(2, new SilverSplitPanelVertical { InitialPercent = 30 }));

			SilverSplitPanelHorizontal copy = ObjectGraphSerializer.Deserialize<SilverSplitPanelHorizontal>(ObjectGraphSerializer.Serialize(panel));

			SilverSplitPanelChildInfo child = Assert.Single(copy.Children);
			Assert.Equal(2, child.PanelIndex);
			Assert.Equal(30, Assert.IsType<SilverSplitPanelVertical>(child.Child).InitialPercent);
		}

		/// <summary>
		/// Validation issues a form rule sets on a page of a side menu are kept for the menu.
		/// </summary>
		[Fact]
		public void ValidationIssuesSetOnAMenuPageAreKeptForTheMenu()
		{
			SessionSurface session = new SessionSurface();
			SilverCanvas canvas = new SilverCanvas();
			((IFormContainerEx)canvas).AddChild(new SideMenuContainer { ComponentName = "menu", Pages = new[] { new SideMenuPageInformation { Header = "Main", PageId = "p1" } } }, new FormComponentInfo());
			session.FormSurface.RootContainer = canvas;

			// No client listens here, so the events for the form are not sent.
			ClientEventsService.SetThreadBroadcastPolicy(ThreadBroadcastPolicy.Block);
			try
			{
				new SupportPartsControlData(session, "form", "menu_Main", "rule").SetValue(FormControlData.CONTROL_VALIDATION_ISSUES_KEY, new FormControlValidationIssue[0]);
			}
			finally
			{
				ClientEventsService.SetThreadBroadcastPolicy(ThreadBroadcastPolicy.Broadcast);
			}

			Assert.True(session.CustomValidationsByRuleorFlowName.ContainsKey("rule"));
		}
	}
}
