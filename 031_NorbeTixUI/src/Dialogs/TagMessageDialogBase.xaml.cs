/*
 * Message dialog body that shows a message, a quoted tag name and a row of buttons built from the
 * MessageDialogButton flags in Buttons. Setting Buttons rebuilds the row, and each button carries
 * its enum member name in Tag. A click parses that name back into MessageDialogResult and then
 * sets the host window's DialogResult. Subclasses assign Window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Themes;
namespace NorbeTix.UI.Dialogs
{
	public partial class TagMessageDialogBase : UserControl
	{		
		SilverWindowBase window;
		MessageDialogButton buttons = MessageDialogButton.OK;
		MessageDialogButton messageDialogResult;
		public TagMessageDialogBase()
		{
			InitializeComponent();
		}

		public SilverWindowBase Window
		{
			get{ return this.window; }
			protected set {this.window = value; }
		}
		public MessageDialogButton Buttons
		{
			get
			{
				return buttons;
			}
			// Every assignment rebuilds the button panel at once.
			set
			{
				buttons = value;
                UpdateView();
			}
		}
		public MessageDialogButton MessageDialogResult
		{
			get { return this.messageDialogResult; }
			set { this.messageDialogResult = value; }
		}

		private void btn_Click(object sender, RoutedEventArgs e)
		{
			string res = ((Button)e.OriginalSource).Tag as string;
			// Tag always holds an exact member name, so the case-sensitive parse matches it.
			this.MessageDialogResult = (MessageDialogButton)Enum.Parse(typeof(MessageDialogButton), res, false);

			// The result is stored before DialogResult is set, so Closed handlers can read it.
			if (Window != null)
				Window.DialogResult = true;
		}

		/// <summary>
		/// Returns the name of each member whose bits are all set in Buttons. With Buttons 3,
		/// members valued 1, 2 and 3 are listed, 4 is not, and a member valued 0 always is.
		/// </summary>
		private List<string> GetSelectedButtons()
		{	
			List<string> res = new List<string>();
			int buttonsNumber = Convert.ToInt32(Buttons, CultureInfo.InvariantCulture);
			IEnumerable<FieldInfo> fields = typeof (MessageDialogButton).GetFields()
			                                                            .Where(field => field.IsLiteral);
			List<object> literalValues = new List<object>();
			foreach (FieldInfo field in fields)
			{
				// Literal fields are static constants, so GetValue does not use the argument
				// passed to it.
				object literal_value = field.GetValue(typeof (MessageDialogButton));
				literalValues.Add(literal_value);
			}
			foreach (object val in literalValues)
			{
				object literal;
				literal = val;
				int literalint = Convert.ToInt32(literal);
				if (literalint == (buttonsNumber & literalint))
					res.Add(Enum.GetName(typeof (MessageDialogButton), literalint));
			}
			
			return res;
		}

		private void UpdateView()
		{
			List<string> selectedButtons = GetSelectedButtons();
			// Clears the old buttons so that setting Buttons again does not stack up rows.
			this.buttonsPanel.Children.Clear();
			int i=0;
			foreach (string s in selectedButtons)
			{
				Button b = new Button();
				ThemeManager.SetStyleKey(b, "Button2");
				b.Content = s;
				b.Width = 52;
				b.Height = 23;
				b.Margin =  new Thickness(5, 12, 5, 0);
                b.Tag = s;
				b.Click += this.btn_Click;

                // Set keyboard options
                System.Windows.Input.KeyboardNavigation.SetTabNavigation(b, System.Windows.Input.KeyboardNavigationMode.Once);
                b.IsTabStop = true;
                // Tab order follows the order in which the names were listed.
                b.TabIndex = i++;

				this.buttonsPanel.Children.Add(b);
			}
		}

		public string Message
		{
			get
			{
				return lbMessage.Text;
			}
			set
			{
				lbMessage.Text = value;
			}
		}

		public string Tagname
		{
			get
			{
				return lbTagname.Text;
			}
			set
			{
				// The getter returns the quoted text, so reading the value and setting it back
				// adds a second pair of quotes.
				lbTagname.Text = "\"" + value + "\"";
			}
		}
	}
}
