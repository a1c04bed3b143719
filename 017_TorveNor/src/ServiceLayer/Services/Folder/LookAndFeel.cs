/*
 * Holds a folder's visual customization as a stored entity: a color, a thumbnail and an icon
 * image, and a HideCreateOtherActions flag. It also provides helpers to find that entity for a
 * folder, build the action that edits it, and move older settings off designer folder extensions.
 * The two images are kept as serialized byte arrays and deserialized on every property read. If an
 * image blob is absent or unreadable, the read returns an empty ImageInfo instead of throwing.
 * GetForFolder is the one lookup shared by the edit action, the existence check and the
 * conversion. On save, the edit action updates the entity it finds rather than storing a second
 * one.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [Writable]
    [ORMEntity]
    public class LookAndFeel : AbstractFolderEntity, ISystemFolderEntity, IConditionalExportable
    {
        /// <summary>
        /// Primary key. The main constructor builds it from the folder id and a new GUID.
        /// </summary>
        [WritableValue, ORMPrimaryKeyField]
        private String id;

        [ORMField, WritableValue]
        private String color;
        
        [ORMField, WritableValue]
        private byte[] thumbData;

        [ORMField, WritableValue]
        private byte[] iconData;

        [ORMField, WritableValue]
        private bool hideCreateOtherActions;

        /// <summary>
        /// Leaves every field unset, including id, which stays null until assigned through Id.
        /// </summary>
        public LookAndFeel(){  }

        public LookAndFeel(string folderId, string color, ImageInfo thumb, ImageInfo icon)
        {
            EntityFolderID = folderId;
            // Gives each constructed instance its own key, for example "F1_" followed by a fresh
            // GUID for folder F1, even when the folder already has an entity.
            this.id = EntityFolderID + "_" + Guid.NewGuid().ToString();
            this.Color = color;
            this.Thumbnail = thumb;
            this.Icon = icon;
            // New entities are always hidden and carry the fixed name "Look and Feel".
            Hidden = true;
            EntityName = "Look and Feel";
        }

        #region Get/Set

        public String Id
        {
            get { return id; }
            set { this.id = value; }
        }

        public String Color
        {
            get { return color; }
            set { color = value; }
        }

        /// <summary>
        /// Each read deserializes thumbData again, so changing the returned ImageInfo does not
        /// change the stored bytes until it is assigned back.
        /// </summary>
        public ImageInfo Thumbnail 
        { 
            get
            {
                if (thumbData == null)
                {
                    return new ImageInfo();
                }
                try
                {
                    return ObjectGraphSerializer.Deserialize<ImageInfo>(thumbData, DataGraph.ReferenceUpdatePolicy.Inherit);
                }
                catch
                {
                    // Any deserialization failure is swallowed here, so corrupt data looks the
                    // same as an unset thumbnail.
                    return new ImageInfo();
                }
            }
            set 
            {
                // Assigning null clears the bytes. The getter then returns an empty ImageInfo,
                // never null.
                thumbData = value != null ? ObjectGraphSerializer.Serialize(value) : null;
            }
        }

        /// <summary>
        /// Same pattern as Thumbnail, applied to iconData.
        /// </summary>
        public ImageInfo Icon
        { 
            get
            {
                if (iconData == null)
                {
                    return new ImageInfo();
                }
                try
                {
                    return ObjectGraphSerializer.Deserialize<ImageInfo>(iconData, DataGraph.ReferenceUpdatePolicy.Inherit);
                }
                catch
                {
                    return new ImageInfo();
                }
            }
            set 
            {
                iconData = value != null ? ObjectGraphSerializer.Serialize(value) : null;
            }
        }

        public bool HideCreateOtherActions
        {
            get
            {
                return hideCreateOtherActions;
            }
            set
            {
                hideCreateOtherActions = value;
            }
        }

        #endregion

        /// <summary>
        /// Always false, so this entity is never included in conditional exports.
        /// </summary>
        public bool IsExportable()
        {
            return false;
        }
        
        /// <summary>
        /// After the base save, fetches the owning folder and clears the sub-folder cache under
        /// that folder's own EntityFolderID. Nothing is cleared if the folder is not found or has
        /// no EntityFolderID.
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
            var folder = TorveNor.Utilities.FolderUtilities.Fetch(EntityFolderID, false, false);
            if (folder != null && !String.IsNullOrEmpty(folder.EntityFolderID))
            {
                FolderService.ClearSubFoldersCache(folder.EntityFolderID);
            }
        }
        /// <summary>
        /// HideCreateOtherActions is not checked here, so an entity that only sets that flag still
        /// counts as empty.
        /// </summary>
        internal bool IsEmpty()
        {
            return String.IsNullOrEmpty(Color) && ArrayUtilities.IsEmpty(iconData) && ArrayUtilities.IsEmpty(thumbData);
        }
    }

    public class LookAndFeelHelper
    {
        static Log log = new Log(typeof(LookAndFeelHelper));

        /// <summary>
        /// Filters the LookAndFeel cache by folder id, passing folderId to FindAll as well. Returns
        /// null when the folder has none.
        /// </summary>
        public static LookAndFeel GetForFolder(string folderId)
        {
            LookAndFeel [] allForFolder = EntityCache<LookAndFeel>.GetCache().FindAll((LookAndFeel feel) => { return feel.EntityFolderID == folderId; }, folderId);
            if (allForFolder.Length > 1)
            {
                log.Warn("Folder with Id: '" + folderId + "' has more than one LookAndFeel entity");
            }
            // When duplicates exist, the last one in FindAll's result order wins.
            return allForFolder.LastOrDefault();
        }

        internal static bool ExistsInFolder(string folderId)
        {
            var lookAndFeel = GetForFolder(folderId);
            return lookAndFeel != null;
        }

        /// <summary>
        /// Depends only on whether the current user's account is an administrator, not on any
        /// folder.
        /// </summary>
        public static bool IsUserAllowedToEdit()
        {
            return  UserContextHolder.GetCurrent().GetAccount().IsAdministrator();
        }

        /// <summary>
        /// Gets the action that edits the look and feel of a folder
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static TorveNor.ServiceLayer.Actions.Common.EditObjectAction GetEditAction(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            // Default context built from the folder alone. It is kept only when the folder has
            // neither an entity nor a designer extension.
            FolderLookAndFeelContext context = new FolderLookAndFeelContext(folder);
            LookAndFeel lookAndFeel = GetForFolder(folder.FolderID);
            if (lookAndFeel != null)
            {
                context = new FolderLookAndFeelContext(lookAndFeel, folder);
            }
            else
            {
                // Fallback that seeds an unsaved LookAndFeel from the designer extension. It is
                // not stored until the save delegate runs.
                var extensionData = folder.ExtensionData as DesignerFolderExtension;
                if (extensionData != null)
                {
                    context = new FolderLookAndFeelContext(new LookAndFeel(folder.FolderID, extensionData.Color, extensionData.Thumbnail, extensionData.Icon), folder);
                }
            }
            // Runs on save. It looks up the folder's entity again at that moment instead of using
            // the one captured when the action was built.
            var setValueDelegate = new TorveNor.ServiceLayer.Actions.Common.SetValueDelegate((user, obj) =>
            {
                FolderLookAndFeelContext ctx = obj as FolderLookAndFeelContext;
                if (ctx != null)
                {
                    LookAndFeel lf = ctx.CreateLookAndFeel(folder.FolderID);
                    LookAndFeel current = GetForFolder(folder.FolderID);
                    if (current != null)
                    {
                        // Copying the values onto the existing entity keeps its id, so saving
                        // repeatedly does not add entities for the folder.
                        current.Color = lf.Color;
                        current.Thumbnail = lf.Thumbnail;
                        current.Icon = lf.Icon;
                        current.HideCreateOtherActions = lf.HideCreateOtherActions;
                        current.Store();
                    }
                    else
                    {
                        // No entity exists yet, so the one built from the context is stored with
                        // its new id.
                        lf.Store();
                    }
                }
                return;
            });
            return new TorveNor.ServiceLayer.Actions.Common.EditObjectAction(typeof(FolderLookAndFeelContext), "Set Look and Feel", "Set customization settings on the folder", "Manage", "Set Look and Feel", context, setValueDelegate)
            {
                OkActionName = "SAVE",
                CancelActionName = null
            };
        }

        //Moves look and feel settings stored on designer folder extensions into their own entities when upgrading from an older version
        internal static void ConvertFromDesignerFolderExtension()
        {
            // The conversion runs only when the upgrade-from code version is at most 41344.
            if (ZenriVia.UPGRADE_FROM_CODE_VERSION <= 41344)
            {
                ORM<TorveNor.ServiceLayer.Services.Folder.Folder> orm = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
                // Selects folders whose behavior type and extension type match
                // DesignerProjectFolder and DesignerFolderExtension, compared by full type name.
                TorveNor.ServiceLayer.Services.Folder.Folder[] foldersWithDesignerFolderExtensions = orm.Fetch(
                    new WhereCondition[]
                    {
                        new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(DesignerProjectFolder).FullName),
                        new FieldWhereCondition("extension_id_type", QueryMatchType.Equals, typeof(DesignerFolderExtension).FullName)
                    }, false, false);
                if (foldersWithDesignerFolderExtensions != null)
                {
                    for (int i = 0; i < foldersWithDesignerFolderExtensions.Length; i++)
                    {
                        // Skips folders for which GetForFolder already finds an entity.
                        if (GetForFolder(foldersWithDesignerFolderExtensions[i].FolderID) == null)
                        {
                            var extensionData = foldersWithDesignerFolderExtensions[i].ExtensionData as DesignerFolderExtension;
                            if (extensionData != null)
                            {
                                LookAndFeel lf = new LookAndFeel(foldersWithDesignerFolderExtensions[i].FolderID, extensionData.Color, extensionData.Thumbnail, extensionData.Icon);
                                lf.Store();
                            }
                        }
                    }
                }
            }
        }
    }
}
