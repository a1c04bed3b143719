/*
 * Holds one device's theme layout settings, such as portal size, menu size and folder tree
 * behaviour, for data contract and attribute-driven storage. Nine numeric context menu and grid
 * row values are not marked WritableValue. Each of them has a HasX flag, and the explicit
 * IWritable Read and Save move value and flag together, so a value counts as set only when its key
 * was stored. ThemeData.UpdateThemeDefaults relies on this pairing: it strips dots from a
 * ThemeDefault name, looks up the matching HasX flag by reflection and assigns the value only
 * while that flag is false.
 */
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Theme
{
    /// <summary>
    /// Implements IWritable explicitly, so Read and Save are reachable only through an IWritable
    /// reference.
    /// </summary>
    [DataContract]
    [Writable]
    public class ThemeDeviceProfile : IWritable
    {
        /// <summary>
        /// The size of the portal where the web form content will appear inside
        /// </summary>
        [DataMember]
        [WritableValue]
        public UISize PortalSize { get; set; }

        /// <summary>
        /// UsePortalSizeDefault and the other Use...Default booleans are stored through the
        /// attribute-marked path next to their setting; nothing in this class reads them.
        /// </summary>
        [DataMember]
        [WritableValue]
        public bool UsePortalSizeDefault { get; set; }

        [DataMember]
        [WritableValue]
        public bool ShowFolderTreeAtStartup { get; set; }

        [DataMember]
        [WritableValue]
        public bool UseShowFolderTreeAtStartupDefault { get; set; }

        [DataMember]
        [WritableValue]
        public string HeaderView { get; set; }

        [DataMember]
        [WritableValue]
        public string TreeView { get; set; }

        [DataMember]
        [WritableValue]
        public double MenuSize { get; set; }

        [DataMember]
        [WritableValue]
        public bool UseMenuSizeDefault { get; set; }

        [DataMember]
        [WritableValue]
        public bool ShowMenuOnHover { get; set; }

        [DataMember]
        [WritableValue]
        public bool UseShowMenuOnHoverDefault { get; set; }

        [DataMember]
        [WritableValue]
        public ThemeDefaultAction ShowFolderByDefault { get; set; }

        [DataMember]
        [WritableValue]
        public bool UseShowFolderByDefaultDefault { get; set; }

        /// <summary>
        /// IsRequired = false lets data contract deserialization accept input without this member,
        /// which leaves the value at 0; the matching Has flag tells an absent value from a stored
        /// 0.
        /// </summary>
        [DataMember(IsRequired = false)]
        public double ContextMenuItemMinHeight { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemMaxHeight { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemLabelScale { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemIconScale { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemIconTranslateX { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemIconTranslateY { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemArrowTranslateY { get; set; }

        [DataMember(IsRequired = false)]
        public double ContextMenuItemOpacity { get; set; }

        [DataMember(IsRequired = false)]
        public double GridRowMinHeight { get; set; }

        /// <summary>
        /// Flag names must be exactly Has plus the value name, because ThemeData builds "Has" +
        /// name and then looks up the value by that name among public properties. A ThemeDefault
        /// named ContextMenuItem.Opacity therefore reaches HasContextMenuItemOpacity and
        /// ContextMenuItemOpacity, and a pair whose names don't match is silently skipped.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemMinHeight { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemMaxHeight { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemLabelScale { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemIconScale { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemIconTranslateX { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemIconTranslateY { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemArrowTranslateY { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasContextMenuItemOpacity { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasGridRowMinHeight { get; set; }

        /// <summary>
        /// Reads only the nine flagged values. For each key present it stores the value and sets
        /// its flag, while absent keys leave both value and flag as they were rather than clearing
        /// them. For a stream holding only GridRowMinHeight = 24, GridRowMinHeight becomes 24 and
        /// HasGridRowMinHeight becomes true, and the other eight stay untouched.
        /// </summary>
        void IWritable.Read(ReadStream stream)
        {
            if (stream.ContainsValue("ContextMenuItemMinHeight"))
            {
                ContextMenuItemMinHeight = stream.GetValue<double>("ContextMenuItemMinHeight");
                HasContextMenuItemMinHeight = true;
            }
            if (stream.ContainsValue("ContextMenuItemMaxHeight"))
            {
                ContextMenuItemMaxHeight = stream.GetValue<double>("ContextMenuItemMaxHeight");
                HasContextMenuItemMaxHeight = true;
            }
            if (stream.ContainsValue("ContextMenuItemLabelScale"))
            {
                ContextMenuItemLabelScale = stream.GetValue<double>("ContextMenuItemLabelScale");
                HasContextMenuItemLabelScale = true;
            }
            if (stream.ContainsValue("ContextMenuItemIconScale"))
            {
                ContextMenuItemIconScale = stream.GetValue<double>("ContextMenuItemIconScale");
                HasContextMenuItemIconScale = true;
            }
            if (stream.ContainsValue("ContextMenuItemIconTranslateX"))
            {
                ContextMenuItemIconTranslateX = stream.GetValue<double>("ContextMenuItemIconTranslateX");
                HasContextMenuItemIconTranslateX = true;
            }
            if (stream.ContainsValue("ContextMenuItemIconTranslateY"))
            {
                ContextMenuItemIconTranslateY = stream.GetValue<double>("ContextMenuItemIconTranslateY");
                HasContextMenuItemIconTranslateY = true;
            }
            if (stream.ContainsValue("ContextMenuItemArrowTranslateY"))
            {
                ContextMenuItemArrowTranslateY = stream.GetValue<double>("ContextMenuItemArrowTranslateY");
                HasContextMenuItemArrowTranslateY = true;
            }
            if (stream.ContainsValue("ContextMenuItemOpacity"))
            {
                ContextMenuItemOpacity = stream.GetValue<double>("ContextMenuItemOpacity");
                HasContextMenuItemOpacity = true;
            }
            // A new flagged value needs a block here, a matching one in Save and both of its
            // properties declared above, or it will not survive a save and reload.
            if (stream.ContainsValue("GridRowMinHeight"))
            {
                GridRowMinHeight = stream.GetValue<double>("GridRowMinHeight");
                HasGridRowMinHeight = true;
            }
        }

        /// <summary>
        /// Only values whose flag is set are written, so unset values stay unset after a reload
        /// and theme defaults can still fill them in.
        /// </summary>
        void IWritable.Save(WriteStream stream)
        {
            if (HasContextMenuItemMinHeight)
                stream.Add("ContextMenuItemMinHeight", ContextMenuItemMinHeight);
            if (HasContextMenuItemMaxHeight)
                stream.Add("ContextMenuItemMaxHeight", ContextMenuItemMaxHeight);
            if (HasContextMenuItemLabelScale)
                stream.Add("ContextMenuItemLabelScale", ContextMenuItemLabelScale);
            if (HasContextMenuItemIconScale)
                stream.Add("ContextMenuItemIconScale", ContextMenuItemIconScale);
            if (HasContextMenuItemIconTranslateX)
                stream.Add("ContextMenuItemIconTranslateX", ContextMenuItemIconTranslateX);
            if (HasContextMenuItemIconTranslateY)
                stream.Add("ContextMenuItemIconTranslateY", ContextMenuItemIconTranslateY);
            if (HasContextMenuItemArrowTranslateY)
                stream.Add("ContextMenuItemArrowTranslateY", ContextMenuItemArrowTranslateY);
            if (HasContextMenuItemOpacity)
                stream.Add("ContextMenuItemOpacity", ContextMenuItemOpacity);
            // Keys are written with the same names Read looks up, so renaming one side alone drops
            // the value on the next load.
            if (HasGridRowMinHeight)
                stream.Add("GridRowMinHeight", GridRowMinHeight);
        }
    }
}
