/*
 * Hosts an editing UI for a context provider: a builder produces the provider, and the resulting
 * content zone is filled with object editors and a property grid chosen by the display flags.
 * SetContextBuilder releases the old provider, and BuilderContextCreated hands the new one to
 * CreateNewContext on the UI thread. The search box re-runs CreateNewContext with a
 * FilteredContextProvider that wraps the kept provider in filterContext, so filtering never
 * disposes it. Save and Cancel end the edit on the provider. Its AfterEditComplete event then
 * records DialogResult, releases the provider and closes any parent window. Validation issues not
 * tied to a property are shown in a global list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Themes;
using NorbeTix.UI.XamlConverters;
using TorveNor;
using TorveNor.SL;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Properties.Attributes;
using BooleanToVisibilityConverter = System.Windows.Controls.BooleanToVisibilityConverter;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    /**
     * LabelMaxWidth = 100 -> default
     * FormModeLabelWidthPercent = 30 -> default
     * 
     * XML:
     * 
     * <Controls:ContextEditor 
     *    x:Name="contextEditor" 
     *    HorizontalLabelAlignment="Right"
     *    LabelMaxWidth="300"
     *    FormModeLabelWidthPercent="0" 
     *  ... />
     * 
     * CODE:
     *      contextEditor.HorizontalLabelAlignment = HorizontalAlignment.Left;
     *      contextEditor.LabelMaxWidth = 350;
     *      contextEditor.FormModeLabelWidthPercent = 50;
     */
    public partial class ContextEditor : ContentControl, IObjectEditor, IEditor, ISilverWindowAwareContent, ISilverWindowContent, IProviderContainer, IPersistPopupSize, System.ComponentModel.INotifyPropertyChanged
    {
        public bool IsReadOnly {get; set;}
        public HorizontalAlignment HorizontalLabelAlignment { get; set; }
        public double LabelMaxWidth { get; set; }
        public byte FormModeLabelWidthPercent { get; set; }

        public ContextEditor()
        {
            this.InitializeComponent();

            HorizontalLabelAlignment = HorizontalAlignment.Left;
            LabelMaxWidth = 100;
            FormModeLabelWidthPercent = 30;

            EditorType = PropertyEditorType.Form;
            DisplayObjectEditors = true;
            TestValidationOnCommit = true;
            // Binding the search box visibility to UseSearch relies on the PropertyChanged
            // notification raised by the UseSearch setter, so toggling the flag in code shows or
            // hides the box.
            this.searchBox.SetBinding(VisibilityProperty, new Binding("UseSearch")
                {
                    Source = this,
                    Converter = new BooleanToVisibilityConverter()
                });
        }

        NorbeTix.UI.Contexts.ISilverContext IObjectEditor.SilverContext
        {
            get { return editorSilverContext; }
        }

        IContextProvider IObjectEditor.ContextProvider
        {
            get { return context; }
        }

        EditorInformation IObjectEditor.EditorInformation
        {
            get { return editorInformation; }
        }
        
        #region Context HoldersC
        /// <summary>
        /// Full issue array from the latest SetGlobalIssues call, including issues hidden from the
        /// global list because they reference a property path.
        /// </summary>
        private ValidationIssue[] lastGlobalIssues = null;

        /// <summary>
        /// Builder whose context has not yet arrived; BuilderContextCreated clears it once the
        /// context is taken, so a later SetContextBuilder disposes only a builder still pending.
        /// </summary>
        private ContextBuilder builder;

        /// <summary>
        /// The editor with current IContextProvider instance
        /// </summary>
        private IContextProvider context = null;
        /// <summary>
        /// Unfiltered provider that search filters wrap; it stays alive while filtered views
        /// replace context, and is reset only when a non-filter context is created.
        /// </summary>
        private IContextProvider filterContext = null;
        public IContextProvider Context
        {
            get { return context; }
            set
            {
                // Every assignment goes through a new builder, so the previous context is released
                // (and edit-completed) before the new one is shown.
                SetContextBuilder(new KnownContextBuilder(value));
            }
        }

        public bool DisplayFirstLevelAsWizard { get; set; }
        public bool DisplayObjectEditors { get; set; }
        public bool DisplayFirstLevelAsTabs { get; set; }
        public bool HideFirstLevel { get; set; }
        public PropertyEditorType EditorType { get; set; }
        internal bool IsEmbedded { get; set; }
        public Style PropertyGridStyle { get; set; }

        public bool WrapContextProvider { get; set; }
        public bool TestValidationOnCommit { get; set; }
        private bool useSearch = false;
        public bool UseSearch
        {
            get
            {
                return useSearch;
            }
            set
            {
                // Handlers are always detached first, so setting true twice does not subscribe the
                // search events twice.
                useSearch = value;
                this.searchBox.Search -= OnSearchBoxSearch;
                this.searchBox.Clear -= OnSearchBoxClear;
                if (useSearch)
                {
                    this.searchBox.Search += OnSearchBoxSearch;
                    this.searchBox.Clear += OnSearchBoxClear;
                }
                this.OnPropertyChanged("UseSearch");
            }
        }

        private void OnSearchBoxClear(object sender, EventArgs e)
        {
            // An empty filter makes ContextProviderFilter accept every path, restoring the full
            // view while still going through a filtered wrapper.
            this.ApplyContextFilter(string.Empty);
        }

        private void OnSearchBoxSearch(object sender, SilverSearchBox.SearchEventArgs e)
        {
            this.ApplyContextFilter(e.SearchText);
        }

        /// <summary>
        /// Text matched by ContextProviderFilter; it is read on every filter callback, so it must
        /// be set before the filtered provider is built.
        /// </summary>
        private string currentContextFilter = null;
        public event ContextCreatedEventHandler ContextCreated;
        public event ContextCreatedEventHandler EmptyContextCreated;

        private void OnContextCreated(IContextProvider provider)
        {
            if (this.ContextCreated != null) this.ContextCreated(this, new ContextCreatedEventArgs(provider));
        }

        private void OnEmptyContextCreated(IContextProvider provider)
        {
            if (this.EmptyContextCreated != null) this.EmptyContextCreated(this, new ContextCreatedEventArgs(provider));
        }

        private void ApplyContextFilter(string filter)
        {
            // Without a stored unfiltered provider there is nothing to wrap, so searches before
            // the first context arrives are ignored.
            if (!this.UseSearch || this.filterContext == null) return;
            this.currentContextFilter = filter;
            this.CreateNewContext(new FilteredContextProvider(this.ContextProviderFilter, this.filterContext, false), this.filterContext.GetObjectEditors(), true);
        }

        /// <summary>
        /// Accepts a path if its leaf label contains the filter text, or if any descendant path is
        /// accepted. Example: filter "addr", path ["Customer"] with children "Name" and "Address";
        /// "Address" has no children, its display label is compared, and a match keeps "Customer"
        /// visible.
        /// </summary>
        private bool ContextProviderFilter(IContextProvider provider, string[] path)
        {
            if (string.IsNullOrEmpty(this.currentContextFilter) || path == null || path.Length == 0) return true;
            string[] subNames = null;
            // A provider that throws while listing children is treated as having none, so the path
            // is judged as a leaf.
            try
            {
                subNames = (provider.GetChildrenNodes(path) ?? new ContextNode[0])
                    .Select(n => n.Name)
                    .ToArray();
            }
            catch
            {
                subNames = null;
            }
            if (subNames == null || subNames.Length == 0)
            {
                // Leaf label lookup: the node is found among its parent's children (or the roots
                // for a one-segment path) so a property node's DisplayLabel can be compared
                // instead of its internal name.
                ContextNode[] cnodes = path.Length > 1 ? provider.GetChildrenNodes(path.Take(path.Length - 1).ToArray()) : provider.GetRootNodes();
                ContextNode[] nodes = cnodes ?? new ContextNode[0];
                ContextNode node = nodes.FirstOrDefault(c => c.Name == path[path.Length - 1]);
                string name = node != null && node is ContextPropertyNode ? ((ContextPropertyNode)node).DisplayLabel : path[path.Length - 1];
                // Case-insensitive substring match; a node not found falls back to comparing the
                // last path segment.
                return name.IndexOf(this.currentContextFilter, StringComparison.OrdinalIgnoreCase) > -1;
            }
            // Recurses once per child; the cost grows with the size of the subtree below the path.
            return subNames.Any(sn => ContextProviderFilter(provider, path.Concat(new[] { sn }).ToArray()));
        }

        public void SetContextBuilder(ContextBuilder builder)
        {
            // Releasing with edit completion and disposal means the current context is either
            // canceled or submitted and saved before the swap, depending on ShowOkCancelButtons.
            this.ReleaseCurrentContext(true, true);
            
            if (this.builder != null)
            {
                this.builder.ContextCreated -= this.BuilderContextCreated;
                // A builder still pending from an earlier call is unsubscribed and disposed, so
                // its late result cannot replace the new context.
                this.builder.Dispose();
            }
            this.builder = builder;

            if (this.builder == null) return;
            // Subscribing before CreateContext lets a builder that raises ContextCreated
            // synchronously still be handled.
            this.builder.ContextCreated += this.BuilderContextCreated;
            try
            {
                this.builder.CreateContext();
            }
            catch (Exception ex)
            {
                // Creation failures are reported in a popup rather than thrown, leaving the editor
                // empty since the old context is already released.
                SilverErrorPopup.ShowExeption("Error creating context provider.", ex);
            }
        }

        private void ReleaseCurrentContext(bool callEditComplete, bool disposeContext)
        {
            // All UI work is marshalled to the UI thread; the call re-enters itself there with the
            // same arguments.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<bool, bool>(this.ReleaseCurrentContext, callEditComplete, disposeContext);
                return;
            }
            // Children are copied first because they are removed from the collection while
            // iterating.
            var uiElements = new List<UIElement>(this.contentZone.Children.OfType<UIElement>());
            foreach(var element in uiElements)
            {
                if (element == null) continue;
                this.contentZone.Children.Remove(element);
                if(element is IDisposable) 
                {
                    ((IDisposable)element).Dispose();
                }                
            }
            this.globalIssuesList.ItemsSource = null;
            if (this.context != null)
            {
                // release context
                if (this.context is PassthroughContextProvider)
                {
                    ((PassthroughContextProvider) this.context).SomethingChanged -= this.OnSomethingChangedInWrapperContext;
                }
                // Handlers are detached before EditComplete runs below, so that completion does
                // not reach OnContextAfterEditComplete and close the parent window during a swap.
                this.context.NodeChanged -= this.OnContextNodeChanged;
                this.context.AfterEditComplete -= this.OnContextAfterEditComplete;
                if (callEditComplete)
                {

                    // With OK/Cancel buttons visible, a discarded context is canceled; without
                    // them the edit is submitted and saved.
                    if (ShowOkCancelButtons)
                        context.EditComplete(EditCompleteType.Canceled);
                    else
                    {
                        context.Submit();
                        context.EditComplete(EditCompleteType.Saved);    
                    }
                }
                if (disposeContext && this.context is IDisposable) ((IDisposable)this.context).Dispose();
                this.context = null;
            }
            // With context now null, this hides both Save and Cancel.
            this.UpdateButtonsVisibility(false);
        }

        

        private void BuilderContextCreated(object sender, EventArgs e)
        {
            var builder = sender as ContextBuilder;
            if (builder == null) return;
            // Returns early for non-builder senders, and a builder that is not the current one is
            // disposed so a stale creation result is dropped.
            this.builder.ContextCreated -= this.BuilderContextCreated;

            if (builder != this.builder) // if this is not current builder object, just dispose it, and quit
            {
                builder.Dispose();
                return;
            }
            // Clearing the field hands ownership of the created context to the editor; the builder
            // itself is no longer tracked.
            this.builder = null;
            var creationResult = builder.Context;
            if (creationResult == null) return;
            ObjectEditorInformation informations = creationResult.GetObjectEditors();
            ContextNode[] roots = creationResult.GetRootNodes();
            // A context with no root nodes produces no UI; only EmptyContextCreated is raised and
            // the current content stays released.
            if (roots == null || roots.Length <= 0)
            {
                OnEmptyContextCreated(creationResult);
                return;
            }

            // A window id set beforehand is kept; otherwise it is built from root names, e.g.
            // roots "Order" and "Lines" give "Order/Lines/".
            if (string.IsNullOrWhiteSpace(this.WindowId))
            {
                var windowIdBuilder = new StringBuilder();
                foreach (var node in roots)
                {
                    windowIdBuilder.AppendFormat("{0}/", node.Name);
                }
                this.WindowId = windowIdBuilder.ToString();
            }
            bool canCancel = creationResult.CanCancel();

            // The builder may report completion on a background thread, so creation of the editors
            // is sent to the UI thread.
            SilverDispatcher.Send<IContextProvider, ObjectEditorInformation, bool>(this.CreateNewContext, creationResult, informations, false);
        }

        private void UpdateButtonsVisibility(bool canCancel)
        {
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<bool>(this.UpdateButtonsVisibility, canCancel);
                return;
            }
            // Save is hidden for read-only editors; Cancel only when the context reports it can
            // cancel.
            if (this.context == null)
            {
                this.btnSave.Visibility = Visibility.Collapsed;
                this.btnCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.btnSave.Visibility = (this.IsReadOnly) ? Visibility.Collapsed : Visibility.Visible;
                this.btnCancel.Visibility = (canCancel) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void CreateNewContext(IContextProvider context, ObjectEditorInformation objectInformation, bool isFilterContext)
        {
            // The caller's flag is trusted only when the context really is a
            // FilteredContextProvider around the stored unfiltered provider; any other context is
            // treated as new.
            isFilterContext = this.filterContext != null && isFilterContext == true && context is FilteredContextProvider && ((FilteredContextProvider)context).WrappedContext == this.filterContext;
            // For a filter view the previous (filtered) context is neither edit-completed nor
            // disposed, because it wraps the provider that must survive.
            this.ReleaseCurrentContext(!isFilterContext, !isFilterContext);
            if (!isFilterContext)
            {
                if (!this.WrapContextProvider) this.context = context;
                else
                {
                    // The wrapper's SomethingChanged is what drives EditedContextGotDirty, so
                    // without WrapContextProvider that event is raised only through this wrapper
                    // path and never fires.
                    var newContext = new PassthroughContextProvider(context);
                    newContext.SomethingChanged += this.OnSomethingChangedInWrapperContext;
                    this.context = newContext;
                }
                // Filters wrap the wrapped provider, so dirty tracking still applies to filtered
                // views.
                this.filterContext = this.context;
            }
            else
            {
                this.context = context;
            }

            this.context.NodeChanged += this.OnContextNodeChanged;
            this.context.AfterEditComplete += this.OnContextAfterEditComplete;
            // Visibility is computed from the context as passed in, not the wrapper that may now
            // be stored.
            UpdateButtonsVisibility(context.CanCancel());

            List<EditorInformation> top = new List<EditorInformation>();
            List<EditorInformation> bottom = new List<EditorInformation>();
            List<EditorInformation> middle = new List<EditorInformation>();

            // Object editors are sorted by placement; AsPrimaryAction editors and placements other
            // than above, below or instead of the properties are not shown here.
            if (this.DisplayObjectEditors && objectInformation != null && objectInformation.Editors != null && objectInformation.Editors.Length > 0)
            {
                foreach (EditorInformation editorInformation in objectInformation.Editors)
                {
                    if (editorInformation == null || editorInformation.EditorType == ObjectEditorType.AsPrimaryAction)
                        continue;
                    if (editorInformation.EditorType == ObjectEditorType.BelowProperties)
                        bottom.Add(editorInformation);
                    else if (editorInformation.EditorType == ObjectEditorType.InsteadOfProperties)
                        middle.Add(editorInformation);
                    else if (editorInformation.EditorType == ObjectEditorType.AboveProperties)
                        top.Add(editorInformation);
                }
            }

            //add the "top" placed editors
            foreach (EditorInformation objEditorInfo in top)
            {
                EditorInformation editorInformation = objEditorInfo;

                // Children are added in order top, then grid or middle editors, then bottom, which
                // gives their vertical layout in the content zone.
                this.contentZone.Children.Add(new ObjectEditorHost(editorInformation, this.context) { IsEnabled = !this.IsReadOnly });
            }

            // Any editor placed instead of the properties suppresses the property grid entirely.
            if (middle.Count == 0) //if there are no objectEditor's with the middle placement, show the property grid
            {
                IObjectEditor editor = null;

                // Precedence is wizard, then tabs (flag or TabForm), then PropertyGrid, FlowForm
                // and Form. Any other EditorType adds no grid at all.
                if (DisplayFirstLevelAsWizard)
                {
                    ThemeManager.SetStyleKey(this.contentZoneScrollViewer, "ContextMenuViewScrollViewer");
                    editor = new WizardPropertyGridView();
                }
                else if (DisplayFirstLevelAsTabs || this.EditorType == PropertyEditorType.TabForm)
                {
                    ThemeManager.SetStyleKey(this.contentZoneScrollViewer, "ContextMenuViewScrollViewer");
                    editor = new PropertyGridTabControl();
                }
                else if (this.EditorType == PropertyEditorType.PropertyGrid)
                {
                    ThemeManager.SetStyleKey(this.contentZoneScrollViewer, "ContextMenuViewScrollViewer");
                    var pgt = new PropertyGridTree("AlternatePropertyGrid");
                    pgt.HideTopLevelGroup = HideFirstLevel;
                    pgt.IsEmbedded = this.IsEmbedded;
                    editor = pgt;
                }
                else if (this.EditorType == PropertyEditorType.FlowForm)
                {
                    ThemeManager.SetStyleKey(this.contentZoneScrollViewer, "ContextMenuViewScrollViewer");
                    var pgt = new PropertyGridTree("FlowAlternatePropertyGrid");
                    pgt.HideTopLevelGroup = HideFirstLevel;
                    pgt.IsEmbedded = this.IsEmbedded;
                    editor = pgt;
                }
                else if (this.EditorType == PropertyEditorType.Form)
                {
                    // Only the Form layout uses the caller-supplied PropertyGridStyle and the
                    // TreeScrollViewer style key; the other layouts share the
                    // ContextMenuViewScrollViewer key.
                    ThemeManager.SetStyleKey(this.contentZoneScrollViewer, "TreeScrollViewer");
                    var pgt = new PropertyGridTree(this.PropertyGridStyle);
                    pgt.HideTopLevelGroup = HideFirstLevel;
                    pgt.IsEmbedded = this.IsEmbedded;
                    editor = pgt;
                }

                if (editor != null)
                {
                    var editorControl = editor as ContentControl;
                    if (editorControl != null)
                    {
                        editorControl.IsEnabled = !this.IsReadOnly;
                    }
                    // add property grid to zone AFTER setting readonly!!!
                    this.contentZone.Children.Add((UIElement)editor);
                    // Initialize runs after the control joins the visual tree, and receives the
                    // ISilverContext found through the provided-object chain, which may be null.
                    editor.Initialize(this.GetProvidedStuff<ISilverContext>(), this.context, null);
                }
            }
            else//else, there are some objectEditor's with the middle placement
            {
                foreach (EditorInformation mid in middle)
                {
                    EditorInformation editorInformation = mid;

                    this.contentZone.Children.Add(new ObjectEditorHost(editorInformation, this.context) { IsEnabled = !this.IsReadOnly });


                }
            }

            // add the "bottom" placed editors
            foreach (EditorInformation bot in bottom)
            {
                EditorInformation editorInformation = bot;

                this.contentZone.Children.Add(new ObjectEditorHost(editorInformation, this.context) { IsEnabled = !this.IsReadOnly });


            }

            // ContextCreated fires after all editors exist, with the current context, which may be
            // the wrapper rather than the provider passed in.
            this.OnContextCreated(this.context);
            var globalIssues = this.context.GetInvalidReasons() ?? new ValidationIssue[0] ;
            this.SetGlobalIssues(this.context, globalIssues);
        }

        #endregion

        #region IObjectEditor Implementation

        public event EventHandler EditedContextGotDirty;

        /// <summary>
        /// Only changes from the wrapper currently in use count; events from a released wrapper are
        /// ignored.
        /// </summary>
        private void OnSomethingChangedInWrapperContext(object sender, EventArgs args)
        {
            if (sender is PassthroughContextProvider && sender == this.context)
            {
                this.OnEditedContextGotDirty();
            }
        }

        private void OnEditedContextGotDirty()
        {
            if (this.EditedContextGotDirty != null) this.EditedContextGotDirty(this, EventArgs.Empty);
        }

        private void OnContextNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            // Events from any provider other than the current one are ignored, so a released or
            // replaced context cannot overwrite the issue list.
            if (sender == null || sender != this.context) return;
            var validationIssues = this.context.GetInvalidReasons() ?? new ValidationIssue[0];
            SetGlobalIssues(this.context, validationIssues);
        }

        private void SetGlobalIssues(IContextProvider provider, ValidationIssue[] issues)
        {
            // Re-enters on the UI thread because the issue list controls are updated.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send<IContextProvider, ValidationIssue[]>(this.SetGlobalIssues, provider, issues);
                return;
            }
            
            // Enum providers, to find all contextpropertyproviders
            lastGlobalIssues = issues;
            var paths = new List<string>();
            // Breadth-first walk of the node tree collecting backslash-joined paths of every
            // property node, e.g. category "General" holding property "Name" gives "General\Name".
            var enumQueue = new Queue<Tuple<string[], ContextNode>>();
            var roots = provider.GetRootNodes() ?? new ContextNode[0];
            foreach(var node in roots) enumQueue.Enqueue(new Tuple<string[], ContextNode>(new string[0], node));

            while (enumQueue.Count > 0)
            {
                var item = enumQueue.Dequeue();
                var path = (item.Item1 ?? new string[0]).Concat(new[] { item.Item2.Name }).ToArray();
                if (item.Item2 is ContextPropertyNode)
                {
                    paths.Add(string.Join("\\", path));
                }
                else if (item.Item2 is ContextCategoryNode)
                {
                    // Category nodes are expanded through their full path; nodes of any other kind
                    // are skipped without recursion.
                    roots = provider.GetChildrenNodes(path) ?? new ContextNode[0];
                    foreach (var node in roots) enumQueue.Enqueue(new Tuple<string[], ContextNode>(path, node));
                }
            }


            // Issues whose ReferenceProperty matches a collected property path are left out of the
            // global list. Each item carries the reason, whether it is fatal, whether it is first
            // in the filtered list, and the issue itself.
            this.globalIssuesList.ItemsSource = (issues ?? new ValidationIssue[0]).Where(v => v != null && !paths.Contains(v.ReferenceProperty)).Select((v, i) =>
                                                                                                                       new Tuple<string, bool, bool, ValidationIssue>(v.Reason,
                                                                                                                                                      v.Level == BreakLevel.Fatal,
                                                                                                                                                      i == 0,
                                                                                                                                                      v));
            // The container is shown only when at least one issue remains after filtering.
            this.globalIssuesContainer.Visibility = this.globalIssuesList.ItemsSource != null && this.globalIssuesList.ItemsSource.Count() > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Reached whenever the context finishes editing, whether from the buttons, EndEdit or an
        /// async completion; the result is true only for a save.
        /// </summary>
        private void OnContextAfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            dialogResult = (args.Result == EditCompleteType.Saved);
            this.OnEditComplete();
            // Release skips EditComplete here since the edit has already completed, but still
            // disposes the context.
            this.ReleaseCurrentContext(false, true);
            if (this.parentWindow != null)
            {
                // The parent window is closed with the dialog result, sent through the dispatcher
                // as completion may arrive off the UI thread.
                SilverDispatcher.Send<bool?>(this.parentWindow.Close, this.dialogResult);
            }
        }

        public bool ShowOkCancelButtons
        {
            get { return this.panelButtons.Visibility == Visibility.Visible; }
            // The button panel, the bottom line and the bottom area are shown or hidden together;
            // the getter reads only the panel.
            set { this.panelButtons.Visibility = this.bottomLine.Visibility = this.bottomArea.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed; }
        }


        public event EventHandler EditComplete;


        private bool? dialogResult = null;

        private void OnEditComplete()
        {
            if (this.EditComplete != null) this.EditComplete(this, EventArgs.Empty);
        }

        public bool? DialogResult
        {
            get { return this.dialogResult; }
        }
        
        #endregion


        /// <summary>
        /// Joins the reasons of fatal issues, each followed by a newline; non-fatal issues are left
        /// out and an empty string results when none are fatal.
        /// </summary>
        private string BuildValidationIssuesMessage(ValidationIssue[] issues)
        {
            string message = "";
            foreach (ValidationIssue issue in issues)
            {
                if (issue.Level == BreakLevel.Fatal)
                {
                    message += issue.Reason + System.Environment.NewLine;
                }
            }
            return message;
        }

        private void OnButtonSaveClick(object sender, RoutedEventArgs e)
        {
            // Without a context, the result is false and EditComplete is raised directly, since no
            // context event will follow.
            if (null == this.context)
            {
                this.dialogResult = false;
                this.OnEditComplete();
                return;
            }

            if (TestValidationOnCommit)
            {
                var validationState = this.context.GetInvalidReasons();
                if ((validationState != null) && (validationState.Length > 0))
                {
                    // Only fatal issues block a save. Example: three issues with two fatal show "2
                    // validation break(s)" listing those two reasons, and the context stays open.
                    var conutErrors = validationState.Count(x => (x.Level == BreakLevel.Fatal));
                    if (conutErrors > 0)
                    {
                        MessageDialog.Show(String.Format("{0} validation break(s)", conutErrors), BuildValidationIssuesMessage(validationState));
                        return;
                    }
                }
            }

            // won't need the busy box (which blocks the UI), if the EditComplete is not an async method.
            // could be different ways to test this, but the most generic and direct is to test the IsAsync of the provider
            if (!context.IsAsync)
            {
                // The synchronous path relies on the context raising AfterEditComplete to set the
                // result and close the window.
                this.context.EditComplete(EditCompleteType.Saved);
            }
            else
            {
                // Sets the busyBox etc.
                this.busyContainer.Visibility = Visibility.Visible;
                this.busySpinner.IsSpinning = true;
                // The save runs on a background thread; completion is expected through
                // AfterEditComplete.
                SilverDispatcher.StartSafeThread<EditCompleteType>(this.context.EditComplete, EditCompleteType.Saved);            
                
            }
        }

        

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            if (null == this.context)
            {
                this.dialogResult = false;
                this.OnEditComplete();
                return;
            }
            if (!context.IsAsync)
            {
                this.context.EditComplete(EditCompleteType.Canceled);
            }
            else
            {
                // An async cancel does not wait for the context: the result, release and window
                // close happen immediately, with the handlers already detached by the release.
                SilverDispatcher.StartSafeThread<EditCompleteType>(context.EditComplete, EditCompleteType.Canceled);
                this.dialogResult = false;
                this.OnEditComplete();
                this.ReleaseCurrentContext(false, true);
                
                if (this.parentWindow != null)
                {
                    SilverDispatcher.Send<bool?>(this.parentWindow.Close, this.dialogResult);
                } 
            }
        }

        /// <summary>
        /// Used when the editor is embedded: no buttons, no margin and a transparent background.
        /// </summary>
        internal void RemoveBorder()
        {
            this.ShowOkCancelButtons = false;
            this.contentZone.Margin = new Thickness(0);
            this.bgArea.Fill = new SolidColorBrush(Colors.Transparent);
        }

        #region IObjectEditor Members

        /// <summary>
        /// Routed through the button handlers so a commit gets the same validation checks as
        /// clicking Save.
        /// </summary>
        public void EndEdit(bool commit)
        {
            if (commit)
                this.OnButtonSaveClick(this, new RoutedEventArgs());
            else
                this.OnButtonCancelClick(this, new RoutedEventArgs());
        }

        internal ContextEditor ParentContextEditor
        {
            get { return this.parentContextEditor; }
            set { this.parentContextEditor = value; }
        }
        #endregion

        #region IObjectEditor Members


        /// <summary>
        /// Handlers attached through the interface are discarded and never raised; completion is
        /// visible through EditComplete and DialogResult.
        /// </summary>
        event Action<IObjectEditor> IObjectEditor.Completed
        {
            add {  }
            remove {  }
        }

        private Contexts.ISilverContext editorSilverContext = null;
        private EditorInformation editorInformation = null;

        /// <summary>
        /// Buttons are enabled after the context is built, so the flag affects how this context is
        /// released later, not how the previous one was.
        /// </summary>
        void IObjectEditor.Initialize(ISilverContext context, IContextProvider provider, EditorInformation information)
        {
            this.editorSilverContext = context;
            this.editorInformation = information;
            this.SetContextBuilder(new KnownContextBuilder(provider));
            this.ShowOkCancelButtons = true;
        }

        private ISilverWindow parentWindow = null;
        void ISilverWindowAwareContent.SetWindow(ISilverWindow window)
        {
            this.parentWindow = window;
        }

        #endregion
        
        #region ISilverWindowContent Members

        bool? ISilverWindowContent.CanMaximize
        {
            get { return null; }
        }

        bool? ISilverWindowContent.CanResize
        {
            get { return null; }
        }

        bool? ISilverWindowContent.CanMove
        {
            get { return null; }
        }

        bool? ISilverWindowContent.CanClose
        {
            get { return null; }
        }

        bool? ISilverWindowContent.AutoFocusContent
        {
            get { return false; }
        }

        string ISilverWindowContent.WindowTitle
        {
            get { return "Property Grid"; } 
        }

        #endregion

        #region IPersistPopupSize Members

        /// <summary>
        /// Portal settings of 0, or no settings, fall back to 750 by 700, per dimension; e.g. width
        /// 0 and height 500 give 750 by 500. A value assigned through the setter overrides both.
        /// </summary>
        public Size? DefaultWindowSize
        {
            get
            {
                double width = 0;
                double height = 0;
                if (LocalServices.LocalServicesHelper.PortalSettingsService.PortalSettings != null)
                {
                    width = Convert.ToDouble(LocalServices.LocalServicesHelper.PortalSettingsService.PortalSettings.DefaultEditorWidth);
                    height = Convert.ToDouble(LocalServices.LocalServicesHelper.PortalSettingsService.PortalSettings.DefaultEditorHeight);
                }

                width = width == 0? 750 : width;
                height = height == 0? 700 : height;
                return this.defaultWindowSize ?? new Size(width, height);
            } 
            set { this.defaultWindowSize = value; }
        }
        private Size? defaultWindowSize = null;
        #endregion

        #region Provided Objects

        /// <summary>
        /// Keyed by the generic type argument used when adding, so an object added as an interface
        /// is found only by that interface type.
        /// </summary>
        private Dictionary<Type, object> providedStuff = new Dictionary<Type, object>();

        public void AddProvidedObject<T>(T stuff)
        {
            // Adding the same type again replaces the earlier object.
            this.providedStuff[typeof(T)] = stuff;
        }

        /// <summary>
        /// Checks this editor, then walks up the parent editors; a key stored with a null value
        /// still counts as present.
        /// </summary>
        public bool HasProvidedObject(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // try local
            if (this.providedStuff.ContainsKey(type)) return true;
            // try parent
            if (this.ParentContextEditor != null)
            {
                if (this.ParentContextEditor.HasProvidedObject(type)) return true;
            }
            return false;
        }

        /// <summary>
        /// Throws on a cast when the stored object is not a T, and returns default for an absent
        /// value type only if the lookup yields null.
        /// </summary>
        public T GetProvidedObject<T>()
        {
            return (T)GetProvidedObject(typeof(T));
        }

        public object GetProvidedObject(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // try local
            if (this.providedStuff.ContainsKey(type)) return this.providedStuff[type];
            // try parent
            if (this.ParentContextEditor != null)
            {
                var thing = this.ParentContextEditor.GetProvidedObject(type);
                if (thing != null) return thing;
            }
            return null;
        }

        #endregion

        #region Internal helpers

        private bool isFirstEditor = true;
        private bool hasEditorFocusedByAttr = false; // after this is true, stop updating first editor focus, since the thing was explicitly chosen

        /// <summary>
        /// Reuses the wrapper handler so an executed object editor marks the edit dirty only when
        /// the current context is a PassthroughContextProvider.
        /// </summary>
        internal void ObjectEditorExecuted(EditorInformation editorInformation)
        {
            this.OnSomethingChangedInWrapperContext(this.context, EventArgs.Empty);
        }

        /// <summary>
        /// The first host created gets focus when loaded unless hosts asked for it; the first host
        /// with SetFocus also gets it, and later SetFocus hosts are ignored.
        /// </summary>
        internal void EditorHostCreated(EditorHost editorHost)
        {
            if (editorHost != null)
            {
                if (editorHost.SetFocus)
                {
                    if (!this.hasEditorFocusedByAttr)
                    {
                        this.hasEditorFocusedByAttr = true;
                        editorHost.FocusWhenLoaded();
                    }
                }
                else
                {
                    if (this.isFirstEditor)
                    {
                        editorHost.FocusWhenLoaded();
                    }
                }
                this.isFirstEditor = false;
            }
        }

        public string WindowId { get; set; }

        /// <summary>
        /// Returns the full last issue set, including issues hidden from the global list, or an
        /// empty array before any context was shown.
        /// </summary>
        public ValidationIssue[] GetCurrentValidationIssues()
        {
            return this.lastGlobalIssues ?? new ValidationIssue[0];
        }
        #endregion


        private ContextEditor parentContextEditor;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Used by UseSearch so the search box visibility binding set up in the constructor
        /// updates.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if(this.PropertyChanged != null) this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
       }




    }
}
