/*
 * Base for property editors that read and write one property path of a context provider.
 * Initialize builds the context wrapper, loads validation issues, hooks the provider's NodeChanged
 * and BeforeSubmit events, and calls ReadValue. Subclasses override ReadValue, SubmitValue and
 * ConfigurationDataChanged and use the protected GetValue and SetValue helpers, which turn
 * failures into a single Fatal validation issue instead of throwing. Provider callbacks reach the
 * UI thread through SilverDispatcher. Disposing unhooks those events and drops the context.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using NorbeTix.UI.Core;
using NorbeTix.UI.Providers;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.SL;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    /// <summary>
    /// The point of this type is to detach itself from its context once it is disposed.
    /// </summary>
    public class EditorBase : ContentControl, IPropertyEditor, IEditor, IDisposable
    {
        /// <summary>
        /// Null until Initialize runs and again after Dispose; the node-changed handler checks for
        /// that.
        /// </summary>
        protected PropertyEditorContextWrapper context;
        public bool? IsEditMode;
        /// <summary>
        /// True only while SetValue runs, so code reached during that write can detect it through
        /// IsDuringSet.
        /// </summary>
        private bool isDuringSet = false;
        private bool loaded = false;
        /// <summary>
        /// Stays set once requested, so every later Loaded event focuses the editor again.
        /// </summary>
        private bool focusWhenLoaded = false;
        private string helpMessage = string.Empty;
        /// <summary>
        /// -1 means no explicit height; SetControlHeight then leaves sizes alone.
        /// </summary>
        private double editorHeight = -1;
        private bool isFocused = false;
        private ValidationIssue[] issues = null;
        /// <summary>
        /// When false, SetValue skips writes equal to the current value.
        /// </summary>
        private bool alwaysSave;
        
        public EditorBase()
        {
            // The wrapper itself is kept out of tab order.
            this.IsTabStop = false;
            this.Loaded += OnEditorBaseLoaded;
        }

        private void OnEditorBaseLoaded(object sender, RoutedEventArgs e)
        {
            this.loaded = true;
            if(this.focusWhenLoaded)
                this.Focus();
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);

            // Looks for an ambient ScrollViewer through GetProvidedStuff and scrolls this editor
            // into view; without one nothing scrolls.
            var sv = this.GetProvidedStuff<ScrollViewer>();
            if (sv != null)
                sv.ScrollIntoView(this);

            this.isFocused = true;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            this.isFocused = false;
        }

        public void FocusWhenLoaded()
        {
            this.focusWhenLoaded = true;
            if (this.loaded)
                this.Focus();
        }
        public string HelpMessage
        {
            get
            {
                return this.helpMessage;
            }
            set
            {
                // Equal text returns early, so the tooltip is rebuilt only on a real change.
                if (this.helpMessage == value)
                    return;
                this.helpMessage = value;
                this.SetToolTip();
            }
        }

        public double EditorHeight
        {
            get
            {
                return this.editorHeight;
            }
            set
            {
                if (this.editorHeight == value)
                    return;
                this.editorHeight = value;
                this.SetControlHeight();
            }
        }

        private void SetControlHeight()
        {

            // Applies the height to the content too when it is a Control. For example,
            // EditorHeight 30 sets both to 30, while -1 keeps their current heights.
            if (this.EditorHeight != -1)
            {
                this.Height = this.EditorHeight;
                if (this.Content is Control)
                    ((Control)this.Content).Height = this.EditorHeight;
            }

        }
        public virtual PropertyEditorLabelPlacement LabelPlacement
        {
            get
            {
                return PropertyEditorLabelPlacement.None;
            }
        }
        public virtual void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // The wrapper must exist before the steps below, which all read it: issues load first,
            // event hooking goes to SilverDispatcher.StartThread, and ReadValue runs last.
            this.context = new PropertyEditorContextWrapper(provider, context);
            this.RefreshInvalidReasons();
            SilverDispatcher.StartThread(LinkProviderEvents);
            this.ReadValue();
        }

        private void LinkProviderEvents()
        {
            // Returns quietly if the editor was disposed, or has no provider, by the time this
            // runs.
            IContextProvider cp = this.context == null ? null : this.context.ContextProvider;
            if (cp == null)
                return;
            cp.NodeChanged += OnContextProviderNodeChanged;
            cp.BeforeSubmit += OnContextProviderSubmitting;
        }

        private void SetToolTip()
        {
            if (!string.IsNullOrWhiteSpace(this.HelpMessage))
            {
                // Help text is converted from its custom HTML form to plain text and shown
                // wrapped; blank or whitespace text removes the tooltip.
                var textBlock = new TextBlock() {  TextWrapping = TextWrapping.Wrap, Text = StringUtils.ConvertCustomHtmlToAscii(this.HelpMessage) };
                ToolTipService.SetToolTip(this, textBlock);
            }
            else
                ToolTipService.SetToolTip(this, null);
        }

        private void OnContextProviderSubmitting(IContextProvider sender)
        {
            // SubmitValue always runs on the UI thread: directly when already there, and through
            // SilverDispatcher.Send otherwise.
            if (SilverDispatcher.IsOnUIThread)
                this.SubmitValue();
            else
                SilverDispatcher.Send(this.SubmitValue);
        }

        private void OnContextProviderNodeChanged(IContextProvider sender, ContextProviderEventArgs args)
        {
            if (this.context == null) return;
            // Only events for this editor's own path count, and segments compare
            // case-insensitively, so ["Address","City"] matches ["address","city"].
            if (!ArrayUtilities.AreEqual(args.Path, this.context.PropertyPath, (a, b) => string.Compare(a, b, System.StringComparison.InvariantCultureIgnoreCase) == 0))
                return;
            if (!(args.Node is ContextPropertyNode))
                return;
            // The node is stored even for a Delete event, but only other event types refresh the
            // value, issues and configuration.
            this.context.EditorContext.PropertyNode = (ContextPropertyNode)args.Node;
            if (args.EventType != ContextProviderEventType.Delete)
            {
                // ShouldReadValue lets a subclass keep its displayed value; issues and
                // configuration are refreshed either way.
                if (this.ShouldReadValue())
                    SilverDispatcher.Send(this.ReadValue);
                SilverDispatcher.Send(this.RefreshInvalidReasons);
                SilverDispatcher.Send(this.ConfigurationDataChanged);
            }
        }

        protected virtual bool ShouldReadValue()
        {
            return true;
        }

        protected bool IsFocused
        {
            get
            {
                return this.isFocused;
            }
        }

        public virtual void ReadValue()
        {
        }

        public virtual void SubmitValue()
        {
        }
        public virtual void ConfigurationDataChanged()
        {
        }

        public event ContextPopupHandler ContextPopup;

        protected void OnContextPopup(ContextBuilder builder)
        {
            if (this.ContextPopup != null)
                this.ContextPopup(this, new ContextPopupArgs(builder));
        }

        public virtual void ContextPopupClosed(bool confirmed, IContextProvider context)
        {
        }

        public ValidationIssue[] InvalidReasons
        {
            get
            {
                // Never returns null: an unset list reads as an empty array.
                return this.issues == null ? new ValidationIssue[0] : this.issues;
            }

            protected set
            {
                // Equal arrays change nothing and raise no event; a real change raises
                // InvalidReasonsChanged through SilverDispatcher.Send.
                if (ArrayUtilities.AreEqual(this.issues, value))
                    return;
                this.issues = value;
                if (this.InvalidReasonsChanged != null)
                    SilverDispatcher.Send<EditorBase, EventArgs>((s, e) => this.InvalidReasonsChanged(s, e), this, EventArgs.Empty);
            }
        }

        public event EventHandler InvalidReasonsChanged;

        protected void RefreshInvalidReasons()
        {
            // Needs the context set by Initialize.
            this.InvalidReasons = this.context.ContextProvider.GetInvalidReasons(this.context.PropertyPath);
        }



        protected object GetValue()
        {
            try
            {
                var res = this.context.ContextProvider.GetValue(this.context.PropertyPath);
                return res;
            }
            catch(Exception ex )
            {
                log.LogError(this, ex, "Could not get value.");
                // A failed read replaces the issues with one Fatal issue carrying the exception
                // text and returns null, so callers get a missing value rather than an exception.
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(null, "Could not get value.", ex.ToString(), BreakLevel.Fatal) };
                return null;
            }
        }
        protected T GetValue<T>(bool convertFromDynamicEnum=false)
        {
            try
            {
                var val = this.GetValue();
                
                // A DynamicObject is unwrapped to its item's OutputValue only when its type is
                // DecisionsEnumType and its data holds exactly one non-null item named Value.
                // Anything else passes through unchanged.
                if (convertFromDynamicEnum && val is DynamicObject)
                {
                    DynamicObject dObj = (DynamicObject)val;
                    if (dObj.Type is DecisionsEnumType && dObj.Data != null && dObj.Data.Length == 1 && dObj.Data[0] != null && dObj.Data[0].Name == "Value")
                    {
                        val = dObj.Data[0].OutputValue;
                    }
                }

                // A value of another type, null included, yields default(T); a stored string read
                // as int gives 0.
                return !(val is T) ? default(T) : (T)val;
            }
            catch (Exception ex)
            {
                log.LogError(this, ex, "Could not get value.");
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(null, "Could not get value.", ex.ToString(), BreakLevel.Fatal) };
                return default(T);
            }
        }

        protected void SetValue(object value)
        {
            SetValue(value, v => v);
        }
        protected void SetValue(object value, Func<object,object> converter )
        {
            try
            {
                this.isDuringSet = true;
                var valueAfter = converter(value);
                // Unless AlwaysSave is set, the converted value is compared with the stored one by
                // Object.Equals, and an equal value is not written, so setting 5 over 5 does
                // nothing. The finally block still clears isDuringSet on this early return.
                if(!this.AlwaysSave)
                {
                    object oldValue = this.GetValue();
                    if(Object.Equals(oldValue, valueAfter))
                        return;
                }
                this.context.ContextProvider.SetValue(this.context.PropertyPath, valueAfter);
            }
            catch (Exception ex)
            {
                log.LogError(this, ex, "Could not set value.");
                // A failed write is reported as a Fatal issue rather than thrown.
                this.InvalidReasons = new ValidationIssue[] { new ValidationIssue(null, "Could not set value.", ex.ToString(), BreakLevel.Fatal) };
            }
            finally
            {
                this.isDuringSet = false;
            }

        }
        protected bool IsDuringSet
        {
            get
            {
                return this.isDuringSet;
            }
        }
        protected bool AlwaysSave
        {
            get
            {
                return this.alwaysSave;
            }
            set
            {
                this.alwaysSave = value;
            }
        }

        private static Log log = new Log("EditorBase");

        #region IDisposable Members

        ~EditorBase()
        {
            // A finalizer call passes false, and Dispose does nothing in that case; only an
            // explicit Dispose unhooks events.
            this.Dispose(false);
        }

        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (!isDisposing)
                return;
            // Unhooking happens on the UI thread. A call from another thread is sent there and
            // returns at once, and the sent call does the work.
            if (!SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.Send(this.Dispose, isDisposing);
                return;
            }
            if (this.context != null)
            {
                if (this.context.ContextProvider != null)
                {
                    // Removing both handlers stops the provider calling into this editor, and
                    // clearing the context makes any late node-changed call return early.
                    this.context.ContextProvider.NodeChanged -= OnContextProviderNodeChanged;
                    this.context.ContextProvider.BeforeSubmit -= OnContextProviderSubmitting;
                }
                this.context = null;
            }
        }
        #endregion
    }
}
