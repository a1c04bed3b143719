/*
 * Design-time component that displays validation issues, configured by an issue type and a display
 * variant that are both sent to the client. The constructor gives each instance its own GUID as
 * ComponentId and a default size of 200 by 100. While IsVerticalStack is true, the size overrides
 * report width 1, max width infinity and min width 0 without changing the stored values.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using Welnotec.Components;
using System;

namespace TorveNor.Design.Form.ComponentData.Composite.DisplayControls
{
	public class CompositeValidationsDisplay : ContentBase<object>
	{
		ValidationIssueType _issueType;

		private ValidationVariant variant;

		[WritableValue]
		[ClientOption]
		public ValidationIssueType IssueType
		{
			get { return this._issueType; }
			set
			{
				this._issueType = value;
				this.OnPropertyChanged("IssueType");
			}
		}

		/// <summary>
		/// Variant is listed under View in the property editor, while IssueType has no
		/// classification attribute.
		/// </summary>
		[WritableValue]
		[PropertyClassification(20, "Variant", "View")]
		[ClientOption]
		public ValidationVariant Variant
		{
			get { return this.variant; }
			set
			{
				this.ChangeProperty(ref this.variant, value, new string[]
				{
					"Variant"
				});
			}
		}

		/// <summary>
		/// Key triggers are turned off for this component.
		/// </summary>
		public override bool ShowKeyTriggers
		{
			get
			{
				return false;
			}
		}
		public CompositeValidationsDisplay()
		{
			// Each construction draws a new GUID, so separately created displays get different
			// ids.
			this.ComponentId = Guid.NewGuid().ToString();
			this.RequestedWidth = 200;
			this.RequestedHeight = 100;
			this.ComponentName = "Validations Display";
			this.defaultComponentName = "Validations Display";
		}

		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		[ClientOption]
		[PropertyClassification(20, "Height", "Size and Tabs")]
		[WritableValue]
		public override double RequestedHeight
		{
			get
			{
				return base.RequestedHeight;
			}
			set
			{
				base.RequestedHeight = value;
			}
		}

		[ClientOption]
		[PropertyClassification(10, "Width", "Size and Tabs")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedWidth
		{
			get
			{
				return IsVerticalStack ? 1 : base.RequestedWidth;
			}
			set
			{
				base.RequestedWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMaxSize", true, false)]
		[PropertyClassification(10, "Maximum Width", "Size and Tabs", "Maximum")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedMaxWidth
		{
			get
			{
				return IsVerticalStack ? Double.PositiveInfinity : base.RequestedMaxWidth;
			}
			set
			{
				base.RequestedMaxWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMinSize", true, false)]
		[PropertyClassification(10, "Minimum Width", "Size and Tabs", "Minimum")]
		[WritableValue]
		[PropertyHiddenByValue("IsVerticalStack", true, true)]
		public override double RequestedMinWidth
		{
			get
			{
				return IsVerticalStack ? 0 : base.RequestedMinWidth;
			}
			set
			{
				base.RequestedMinWidth = value;
			}
		}

		[ClientOption]
		[PropertyHiddenByValue("SetMaxSize", true, false)]
		[PropertyClassification(20, "Maximum Height", "Size and Tabs", "Maximum")]
		[WritableValue]
		public override double RequestedMaxHeight
		{
			get
			{
				return base.RequestedMaxHeight;
			}
			set
			{
				base.RequestedMaxHeight = value;
				// Setting the maximum height also forwards the value to SetControlRequestedHeight.
				SetControlRequestedHeight(value);
			}
		}


		/// <summary>
		/// A style class picked from the CssClassList dropdown, kept separate from the inherited
		/// CssClass.
		/// </summary>
		private string controlCssClass;
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Control Css Class", "View")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string ControlCssClass
		{
			get
			{
				return this.controlCssClass;
			}
			set
			{
				this.controlCssClass = value;
				this.OnPropertyChanged("ControlCssClass");
			}
		}
	}
}
