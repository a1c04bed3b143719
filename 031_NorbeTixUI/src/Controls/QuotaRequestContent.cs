using System;
using System.Windows;
using System.Windows.Controls;
using TorveNor;
using TorveNor.Utilities;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
	/// <summary>
	/// Represents a request dialog for a storage quota increase.
	/// </summary>
	[TemplatePart(Name = "ConfirmButton", Type = typeof(Button))]
	[TemplatePart(Name = "CancelButton", Type = typeof(Button))]
	public class QuotaRequestContent : ContentControl
	{
		/// <summary>
		/// Template parts are optional; any missing one leaves its property null, so callers must
		/// check before wiring handlers.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The template part name is looked up exactly as spelled here; the template must use
			// this spelling or the text block stays null.
			this.RequestedSpaceTextBlock = this.GetTemplateChild("RquestedSpaceTextBlock") as TextBlock;

			this.ConfirmButton = this.GetTemplateChild("ConfirmButton") as Button;
			// Both buttons receive the shared theme style key so they match other dialog buttons
			// regardless of the template's own styling.
			if (this.ConfirmButton != null)
				ThemeManager.SetStyleKey(this.ConfirmButton, "Button");

			this.CancelButton = this.GetTemplateChild("CancelButton") as Button;
			if (this.CancelButton != null)
				ThemeManager.SetStyleKey(this.CancelButton, "Button");
		}

		#region RequestedSpaceTextBlock

		/// <summary>
		/// These properties are plain fields, not dependency properties, and are overwritten every
		/// time the template is applied.
		/// </summary>
		private TextBlock m_requestedSpaceTextBlock;
		/// <summary>
		/// Text block that contains the amount of space the
		/// user requested.
		/// </summary>
		public TextBlock RequestedSpaceTextBlock
		{
			get { return m_requestedSpaceTextBlock; }
			set { m_requestedSpaceTextBlock = value; }
		}

		#endregion RequestedSpaceTextBlock

		#region ConfirmButton

		private Button m_confirmButton;
		/// <summary>
		/// The button the user presses to confirm the request
		/// for a storage quota increase.
		/// </summary>
		public Button ConfirmButton
		{
			get { return m_confirmButton; }
			set { m_confirmButton = value; }
		}

		#endregion ConfirmButton

		#region CancelButton

		private Button m_cancelButton;
		/// <summary>
		/// The button the user presses to cancel the request
		/// for a storage quota increase.
		/// </summary>
		public Button CancelButton
		{
			get { return m_cancelButton; }
			set { m_cancelButton = value; }
		}
		#endregion CancelButton
	}
}
