/*
 * Holds the display settings shared by the catalog item edit models and raises PropertyChanged
 * from each setter so bound editors refresh. Subclasses call OnPropertyChanged for their own
 * properties.
 */
namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    using System.ComponentModel;
    using NorbeTix.UI.Utilities;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer.Services.Image;

    /// <summary>
    /// Base of the catalog item edit models: how the item is shown (color, image, on mobile) and
    /// the change notification the editors bind to.
    /// </summary>
    public abstract class AbstractEditCatalogItemData : INotifyPropertyChanged
    {
        private DesignerColor color;
        private bool showOnMobile;
        private ImageInfo image;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Positions 5 to 7 follow the 0 to 4 that the subclasses use in the same category.
        /// </summary>
        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Color", 5)]
        public DesignerColor Color
        {
            get { return this.color; }
            set
            {
                // Every set raises the event, even when the value is unchanged.
                this.color = value;
                OnPropertyChanged("Color");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Show On Mobile", 6)]
        public bool ShowOnMobile
        {
            get { return this.showOnMobile; }
            set
            {
                this.showOnMobile = value;
                OnPropertyChanged("ShowOnMobile");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Image", 7)]
        public ImageInfo Image
        {
            get { return this.image; }
            set
            {
                this.image = value;
                OnPropertyChanged("Image");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot make the call hit null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
