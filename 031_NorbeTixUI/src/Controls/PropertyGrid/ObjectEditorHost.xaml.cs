/*
 * Shows a templated button that runs the object editor described by an EditorInformation against a
 * context provider. OnApplyTemplate moves the Click handler to the button in the current template.
 * A click looks for a UI context on this control, and otherwise on the outermost ContextEditor. It
 * then notifies that editor and calls ObjectEditorHelper.Execute. Dispose clears both references,
 * so later clicks do nothing and the link texts become empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	[TemplatePart(Name = "Button", Type = typeof(ButtonBase))]
	public partial class ObjectEditorHost : ContentControl, IDisposable
	{
		private EditorInformation editorInfo;
		private IContextProvider context;

		private ButtonBase button = null;

		public ObjectEditorHost(EditorInformation editorInfo, IContextProvider context)
		{
			InitializeComponent();

			this.context = context;
			this.editorInfo = editorInfo;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			ButtonBase newButton = GetTemplateChild("Button") as ButtonBase;
			// The handler is detached from the old button before attaching to the new one, so a
			// template change never leaves two subscriptions.
			if (button != newButton)
			{
				if (button != null) button.Click -= OnButtonClick;
				button = newButton;
				if (button != null) button.Click += OnButtonClick;
			}
		}

		private void OnButtonClick(object sender, RoutedEventArgs e)
		{
			if (context == null || editorInfo == null) return;
			UI.Contexts.ISilverContext uiContext = this.GetProvidedStuff<UI.Contexts.ISilverContext>();
			ContextEditor contextEditor = null;
			if (uiContext == null)
			{
				contextEditor = GetContextEditor();
				if (contextEditor != null) uiContext = contextEditor.GetProvidedStuff<UI.Contexts.ISilverContext>();
			}
			// The editor lookup is repeated here only when the first branch did not run or found
			// nothing.
			if (contextEditor == null) contextEditor = GetContextEditor();
			if (contextEditor != null) contextEditor.ObjectEditorExecuted(editorInfo);
			// Execute is called even when no UI context was found.
			ObjectEditorHelper.Execute(editorInfo, uiContext, context, null);
		}

		private ContextEditor GetContextEditor()
		{
			ContextEditor contextEditor = this.GetProvidedStuff<ContextEditor>();
			while (contextEditor != null && contextEditor.ParentContextEditor != null) contextEditor = contextEditor.ParentContextEditor;
			return contextEditor;
		}

		public string LinkLabel
		{
			get
			{
				return editorInfo == null ? String.Empty : editorInfo.Name;
			}
		}

		public string LinkDescription
		{
			get
			{
				return editorInfo == null ? String.Empty : editorInfo.Description;
			}
		}
	
		#region IDisposable Members

		public void Dispose()
		{
			context = null;
			editorInfo = null;
		}

		#endregion
	}
}
