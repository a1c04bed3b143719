/*
 * Serializable description of an action, whose data travels in short-named data members while
 * readable facade properties read and write those members directly. Flg packs several switches
 * into one string of characters, one per position, and each boolean facade reads one position and
 * treats a missing position as off. DisplayType both reads and rewrites position 2 of that string.
 * BuildActionReferenceId joins name, category, subcategory and a type name into one
 * colon-separated key. The extra types the data contract serializer may accept in place of this
 * class come from the DynamicKnownTypes instance, looked up by the class's full name.
 */
using TorveNor.Design.Properties;
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using Microsoft.CSharp;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using Newtonsoft.Json;
using TorveNor.Net;


namespace TorveNor.ServiceLayer.Actions
{
    [DataContract]
    [KnownType("GetKnownTypes")]
    public class ActionHeader
    {
        /// <summary>
        /// KnownType("GetKnownTypes") makes the data contract serializer call this static method
        /// for the types it may meet in place of ActionHeader; the list is looked up under
        /// typeof(ActionHeader).FullName.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            return DynamicKnownTypes.GetInstance().GetKnownTypes(typeof(ActionHeader).FullName);
        }

        #region Data members
        /// <summary>
        /// Only the short-named members marked [DataMember] are written by the data contract
        /// serializer; the facade properties further down carry no [DataMember] and just forward to
        /// them, so renaming a short member changes the wire format.
        /// </summary>
        [DataMember]
        [PropertyHidden(true)]
        public string Id { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string Tp { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string Nm { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string Ca { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string SCa { get; set; }

        /// <summary>
        /// Or backs Order and defaults to 0 when never set.
        /// </summary>
        [PropertyHidden(true)]
        [DataMember]
        public int Or { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string Fv { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public bool Tr { get; set; }

        // perform in the action
        [PropertyHidden(true)]
        [DataMember]
        public bool Pa { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string HT { get; set; }

        [PropertyHidden(true)]
        [DataMember]
        public string NTNM { get; set; }

        /// <summary>
        /// Characters:
        /// 0: Isgrid = "0" default
        /// 1: SingleAction = "0" default
        /// 2: DiplayBehavior = "0" default - 1 = primary 2 = secondary
        /// 3: IsViewElementPreviewAction = "0" default
        /// 4: IsGetTitleDescriptionAndFileAction = "0" default
        ///	5: IsGetFileAction
        ///	6: IsAddRootFolderWithBehavior
        /// 7: IsAddSubFolderWithBehavior
        /// 8: IsCreateElementAction
        /// </summary>
        [DataMember]
        [PropertyHidden(true)]
        public string Flg
        {
            get;
            set;
        }

        #endregion


        #region Facade Properties

        /// <summary>
        /// Each facade getter and setter forwards straight to one short member (ActionUniqueName to
        /// Id, Name to Nm and so on) with no conversion, so both names always hold the same value.
        /// </summary>
        public string ActionUniqueName
        {
            get { return Id; }
            set { Id = value; }
        }
        public string Name
        {
            get { return Nm; }
            set { Nm = value; }
        }

        public string Category
        {
            get { return Ca; }
            set { Ca = value; }
        }

        public string SubCategory
        {
            get { return SCa; }
            set { SCa = value; }
        }

        public int Order
        {
            get { return Or; }
            set { Or = value; }
        }

        public string FavoriteName
        {
            get { return Fv; }
            set { Fv = value; }
        }

        public bool Translate
        {
            get { return Tr; }
            set { Tr = value; }
        }

        public bool PortalActionSection
        {
            get { return Pa; }
            set { Pa = value; }
        }

        public string NonTranslatedName
        {
            get { return NTNM; }
            set { NTNM = value; }
        }

        public ActionDisplayType DisplayType
        {
            get
            {
                // Primary is the result whenever Flg is null or shorter than three characters.
                // Traced: Flg "001" gives Primary, "002" gives Secondary, "000" or "00x" gives
                // None, and "00" (too short) gives Primary.
                ActionDisplayType display = ActionDisplayType.Primary;
                if (Flg != null && Flg.Length > 2)
                {
                    display = Flg[2] == '1' ? ActionDisplayType.Primary : (Flg[2] == '2' ? ActionDisplayType.Secondary : ActionDisplayType.None);
                }
                return display;
            }
            set
            {
                // Writes position 2 of Flg back: '1' for Primary, '2' for Secondary and '0' for any
                // other type, which then reads back as None. A short Flg is padded with '0'.
                char[] flags = (Flg ?? string.Empty).PadRight(3, '0').ToCharArray();
                flags[2] = value == ActionDisplayType.Primary ? '1' : (value == ActionDisplayType.Secondary ? '2' : '0');
                Flg = new string(flags);
            }
        }

        public bool IsDefaultGridAction
        {
            // A non-empty string always has position 0, so only emptiness needs checking here; Flg
            // "1" gives true, null or "" gives false.
            get { return !string.IsNullOrEmpty(Flg) && Flg[0] == '1'; }
        }

        /// <summary>
        /// The flag getters from here on check the length before indexing, so a short string reads
        /// its missing positions as false: Flg "01" gives AllowSingleActions true but
        /// IsViewElementPreviewAction false.
        /// </summary>
        public bool AllowSingleActions
        {
            get { return Flg != null && Flg.Length > 1 && Flg[1] == '1'; }
        }

        public bool IsViewElementPreviewAction
        {
            get { return Flg != null && Flg.Length > 3 && Flg[3] == '1'; }
        }

        public bool IsGetTitleDescriptionAndFileAction
        {
            get { return Flg != null && Flg.Length > 4 && Flg[4] == '1'; }
        }

        public bool IsGetFileAction
        {
            get { return Flg != null && Flg.Length > 5 && Flg[5] == '1'; }
        }

        public bool IsAddRootFolderWithBehavior
        {
            get { return Flg != null && Flg.Length > 6 && Flg[6] == '1'; }
        }

        public bool IsAddSubFolderWithBehavior
        {
            get { return Flg != null && Flg.Length > 7 && Flg[7] == '1'; }
        }

        public bool IsCreateElementAction
        {
            get { return Flg != null && Flg.Length > 8 && Flg[8] == '1'; }
        }

        public bool IsFavorite
        {
            // Any non-null FavoriteName counts, including an empty string.
            get { return this.FavoriteName != null; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Uses this header's Name, Category and SubCategory together with the given type name.
        /// </summary>
        public string BuildActionReferenceId(string typeName)
        {
            return BuildActionReferenceId(typeName, this);
        }

        public static string BuildActionReferenceId(string peTypeName, ActionHeader action)
        {
            // Null Category or SubCategory is written as "none"; a null Name becomes empty through
            // String.Format. Example: Name "Edit", Category "Forms", SubCategory null, type "Flow"
            // gives "Edit:Forms:none:Flow".
            return String.Format("{0}:{1}:{2}:{3}", action.Name, action.Category ?? "none", action.SubCategory ?? "none", peTypeName);
        }

        #endregion
        /// <summary>
        /// CreateGalleryImage and CreateGalleryColor carry no [DataMember], so the data contract
        /// serializer does not write them.
        /// </summary>
        [PropertyHidden]
        public string CreateGalleryImage { get; set; }
        [PropertyHidden]
        public string CreateGalleryColor { get; set; }
        #region Facade Properties (for gallery/sys create)
        [PropertyHidden]
        public string CreateGalleryBehaviorIcon
        {
            // Strips the "behavior icons|" prefix when present and returns other values unchanged;
            // a null image yields "". Example: "behavior icons|gear.svg" reads as "gear.svg",
            // while "other.png" reads as "other.png".
            get => CreateGalleryImage?.Let(i => i.StartsWith("behavior icons|") ? i.Substring("behavior icons|".Length) : i) ?? "";
            // Adds the prefix and appends ".svg" only when the value has no dot: "gear" is stored
            // as "behavior icons|gear.svg", "gear.png" as "behavior icons|gear.png". A null value
            // throws when Contains is called.
            set => CreateGalleryImage = "behavior icons|" + value + (value.Contains(".") ? "" : ".svg");
        }
        
        #endregion
    }
}
