/*
 * A button form component that runs a sub data flow, with its own view settings for font and
 * background color. The constructor hooks OnGetFlowById to the base GetFlow event, gives each
 * instance a new GUID as its component ID, and requests a 120 by 25 size. When the event fires,
 * the flow registration for FlowId is looked up for the current user and handed to the supplied
 * callback.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.SubFlow;
using TorveNor.Design.Properties;
using TorveNor.Design.ViewStorage.DataViews;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.DataView;
using TorveNor.ServiceLayer.Services.DataView.InstanceProvider;
using System;
using Columns = TorveNor.Design.Properties.Attributes.ColumnLayoutAttribute;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.View;
using NorbeTix.UI.Controls;
using SilverControls = SilverUIDLL.Controls;
using SilverLayout = Windows.UI.Xaml.Controls.Grid;
using SilverUtil = NorbeTix.UI.Utilities;
using Windows.UI.Xaml;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes.Access;
using TorveNor.Design.Properties.Attributes.Table;
using Welnotec.Components;

namespace Welnotec.Designers.Flows.Executioner {
	[Writable]
	[CategoryClassification(0, " Data")]
	[CategoryClassification(1, "Input Data")]
	[CategoryClassification(2, "Flow Data")]
	public class SilverSubDataFlowButton : SubDataFlowControlBase, ISurfaceAware, IActionableFormComponent {


		public SilverSubDataFlowButton()
			: base() {
			GetFlow += OnGetFlowById;
			this.ComponentId = Guid.NewGuid().ToString();
			this.RequestedWidth = 120;
			this.RequestedHeight = 25;
		}
		#region Properties
		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Button Font Attributes", new string[] { "View" })]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		public SilverUtil.LabelAttributes TextFont {
			// The base helper chooses the attributes from the useFormFont flag. The stored field
			// is passed by reference, so the helper may assign it.
			get { return base.GetLabelAttributes(useFormFont, ref buttonFontAttributes); }
			set {
				// A null assignment is stored as a new default LabelAttributes, so this setter
				// never leaves the field null.
				if (value == null) {
					buttonFontAttributes = new SilverUtil.LabelAttributes();
				} else {
					buttonFontAttributes = value;
				}

				OnPropertyChanged("TextFont");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new string[] { "View" })]
		public bool UseFormFont {
			get { return this.useFormFont; }
			set {
				// Also signals TextFont, because the TextFont getter depends on this flag.
				this.ChangeProperty(ref useFormFont, value, "UseFormFont", "TextFont");
			}
		}

		private bool overrideBackgroundColor = false;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(16, "Override Background Color", new string[] { "View" })]
		public bool OverrideBackgroundColor {
			get { return overrideBackgroundColor; }
			set {
				// Also signals BackgroundColor, whose visibility in the property grid follows this
				// flag.
				this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");

			}
		}

		private SilverUtil.DesignerColor backgroundColor;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(17, "Background Color", new string[] { "View" })]
		[PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
		public SilverUtil.DesignerColor BackgroundColor {
			get { return backgroundColor; }
			set {
				this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
			}
		}
		#endregion
		#region Data Override Methods
		private Boolean useFormFont;
		private SilverUtil.LabelAttributes buttonFontAttributes;
		#endregion
		public void OnGetFlowById(Action<ElementRegistration> callBack) {
			// The lookup is synchronous: the callback runs before this method returns, with
			// whatever GetInternal yields for FlowId under the current user context.
			ElementRegistration registeredFlow = ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.FlowId, false);		//gets the flow based on the flowId			
			callBack(registeredFlow);
		}
	}
}
