using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using TorveNor.ServiceLayer.Services.Image;

namespace NorbeTix.UI.Controls.Imaging
{
	/// <summary>
	/// Image control that shows a picture loaded through a SilverImageSource or an ImageInfo, and
	/// raises PropertyChanged when ImageStretch changes. Loading and failure both leave the image
	/// empty.
	/// </summary>
	public sealed class SilverImage : System.Windows.Controls.ContentControl, System.ComponentModel.INotifyPropertyChanged
	{
		public static System.Windows.DependencyProperty ImageStretchProperty = System.Windows.DependencyProperty.Register(
			"ImageStretch",
			typeof(System.Windows.Media.Stretch),
			typeof(SilverImage),
			new System.Windows.PropertyMetadata(System.Windows.Media.Stretch.UniformToFill, new System.Windows.PropertyChangedCallback(SilverImage.OnImageStretchChanged)));

		private static void OnImageStretchChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs args)
		{
			if (sender is NorbeTix.UI.Controls.Imaging.SilverImage)
				((NorbeTix.UI.Controls.Imaging.SilverImage)sender).OnPropertyChanged("ImageStretch");
		}
		public System.Windows.Media.Stretch ImageStretch
		{
			get { return (System.Windows.Media.Stretch)GetValue(ImageStretchProperty); }
			set { SetValue(ImageStretchProperty, value); }
		}

		private System.Windows.Controls.Image image;
		private NorbeTix.UI.Controls.Imaging.SilverImageSource currentSource;

		public SilverImage()
		{
			image = null;
			currentSource = null;

			System.Windows.Controls.Image newImage = new System.Windows.Controls.Image();
			newImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			newImage.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			// The inner Image takes its Stretch from ImageStretch through a binding on this
			// control, so changing the dependency property restretches the picture.
			newImage.SetBinding(System.Windows.Controls.Image.StretchProperty, new System.Windows.Data.Binding("ImageStretch") { Source = this });

			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
			this.VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch;
			this.Content = (object)(image = newImage);
		}

		/// <summary>
		/// Throws if source is null, because handlers are attached to it before Load runs. The
		/// previous source is detached first, so its late results are ignored.
		/// </summary>
		public void LoadImage(NorbeTix.UI.Controls.Imaging.SilverImageSource source)
		{
			if (currentSource != null)
				ClearCurrentSource();

			currentSource = source;
			currentSource.ImageLoaded += OnSilverImageLoaded;
			currentSource.ImageLoadFailed += OnSilverImageLoadFailed;
			// Clears the shown picture before Load, which may raise ImageLoaded right away.
			DisplayLoadingImage();
			currentSource.Load();
		}

		/// <summary>
		/// Detaches any pending source so its late completion cannot overwrite the picture set
		/// here.
		/// </summary>
		public void LoadImage(TorveNor.ServiceLayer.Services.Image.ImageInfo image)
		{
			if (currentSource != null)
				ClearCurrentSource();
			NorbeTix.UI.ImageExtenders.SetSource(this.image, image);
		}

		private void ClearCurrentSource()
		{
			currentSource.ImageLoaded -= OnSilverImageLoaded;
			currentSource.ImageLoadFailed -= OnSilverImageLoadFailed;
			currentSource = null;
		}

		private void OnSilverImageLoadFailed(NorbeTix.UI.Controls.Imaging.SilverImageSource sender, Exception error)
		{
			// Ignores failures from a source that has already been replaced or cleared.
			if (currentSource != sender)
				return;
			ClearCurrentSource();
			DisplayFailImage();
		}

		/// <summary>
		/// Unlike the failure handler, this has no sender check and calls ClearCurrentSource
		/// directly. So it assumes the sender is still currentSource, and throws if currentSource
		/// is already null.
		/// </summary>
		private void OnSilverImageLoaded(NorbeTix.UI.Controls.Imaging.SilverImageSource sender, System.Windows.Media.Imaging.BitmapImage source)
		{
			ClearCurrentSource();
			if (source != null)
			{
				// The bitmap may still fail or open after being assigned. These handlers detach
				// themselves on either outcome so the control does not stay attached to the
				// bitmap.
				source.DownloadFailed += OnSourceImageFailed;
				source.DownloadCompleted += OnSourceImageOpened;
			}
			image.Source = (System.Windows.Media.ImageSource)source;
		}
		private void OnSourceImageFailed(object sender, System.Windows.Media.ExceptionEventArgs e)
		{
			ClearImageSource(sender);
			DisplayFailImage();
		}

		private void OnSourceImageOpened(object sender, EventArgs e)
		{
			ClearImageSource(sender);
		}

		/// <summary>
		/// Only BitmapImage senders carry the handlers, and other types are ignored.
		/// </summary>
		private void ClearImageSource(object source)
		{
			if (source is System.Windows.Media.Imaging.BitmapImage)
			{
				System.Windows.Media.Imaging.BitmapImage image = (System.Windows.Media.Imaging.BitmapImage)source;
				image.DownloadFailed -= OnSourceImageFailed;
				image.DownloadCompleted -= OnSourceImageOpened;
			}
		}

		private void DisplayLoadingImage()
		{
			image.Source = (System.Windows.Media.ImageSource)null;
		}

		private void DisplayFailImage()
		{
			image.Source = (System.Windows.Media.ImageSource)null;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if ((PropertyChanged != null))
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	public sealed class UrlImageSource : SilverImageSource
	{
		private string url;

		public UrlImageSource(string url)
		{
			if (String.IsNullOrWhiteSpace(url))
				throw new ArgumentNullException("url");
			this.url = url;
		}

        /// <summary>
        /// Builds the proxy address from the plug-in's own address. Everything from the last
        /// "SilverBin" on is cut off, so a host at ".../app/SilverBin/x.xap" gives
        /// ".../app/ImageProxy.ashx?image=&lt;encoded url&gt;". Without "SilverBin" the suffix is
        /// appended to the full host address.
        /// </summary>
        protected override System.Windows.Media.Imaging.BitmapImage LoadSafe()
		{
            Uri currentSource = System.Windows.Interop.BrowserInteropHelper.Source;
            string imageProxyPath = currentSource.ToString();
            if (imageProxyPath.Contains("SilverBin"))
                imageProxyPath = imageProxyPath.Substring(0, imageProxyPath.LastIndexOf("SilverBin"));
            // The url is URL-encoded so its own query characters stay inside the image parameter.
            imageProxyPath += "ImageProxy.ashx?image=" + System.Windows.Browser.HttpUtility.UrlEncode(url);
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage(new Uri(imageProxyPath, UriKind.RelativeOrAbsolute));
            return image;
        }
	}
}
