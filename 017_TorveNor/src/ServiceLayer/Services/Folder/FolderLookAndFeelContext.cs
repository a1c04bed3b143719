/*
 * Wraps a folder to expose its look-and-feel settings (color, thumbnail, icon and the
 * hide-create-other-actions flag) as serializable, classified properties for a property editor,
 * and turns the edited values back into a LookAndFeel through CreateLookAndFeel. The
 * single-argument constructor seeds Icon from the folder's behavior. The LookAndFeel constructor
 * runs that first and then overwrites all four settings from the stored values, so a null stored
 * Icon replaces the behavior's icon.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    public class FolderLookAndFeelContext
    {
        private const string Category = "Look and Feel";
        private readonly Folder folder;
        
        public FolderLookAndFeelContext(Folder folder)
        {
            folder.AssertArgument("folder");
            this.folder = folder;
            // The null-conditional call leaves Icon null when the folder has no behavior.
            this.Icon = this.folder.GetFolderBehavior()?.GetIcon();
        }
                
        public FolderLookAndFeelContext(LookAndFeel lookAndFeel, Folder folder) : this(folder)
        {            
            Color = lookAndFeel.Color;
            Icon = lookAndFeel.Icon;
            Thumbnail = lookAndFeel.Thumbnail;
            HideCreateOtherActions = lookAndFeel.HideCreateOtherActions;
        }                
        
        [DataMember]
        [ColorPickerEditor()]
        [PropertyClassification(0, "Color", Category)]
        public string Color { get; set; }
        
        [DataMember]
        [PropertyClassification(1, "Thumbnail", Category)]
        public ImageInfo Thumbnail { get; set; }
        
        [DataMember]
        [PropertyClassification(2, "Icon", Category)]
        public ImageInfo Icon { get; set; }
        
        [DataMember]
        [PropertyClassification(4, "Hide Create Other Actions", Category, "Actions")]
        [PropertyHiddenByValue("ShowDesignPatternSettings", true)]
        public bool HideCreateOtherActions { get; set; }
        
        /// <summary>
        /// Read from the wrapped folder on every access; without DataMember it is not serialized
        /// with the other settings.
        /// </summary>
        [PropertyHidden]
        public bool ShowDesignPatternSettings => folder.HasAnyDefaultPattern();

        /// <summary>
        /// The folder id comes from the caller, not from the wrapped folder.
        /// </summary>
        internal LookAndFeel CreateLookAndFeel(string folderId)
        {
            return new LookAndFeel(folderId, Color, Thumbnail, Icon){HideCreateOtherActions = this.HideCreateOtherActions};                    
        }
    }
}
