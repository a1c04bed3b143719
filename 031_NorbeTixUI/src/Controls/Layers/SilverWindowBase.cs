/*
 * An abstract overlay layer that wraps the caller's element in a SilverWindowContent frame. Title
 * and the Can* flags are forwarded to that frame, and Content cannot be replaced after
 * construction. Setting a non-null DialogResult closes the window, and Closed is raised from the
 * layer's AfterClose event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorbeTix.UI.Themes;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Controls.Layers
{
	public abstract class SilverWindowBase : SilverLayer, ISilverWindow
    {
        private SilverWindowContent content;
        private bool? dialogResult;

		protected SilverWindowBase(FrameworkElement content)
			: base()
        {
            dialogResult = null;
            LayoutStrategy = new WindowLayoutStrategy();
            OverlayStyle = ThemeManager.Instance.GetStyle("SilverWindowOverlay");
            ShowOverlay = true;
			AutoClose = false;
			// Content is set through the base property because this class's own setter always
			// throws.
			base.Content = this.content = new SilverWindowContent(this, content);

			SilverLayerEventHandler closeHandler = null;
			// Raises Closed only after the layer has finished closing, relaying AfterClose to
			// plain EventHandler subscribers.
			closeHandler = new SilverLayerEventHandler((s, a) =>
			{
				if (this.Closed != null)
					this.Closed(this, EventArgs.Empty);
			});
			this.AfterClose += closeHandler;
        }

		public sealed override FrameworkElement Content
		{
			get
			{
				return base.Content;
			}
			set
			{
				// Any replacement of the content after construction is rejected.
				throw new InvalidOperationException();
			}
		}
		/// <summary>
		/// Returns the element passed to the constructor, or null when it is not of type T.
		/// </summary>
		public T GetInnerContent<T>() where T : class
		{
			return this.content.Content as T;
		}

        public string Title
        {
            get { return this.content.WindowTitle; }
            set { this.content.WindowTitle = value; }
        }
        public bool CanMaximize
        {
            get { return this.content.CanMaximize; }
            set { this.content.CanMaximize = value; }
        }
        public bool CanResize
        {
            get { return this.content.CanResize; }
            set { this.content.CanResize = value; }
        }
        public bool CanMove
        {
            get { return this.content.CanMove; }
            set { this.content.CanMove = value; }
        }
        public bool CanClose
        {
            get { return this.content.CanClose; }
            set { this.content.CanClose = value; }
        }

        public static bool AreWindowsActive
        {
            // True when any SilverWindowBase is in the root visual tree.
            get { return Application.Current.RootVisual.GetVisualDescendants().OfType<SilverWindowBase>().Any(); }
        }

        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            // A non-null value is stored and then closes the window; null is only stored.
            set
            {
				dialogResult = value;
                if(dialogResult.HasValue)
					this.Close();
            }
        }
        /// <summary>
        /// With a value, closing goes through the DialogResult setter so the result is recorded
        /// first; with null, the window closes and the previous DialogResult is kept.
        /// </summary>
        public void Close(bool? dialogResult)
        {
			if(dialogResult.HasValue)
				this.DialogResult = dialogResult;
			else
				this.Close();
        }

		public event EventHandler Closed;

        public void FixTopLeftPosition()
        {
            this.content.FixTopLeftPosition();
        }
        public void ResetTopLeftPosition()
        {
            this.content.ResetTopLeftPosition();
        }
	}
}
