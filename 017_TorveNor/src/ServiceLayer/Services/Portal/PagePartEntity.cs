/*
 * Stores a page part as a folder entity whose display settings live in one serialized byte field.
 * The PagePartSettings property deserializes that field on first access and caches the object.
 * Editors then change the cached object, and BeforeSave serializes it back, so changes reach
 * settingsData only on save or when the property is assigned. GetActions edits the entity and its
 * settings together in one editor and stores the entity on completion.
 */
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using NorbeTix.UI.Utilities;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [ORMEntity()]
    [Exportable()]
    [Writable()]
    public class PagePartEntity : AbstractFolderEntity, IManualArchiveEntity
    {
        #region ORM Fields

        [ORMPrimaryKeyField()]
        [WritableValue]
        string id;
		
		[ORMField()]
        [WritableValue]
        byte[] settingsData;

        /// <summary>
        /// Cached settings object. It is not an ORM field, so a freshly loaded entity starts with
        /// it null.
        /// </summary>
        PagePartSettings pagePartSettings;

        #endregion

        #region Properties

        [EmptyStringRule]
        [PropertyClassification(0, "Page Part Name", new string[] { "Name" })]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [PropertyHidden]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        [ExcludeInDescription]
        [PropertyHidden]
        public PagePartSettings PagePartSettings
        {
            // Deserializes only while the cache is empty, so later changes to settingsData do not
            // refresh it. Null bytes, or a read that yields null, produce default settings. Those
            // defaults are not written to settingsData until BeforeSave or the setter runs.
            get
            {
                if (pagePartSettings == null && settingsData != null)
                {
                    pagePartSettings = WritableHelper.Read<PagePartSettings>(settingsData, ReferenceUpdatePolicy.Inherit);
                }
                if (pagePartSettings == null)
                {
                    pagePartSettings = new PagePartSettings();
                }
                return pagePartSettings;
            }
            set
            {
                // Updates the cache and the serialized bytes together, so settingsData matches
                // without waiting for a save.
                pagePartSettings = value;
                settingsData = WritableHelper.Write(value);
            }
        }

        #endregion

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            BlenderContextProvider context = new BlenderContextProvider();
            context.AddProvider(new ReflectionContextProvider(this));
            // Blending both providers lets one editor show the entity's name next to its settings.
            // The settings provider wraps the cached instance, so edits land where BeforeSave will
            // serialize them.
            context.AddProvider(new ReflectionContextProvider(this.PagePartSettings));
            return new BaseActionType[] { new EditProviderAction("Edit Page Part", context, EditComplete) { OkActionName = "SAVE", CancelActionName = null } };
        }

        /// <summary>
        /// Stores whenever the editor completes, without checking args.Result.
        /// </summary>
        private void EditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            Store();
        }

        /// <summary>
        /// Reserializes only when the settings were accessed or assigned; otherwise settingsData is
        /// saved as loaded.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            //DO NOT call "PagePartSettings.Write(...)" here. Removes the value key unnecessarily.
            if (this.pagePartSettings != null)
                this.settingsData = WritableHelper.Write(this.pagePartSettings);
        }
    }

    [Writable()]
    public class PagePartSettings
    {
        #region Settings Properties

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public bool HasTitleBar { get { return hasTitleBar; } set { hasTitleBar = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public bool HasTitleBarBackground { get { return hasTitleBarBackground; } set { hasTitleBarBackground = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public DesignerColor TitleBarBackground { get { return titleBarBackground; } set { titleBarBackground = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public DesignerColor TitleBarForeground { get { return titleBarForeground; } set { titleBarForeground = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public bool ShowSettings { get { return showSettings; } set { showSettings = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Title" })]
        [WritableValue()]
        public bool ShowCollapse { get { return showCollapse; } set { showCollapse = value; } }


        [PropertyClassification(new string[] { "Part Settings", "Border" })]
        [WritableValue()]
        public PagePartBorder BorderStyle { get { return borderStyle; } set { borderStyle = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Border" })]
        [WritableValue()]
        public int BorderWidth { get { return borderWidth; } set { borderWidth = value; } }

        [PropertyClassification(new string[] { "Part Settings", "Border" })]
        [WritableValue()]
        public DesignerColor BorderColor { get { return borderColor; } set { borderColor = value; } }


        #endregion

        #region Fields
        private bool hasTitleBar;
        private bool hasTitleBarBackground;
        private DesignerColor titleBarBackground;
        private DesignerColor titleBarForeground;
        private bool showSettings;
        private bool showCollapse;
        private PagePartBorder borderStyle;
        /// <summary>
        /// Border width starts at 2; every other setting starts at its type default, such as false
        /// for the flags.
        /// </summary>
        private int borderWidth = 2;
        private DesignerColor borderColor;
        #endregion
    }
}
