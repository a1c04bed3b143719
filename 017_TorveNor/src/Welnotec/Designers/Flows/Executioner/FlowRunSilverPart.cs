/*
 * A designer part that points at one registered flow by ID and reports that link through
 * GetElementUsages. FlowId is picked from flow registrations. UpdateOnReportRowSelection and
 * CssClass are saved settings with no logic here.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Controls;
using TorveNor.Design;
using System.Linq;
using System.Windows;

namespace Welnotec.Designers.Flows.Executioner {
	[Writable]
	public sealed class FlowRunSilverPart : SilverPart, IElementLinkProvider {
		public FlowRunSilverPart() {
			Title = "Flow Run Part";
		}
		private string flowId;
		[WritableValue]
		[PropertyClassification(10, "Flow ID", new String[] { "Flow Info" })]
		[ElementRegistrationPickerEditor(ElementType.Flow)]
		public string FlowId {
			get { return this.flowId; }
			set { this.ChangeProperty(ref flowId, value, "FlowId"); }
		}
		[WritableValue]
		[PropertyClassification(11, "Update On Report Row Selection", new String[] { "Flow Info" })]
		public bool UpdateOnReportRowSelection { get; set; }
		string cssClass;

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass {
			get { return cssClass; }
			set {
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		/// <summary>
		/// Returns an empty array when FlowId is null, empty or whitespace. Otherwise it returns
		/// exactly one usage with role Flow that points to that ID.
		/// </summary>
		public ElementUsageData[] GetElementUsages() {
			List<ElementUsageData> elementUsages = new List<ElementUsageData>(new ElementUsageData[] {
				
			});

			if (!string.IsNullOrWhiteSpace(this.FlowId)) {
				elementUsages.Add(new ElementUsageData() {
					ToEntityId = this.FlowId,
					Role = ElementUsageRole.Flow
				});
			}
			return elementUsages.ToArray();
		}
		
	}
}
