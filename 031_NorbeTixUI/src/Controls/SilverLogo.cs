/*
 * Displays a logo in the template's PART_LogoImage Image. It shows LogoImageSource when that is
 * set, and otherwise falls back to a bitmap loaded from the relative path in DefaultLogoSource.
 * Change callbacks on both dependency properties forward to instance methods. Those methods do
 * nothing until OnApplyTemplate has found the image part, and Initialize then resolves both
 * properties at once. Errors while building the fallback bitmap or assigning a source are
 * swallowed, which leaves the fallback or null in the image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls
{
    [TemplatePart(Name = PartLogoImageName, Type = typeof(Image))]
    public class SilverLogo : Control
    {
        #region private const string PartLogoImageName = PART_LogoImage;

        /// <summary>
        /// This must match the TemplatePart attribute and the element name in the control's
        /// template.
        /// </summary>
        private const string PartLogoImageName = "PART_LogoImage";

        #endregion

        #region private Image logoImage;

        private Image logoImage;

        #endregion

        #region private ImageSource defaultLogoSource;

        /// <summary>
        /// The cached fallback bitmap is rebuilt whenever DefaultLogoSource is read or changes
        /// after the template is applied. It is null when the path is unset or cannot form a Uri.
        /// </summary>
        private ImageSource defaultLogoSource;

        #endregion


        #region public string DefaultLogoSource

        public static readonly DependencyProperty DefaultLogoSourceProperty =
            DependencyProperty.Register("DefaultLogoSource", typeof (string), typeof (SilverLogo),
                                        new PropertyMetadata(null, OnDefaultLogoSourceChanged));

        #region static private void OnDefaultLogoSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        /// <summary>
        /// A change before the template is applied is dropped by SetLogoSource. Initialize reads
        /// the property again later, so the value is not lost.
        /// </summary>
        private static void OnDefaultLogoSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var logo = d as SilverLogo;
            if (logo != null)
                logo.SetLogoSource((string)e.NewValue);
        }

        #endregion

        public string DefaultLogoSource
        {
            get { return (string) GetValue(DefaultLogoSourceProperty); }
            set { SetValue(DefaultLogoSourceProperty, value); }
        }

        #endregion

        #region public ImageSource LogoImageSource

        public static readonly DependencyProperty LogoImageSourceProperty =
            DependencyProperty.Register("LogoImageSource", typeof (ImageSource), typeof (SilverLogo),
                                        new PropertyMetadata(null, OnLogoSourceChanged));

        #region static private void OnLogoSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        /// <summary>
        /// A null new value makes UpdateLogoSource fall back to the default logo.
        /// </summary>
        private static void OnLogoSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var logo = d as SilverLogo;
            if (logo != null)
            {
                logo.UpdateLogoSource((ImageSource) e.NewValue);
            }
        }

        #endregion

        public ImageSource LogoImageSource
        {
            get { return (ImageSource) GetValue(LogoImageSourceProperty); }
            set { SetValue(LogoImageSourceProperty, value); }
        }

        #endregion


        #region public SilverLogo()

        public SilverLogo()
        {
            ThemeManager.SetStyleKey(this, "SilverLogo");
        }

        #endregion


        #region public override void OnApplyTemplate()

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            logoImage = GetTemplateChild(PartLogoImageName) as Image;

            if (logoImage != null)
            {
                // Initialize dereferences logoImage, so it runs only when the template actually
                // contains the part.
                Initialize();
            }
            
        }

        #endregion

        #region private void Initialize()

        private void Initialize()
        {
            try
            {
                // If DefaultLogoSource is unset, new Uri(null, ...) throws ArgumentNullException.
                // That is caught, so the fallback becomes null.
                defaultLogoSource = new BitmapImage(new Uri(DefaultLogoSource, UriKind.Relative));
            }
            catch
            {
                defaultLogoSource = null;
            }

            // setLogo stays true when LogoImageSource is null or its assignment throws; in both
            // cases the fallback is shown.
            bool setLogo = true;
            if (LogoImageSource != null)
            {
                try
                {
                    logoImage.Source = LogoImageSource;
                    setLogo = false;
                }
                catch
                {
                }                
            }
            if (setLogo)
                logoImage.Source = defaultLogoSource;
        }

        #endregion

        #region private void UpdateLogoSource(ImageSource newLogoSource)

        /// <summary>
        /// A non-null source replaces the image. A null source, or one whose assignment throws,
        /// restores the cached fallback.
        /// </summary>
        private void UpdateLogoSource(ImageSource newLogoSource)
        {
            if (logoImage == null)
                return;

            bool doDefault = true;

            if (newLogoSource != null)
            {
                try
                {
                    logoImage.Source = newLogoSource;
                    doDefault = false;
                }
                catch
                {                    
                }                
            }

            if (doDefault) 
                logoImage.Source = defaultLogoSource;
        }

        #endregion

        #region private void SetLogoSource(string source)

        /// <summary>
        /// Rebuilds the fallback from the new path and shows it at once. It replaces whatever image
        /// is currently displayed, including one set through LogoImageSource.
        /// </summary>
        private void SetLogoSource(string source)
        {
            if (logoImage == null)
                return;

            try
            {
                defaultLogoSource = new BitmapImage(new Uri(source, UriKind.Relative));
            }
            catch
            {
                defaultLogoSource = null;
            }

            logoImage.Source = defaultLogoSource;
        }

        #endregion
    }
}
