/*
 * Abstract base for controls that show ContentElement in a SilverDropDownLayer positioned against
 * RootElement. The constructor sets default offsets and alignment and then calls
 * InitializeContent, where derived classes override those defaults. Each OpenDropDown builds a new
 * layer, and that layer's AfterShow and AfterClose callbacks set shown and switch between the
 * DropDownOpened and DropDownClosed visual states.
 */
using System.Windows;
using System.Windows.Controls;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Controls
{
    [TemplateVisualState(Name="DropDownClosed", GroupName="DropDownStates")]
    [TemplateVisualState(Name="DropDownOpened", GroupName="DropDownStates")]
	public abstract class SilverDropDown : ContentControl, IClosable
	{
		protected SilverDropDownLayer layer;

		protected bool shown;

		protected abstract FrameworkElement ContentElement { get; }
		protected abstract FrameworkElement RootElement { get; }
        protected bool autoClose;

        protected double offsetLeft;
        protected double offsetTop;
        protected double offsetRight;
        protected double offsetBottom;
        protected HorizontalAlignment horizontalAlignment;
        protected VerticalAlignment verticalAlignment;
        protected bool makeSameWidth;
        protected bool makeSameHeight;


		public SilverDropDown()
		{
            verticalAlignment = VerticalAlignment.Top;
            horizontalAlignment = HorizontalAlignment.Left;
            offsetLeft = offsetBottom = 0;
            offsetTop = offsetRight = double.NaN;
            makeSameWidth = makeSameHeight = false;
            autoClose = true;
			// Called last, so values set by an override replace the defaults above. It runs before
			// the body of any derived constructor.
			InitializeContent();
		}

		protected virtual void InitializeContent()
		{
		}

		protected virtual void OpenDropDown()
		{
			// A new layer is created for each opening. The offset and alignment fields are read at
			// this point, so changes made just before opening take effect.
			layer = new SilverDropDownLayer();
            layer.AutoClose = autoClose;
			layer.Content = ContentElement;
			layer.AfterShow += OnAfterShowLayer;
			layer.AfterClose += OnAfterCloseLayer;
            layer.Show(RootElement, offsetLeft, offsetTop, offsetRight, offsetBottom, makeSameWidth, makeSameHeight, horizontalAlignment,verticalAlignment);
		}

		protected virtual void OnAfterShowLayer(object sender, SilverLayerEventArgs args)
		{
			// shown becomes true only once the layer reports that it is displayed, not when
			// OpenDropDown is called.
			shown = true;

            VisualStateManager.GoToState(this, "DropDownOpened", true);
		}

		protected virtual void OnAfterCloseLayer(object sender, SilverLayerEventArgs args)
		{
			// Detaching the content lets the same element be placed into the next layer, since an
			// element can have only one parent.
			args.Layer.Content = null;
			shown = false;

            VisualStateManager.GoToState(this, "DropDownClosed", true);
                        
            OnDropDownClosed();
		}

		protected void CloseDropDown()
		{
			// Does nothing before the first opening.
			if (layer != null)
			{
				layer.Close();
			}
		}

		protected virtual void OnDropDownClosed()
		{
		}

        #region IClosable Members

        void IClosable.Close()
        {
            CloseDropDown();
        }

        #endregion
	}
}
