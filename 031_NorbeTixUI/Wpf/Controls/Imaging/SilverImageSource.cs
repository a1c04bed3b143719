using System;
using System.Windows.Media.Imaging;

namespace NorbeTix.UI.Controls.Imaging
{
    /// <summary>
    /// A source that a SilverImage loads its picture from: Load calls LoadSafe and raises
    /// ImageLoaded with the bitmap, or ImageLoadFailed with the error that LoadSafe threw.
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
                image = LoadSafe();
            }
            catch (Exception ex)
            {
                ImageLoadFailed?.Invoke(this, ex);
                return;
            }
            ImageLoaded?.Invoke(this, image);
        }

        protected abstract BitmapImage LoadSafe();
    }
}
