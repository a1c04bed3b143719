// The source that SilverImage loads its picture from (UrlImageSource is one), written from its callers
using System;
using System.Windows.Media.Imaging;

namespace NorbeTix.UI.Controls.Imaging
{
	/// <summary>
	/// A picture to load: Load reads it through LoadSafe and raises ImageLoaded with it, or
	/// ImageLoadFailed when LoadSafe throws or gives no picture.
	/// </summary>
	public abstract class SilverImageSource
	{
		public event Action<SilverImageSource, BitmapImage> ImageLoaded;
		public event Action<SilverImageSource, Exception> ImageLoadFailed;

		public void Load()
		{
			BitmapImage image;
			try
			{
				image = this.LoadSafe();
				if (image == null)
					throw new InvalidOperationException("Image could not be loaded from the specified source.");
			}
			catch (Exception error)
			{
				if (this.ImageLoadFailed != null)
					this.ImageLoadFailed(this, error);
				return;
			}

			if (this.ImageLoaded != null)
				this.ImageLoaded(this, image);
		}

		protected abstract BitmapImage LoadSafe();
	}
}
