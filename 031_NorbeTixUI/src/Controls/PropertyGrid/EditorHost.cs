/*
 * Hosts one property editor inside the property grid or context editor and presents its label,
 * help text and validation state. The editor comes either from an explicit SetEditor call or, on
 * first load, from a DataContext that implements IEditorHostNode. SetEditor resolves the editor
 * type through EditorFactory, creates it, applies help, height, focus and label placement, and
 * hooks its validation. An editor can ask for a pop-up form; the host builds a ContextEditor in a
 * SilverWindow and reports completion back to the editor. Calling SetEditor(null, null), directly
 * or through Dispose, unhooks and disposes the editor.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.LocalServices;
using NorbeTix.UI.Providers;
using TorveNor;
using TorveNor.Design.Properties;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.PropertyGrid
{
	/// <summary>
    /// ContentControl that is the host of a control so that you can use
    /// it as an editor within the PropertyGrid/ContextEditor
	/// </summary>
    public sealed partial class EditorHost : ContentControl, INotifyPropertyChanged, IDisposable
    {
        #region Constructor and privates
		/// <summary>
        /// Initializes a new editor with no content.  Set EditControl.Value
        /// to the Uri of the editor you wish to host
		/// </summary>
        public EditorHost()
        {
            // The host itself is left out of the tab order, so keyboard navigation lands on the
            // hosted editor instead.
            IsTabStop = false;
            Loaded += EditorHost_Loaded;
        }

        void EditorHost_Loaded(object sender, RoutedEventArgs e)
        {
	        // Unsubscribes at once so this setup runs only on the first Loaded, even if the
	        // control is later unloaded and loaded again.
	        Loaded -= EditorHost_Loaded;

			IEditorHostNode node;
	        // Skipped when SetEditor already ran; editorContext is assigned before the editor is
	        // created, so a failed creation is not retried here either.
	        if (editorContext == null && DataContext is IEditorHostNode)
	        {
		        node = (IEditorHostNode) DataContext;
		        SetEditor(node.ContextProvider, node.NodeInformation);
		        // Registers this host with the node so the node can reach the editor it produced.
		        node.SetEditor(this);
				OnApplyTemplate();
	        }

	        // Any ContextEditor found this way is told about the new host; without one, nothing is
	        // reported.
	        ContextEditor CEditor = this.GetProvidedStuff<ContextEditor>();
            if (CEditor != null)
                CEditor.EditorHostCreated(this);
		}

        public IContextProvider PropertyEditorContext
        {
            get { return contextProvider; }
        }

        public PropertyNodeInformation PropertyEditorInformation
        {
            get { return editorContext; }
        }

        /// <summary>
        /// The created editor; it is also placed in Content, which the Editor property reads
        /// instead of this field.
        /// </summary>
        private IPropertyEditor editor;

	    /// <summary>
	    /// Set together with editorContext in SetEditor and cleared together on teardown.
	    /// </summary>
	    private IContextProvider contextProvider;

        private PropertyNodeInformation editorContext;

        #endregion

        #region Dependency Properties
        /// <summary>
        /// Registered with no metadata, so the default is null; HasHelpMessage likewise defaults to
        /// false.
        /// </summary>
        public static DependencyProperty LabelProperty = DependencyProperty.RegisterAttached(
			"Label", typeof(string), typeof(EditorHost),
			null);

        public static DependencyProperty HelpMessageProperty = DependencyProperty.RegisterAttached(
            "HelpMessage", typeof(string), typeof(EditorHost),
            null);

        public static DependencyProperty HasHelpMessageProperty = DependencyProperty.RegisterAttached(
            "HasHelpMessage", typeof(bool), typeof(EditorHost),
            null);

        /// <summary>
        /// Style key applied when the label sits on the left; it defaults to "LeftLabel" and can be
        /// overridden per host.
        /// </summary>
        public static DependencyProperty LeftLabelStyleKeyProperty = DependencyProperty.Register(
            "LeftLabelStyleKey", typeof(string), typeof(EditorHost),
            new PropertyMetadata("LeftLabel"));

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public string HelpMessage
        {
            get { return (string)GetValue(HelpMessageProperty); }
            set { SetValue(HelpMessageProperty, value); }
        }

        public bool HasHelpMessage
        {
            get { return (bool)GetValue(HasHelpMessageProperty); }
            set { SetValue(HasHelpMessageProperty, value); }
        }

        public string LeftLabelStyleKey
        {
            get { return (string)GetValue(LeftLabelStyleKeyProperty); }
            set { SetValue(LeftLabelStyleKeyProperty, value); }
        }
        #endregion

        #region Edit Capability
        /// <summary>
        /// Created on the first pop-up request and reused until its edit completes, when it is
        /// dropped so the next request builds a new one.
        /// </summary>
        private ContextEditor popContext = null;

		private SilverWindow popWindow = null;

        #endregion

        // pass in the information about the editor
        public void SetEditor(IContextProvider contextProvider, PropertyNodeInformation editorContext)
        {
            // A null in either argument means teardown: editor events are unhooked, the editor is
            // disposed if it supports that, and content and context are cleared.
            if (contextProvider == null || editorContext == null)
            {
                if (editor != null)
                {
                    editor.ContextPopup -= OnEditorContextPopup;
                    editor.InvalidReasonsChanged -= this.OnEditorInvalidReasonsChanged;
                    if (editor is IDisposable)
                        ((IDisposable)editor).Dispose();
                    editor = null;
                }
                this.Content = null;
                this.contextProvider = null;
                this.editorContext = null;
                return;
            }

            // A missing label becomes empty; after translation a colon is appended, so "Name"
            // shows as "Name:" and an empty label as ":".
            string label = editorContext.PropertyNode.DisplayLabel ?? String.Empty;

		    label = LocalServicesHelper.TranslationService.GetTranslation(label);

			Label = String.Format("{0}:", label);
            this.contextProvider = contextProvider;
            this.editorContext = editorContext;

            // Any failure in resolving or constructing the type, including a null type passed to
            // CreateInstance, ends here: the top-label style is applied and the method returns
            // without touching Content.
            try { 
			    editor = System.Activator.CreateInstance(EditorFactory.GetEditorType(editorContext.PropertyNode.EditorClassName)) as IPropertyEditor;
		    }catch{
				ThemeManager.SetStyleKey(this, "TopLabel");
			    editor = null;
                return;
		    }
	        string help = String.Empty;
	        // Only nodes with a help key listen on the help bus; the listener runs on the UI
	        // thread, so later text changes for that key reach HelpMessageUpdated.
	        if( !String.IsNullOrEmpty( editorContext.PropertyNode.HelpKey ) )
	        {
                NotificationBusUtils.AddListener<HelpSystemNotification>(this, "Help Notification Bus", HelpMessageUpdated, TorveNor.Utilities.Messaging.MessageThreadOption.UIThread);
		        HelpSystemHelper.EnsureHelpMessageKeyExists( editorContext.PropertyNode.HelpKey );
		        help = HelpSystemHelper.GetHelpMessage( editorContext.PropertyNode.HelpKey ) ?? String.Empty;
	        }
	        
			// The converted text goes to both the host and the editor; whitespace-only help leaves
			// HasHelpMessage false.
			HelpMessage = editor.HelpMessage = StringUtils.ConvertCustomHtmlToAscii(help);
			HasHelpMessage = !String.IsNullOrWhiteSpace(HelpMessage);
			// A height of -1 means none was specified, so the editor keeps its own height.
			if (editorContext.PropertyNode.Height != -1)
				editor.EditorHeight = editorContext.PropertyNode.Height;

			// This only turns focus on; a host that already has SetFocus true keeps it when given
			// a node without it.
			if( editorContext.PropertyNode.SetFocus )
				SetFocus = true;

			editor.Initialize(contextProvider, editorContext);
			editor.ContextPopup += OnEditorContextPopup;

		    // The editor's own preferred placement applies unless the node names Left, Top or
		    // None, which then overrides it.
		    PropertyEditorLabelPlacement placement = editor.LabelPlacement;
			if( editorContext.PropertyNode.DisplayLabelPosition != ContextPropertyNodeLabelPosition.Unspecified )
			{
				switch (editorContext.PropertyNode.DisplayLabelPosition)
				{
					case ContextPropertyNodeLabelPosition.Left:
						placement= PropertyEditorLabelPlacement.Left;
						break;
					case ContextPropertyNodeLabelPosition.Top:
						placement = PropertyEditorLabelPlacement.Top;
						break;
					case ContextPropertyNodeLabelPosition.None:
						placement = PropertyEditorLabelPlacement.None;
						break;
				}
			}
			// Left uses the configurable LeftLabelStyleKey, Top uses "TopLabel", and any other
			// placement falls back to "NoLabel".
			if( placement == PropertyEditorLabelPlacement.Left )
			{
				ThemeManager.SetStyleKey(this, LeftLabelStyleKey);
			} else if( placement == PropertyEditorLabelPlacement.Top )
			{
				ThemeManager.SetStyleKey(this, "TopLabel");
			} else // none
			{
				ThemeManager.SetStyleKey(this, "NoLabel");
			}

	        
			editor.InvalidReasonsChanged += this.OnEditorInvalidReasonsChanged;
			// Invoked once by hand so Error and ErrorDetails reflect the new editor's current
			// reasons before any change event fires.
			OnEditorInvalidReasonsChanged(editor, EventArgs.Empty);
            // Content is assigned last, so Editor returns null until setup has finished.
            this.Content = this.editor;
		}

        private void HelpMessageUpdated(HelpSystemNotification notification)
        {
            // Notifications for other help keys are ignored; matching text is converted the same
            // way SetEditor does.
            if (editorContext != null && editorContext.PropertyNode != null && editorContext.PropertyNode.HelpKey == notification.Key)
            {
                HelpMessage = editor.HelpMessage = StringUtils.ConvertCustomHtmlToAscii(notification.Value);
                HasHelpMessage = !String.IsNullOrWhiteSpace(HelpMessage);
            }
        }

	    internal IPropertyEditor Editor
		{
			get { return Content as IPropertyEditor; }
		}

        private void OnEditorContextPopup(IPropertyEditor editor,ContextPopupArgs args)
        {
            // An edit still open from an earlier pop-up is cancelled before the shared context
            // editor is reused.
            if (popContext != null && popContext.Context != null)
            {
                popContext.Context.EditComplete(EditCompleteType.Canceled);
            }
            if (popContext == null)
            {
                popContext = new ContextEditor
                {
                    EditorType = TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.Form,
                    ParentContextEditor = this.GetProvidedStuff<ContextEditor>(),
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    ShowOkCancelButtons = true
                };
                popContext.EditComplete += OnPopContextEditComplete;
            }
            if (popWindow != null)
                popWindow.Close();

	        ContextMenuView.HideMenu();

	        // Detaching before attaching keeps each handler subscribed exactly once, however many
	        // pop-ups are requested.
	        popContext.ContextCreated -= OnPopContext;
	        popContext.EmptyContextCreated -= OnPopEmptyContext;
            popContext.ContextCreated += OnPopContext;
            popContext.EmptyContextCreated += OnPopEmptyContext;
            // The handlers are wired first so they are in place when the builder produces either a
            // full or an empty context.
            popContext.SetContextBuilder(args.ContextBuilder);
        }

	    void OnPopContext(object sender, ContextCreatedEventArgs args)
	    {
            // Both handlers detach on the first result, so each pop-up request opens at most one
            // window.
            if (sender is ContextEditor)
            {
                ((ContextEditor)sender).ContextCreated -= OnPopContext;
                ((ContextEditor)sender).EmptyContextCreated -= OnPopEmptyContext;
            }
            // Edit mode picks the title; since Label already ends with a colon, a label of "Name:"
            // gives "Edit Name:" or "Add Name:".
            string title = "Edit object";
            if (this.Editor is EditorBase && (this.Editor as EditorBase).IsEditMode.HasValue)
            {
                if ((this.Editor as EditorBase).IsEditMode.Value)
                {
                    title = String.Format("Edit {0}", Label);
                }
                else
                {
                    title = String.Format("Add {0}", Label);
                }
            }
            popWindow = new SilverWindow(popContext)
            {
                Title = title,
                CanClose = true,
                CanMaximize = false,
                CanResize = true
            };
            popWindow.Closed += delegate
            {
				// Closing with DialogResult null or false cancels the edit; only an explicit true
				// leaves it to the EditComplete path.
				var result = popContext.DialogResult;
                if (!result.HasValue || !result.Value)
                    popContext.Context.EditComplete(EditCompleteType.Canceled);
            };
            popWindow.Show();

	        
	    }

        void OnPopEmptyContext(object sender, ContextCreatedEventArgs args)
        {
            if (sender is ContextEditor)
            {
                ((ContextEditor)sender).ContextCreated -= OnPopContext;
                ((ContextEditor)sender).EmptyContextCreated -= OnPopEmptyContext;
            }
            // An empty context opens no window; the user only sees this warning.
            Dialogs.MessageDialog.Warn("There are no editable properties on this data object.");
        }
        /// <summary>
        /// Reports success to the editor, then closes the window before clearing popContext,
        /// because the window's Closed handler still reads popContext.DialogResult.
        /// </summary>
        void OnPopContextEditComplete(object sender, EventArgs e)
        {
            if (popContext != null && editor != null)
                editor.ContextPopupClosed(true, popContext.Context);
            if(popWindow != null)
            {
                popWindow.Close();
                popWindow = null;
            }
            if (popContext != null)
            {
                popContext.EditComplete -= OnPopContextEditComplete;
                popContext = null;
            }
        }

        #region PropertyGrid dependencies

	    private string error;
	    /// <summary>
	    /// One change raises notifications for every property derived from the error text, so bound
	    /// indicators refresh together.
	    /// </summary>
	    public string Error
	    {
		    get { return error; }
			set
		    {
			    if (error == value) return;
			    error = value;
			    OnPropertyChanged("Error");
				OnPropertyChanged("HasError");
			    OnPropertyChanged("HasWarning");
				OnPropertyChanged("ShowValidation");
				OnPropertyChanged("ErrorDetails");
				OnPropertyChanged("HasErrorDetails");
		    }
	    }

	    public bool ShowValidation
	    {
		    get { return !String.IsNullOrWhiteSpace(error); }
	    }

		public bool HasError
		{
			// HasError and HasWarning are mutually exclusive; which one is true depends on
			// allWarnings, set just before Error is assigned.
			get { return ShowValidation && !allWarnings; }
		}

		public bool HasWarning
		{
			get { return ShowValidation && allWarnings; }
		}

	    private string errorDetails;
	    public string ErrorDetails
	    {
		    get {  return this.errorDetails; }
		    set
		    {
				if (errorDetails == value) return;
			    this.errorDetails = value;
				OnPropertyChanged("ErrorDetails");
				OnPropertyChanged("HasErrorDetails");
		    }
	    }
	    public bool HasErrorDetails
	    {
			// Unlike ShowValidation, this uses IsNullOrEmpty, so whitespace-only details still
			// count as present.
			get { return !String.IsNullOrEmpty(errorDetails); }
	    }

	    public event PropertyChangedEventHandler PropertyChanged;

	    private void OnPropertyChanged(string propertyName)
	    {
		    if (PropertyChanged != null)
			    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// True only when every current reason is a warning; it decides whether the text is shown
		/// as a warning or as an error.
		/// </summary>
		private bool allWarnings = false;
	    private void OnEditorInvalidReasonsChanged(object sender, EventArgs e)
	    {
		    // Without an editor, a single fatal "Could not create editor." reason stands in for
		    // the editor's list.
		    var invalidReasons = editor == null 
				? new[] {new ValidationIssue("factory", "Could not create editor.", BreakLevel.Fatal) } 
				: editor.InvalidReasons; 
			var hasErrors = !TorveNor.Utilities.ArrayUtilities.IsEmpty(invalidReasons);

			if (!hasErrors)
		    {
				allWarnings = false;
				Error = string.Empty;
				ErrorDetails = string.Empty;
		    }
		    else if (hasErrors)
		    {
				var errorBuilder = new StringBuilder();
				var errorDetailsBuilder = new StringBuilder();
				allWarnings = true;
				// Any reason that is not a warning clears allWarnings; for one warning "Too long"
				// and one error "Required", Error becomes "Too long" and "Required" on two lines
				// and HasError is true.
				foreach (var r in invalidReasons)
				{
					if (r.Level != BreakLevel.Warning)
						allWarnings = false;
					errorBuilder.AppendLine(r.Reason);
					if (!string.IsNullOrWhiteSpace(r.Details))
					{
						// Each detail is followed by a blank line to separate entries; the final
						// Trim removes the trailing blank lines.
						errorDetailsBuilder.AppendLine(r.Details);
						errorDetailsBuilder.AppendLine();
					}
				}
			    Error = errorBuilder.ToString().Trim();
			    ErrorDetails = errorDetailsBuilder.ToString().Trim();
		    }
	    }
	    #endregion

        #region IDisposable Members

        ~EditorHost()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Teardown is already complete, so the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            // The finalizer path does nothing: the editor belongs to the UI thread.
            if (!isDisposing) return;
            // Reuses the teardown branch of SetEditor: events are unhooked, the editor is
            // disposed, and content and context are cleared.
            SetEditor(null, null);
        }

        #endregion

        #region Focus

		/// <summary>
		/// Set by SetEditor when the node requests focus; read elsewhere to decide whether to focus
		/// this host.
		/// </summary>
		public bool SetFocus { get; set; }

		internal void FocusWhenLoaded()
		{
			// Does nothing when no editor exists, for example after a failed creation.
			if( editor != null )
				editor.FocusWhenLoaded();
		}

		#endregion
    }
}
