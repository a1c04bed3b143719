/*
 * Bindable edit model for two settings of a declared interface: whether it is the default for its
 * parent folder, and its image. It is filled from the interface when built, edited through
 * property notifications, and read back by the properties provider after a save. When no explicit
 * image is set, the Image getter falls back to a default image chosen by the folder-default flag.
 * HasImage tells the caller whether the shown image was set explicitly or came from that fallback.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Services.Image;


namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    [DataContract]
    [ValidationRules]
    public class DesignPatternEditProperties : INotifyPropertyChanged
    {
        public DesignPatternEditProperties()
        {
        }

        public DesignPatternEditProperties(DeclaredInterface designPattern)
        {
            this.isDefaultForParentFolder = designPattern.IsDefaultForParentFolder;
            // Only an explicit image is copied, so a pattern without one keeps the default
            // fallback in the getter instead of storing a default image.
            this.image = designPattern.HasImage() == true ? designPattern.Image : null;
        }

        /// <summary>
        /// True only for an explicitly set image; the Image getter never returns null and cannot
        /// show the difference.
        /// </summary>
        internal bool HasImage()
        {
            return image != null;
        }

        #region properties

        [PropertyClassification(10, "Default for Folder", "[nocategory]")]
        public bool IsDefaultForParentFolder
        {
            get
            {
                return isDefaultForParentFolder;
            }
            set
            {
                if (isDefaultForParentFolder != value)
                {
                    isDefaultForParentFolder = value;
                    OnPropertyChanged();

                    // Image is raised too, because with no explicit image its getter result
                    // depends on this flag, so bound views would otherwise keep the old default.
                    OnPropertyChanged("Image");
                }
            }
        }

        [DataMember]
        [PropertyClassification(20, "Image", "[nocategory]")]
        public ImageInfo Image
        {
            get
            {
                return image ?? DeclaredInterface.GetDefaultImage(isDefaultForParentFolder);
            }
            set
            {
                // The comparison is by reference unless ImageInfo overrides equality, so an equal
                // but separate instance still raises the event.
                if(image != value)
                {
                    image = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        #region fields
        private ImageInfo image;
        private bool isDefaultForParentFolder;
        #endregion
        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }
}
