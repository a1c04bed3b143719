/*
 * Persists a theme as a folder entity whose ThemeData object graph is stored as one serialized
 * byte column. AfterRead deserializes it, applies defaults and stamps it with the modified date,
 * and BeforeSave serializes it back. For permitted users, GetActions offers editing plus an XML
 * download and an XML upload. Both use DataContractSerializer on ThemeData, so a downloaded file
 * can be loaded again. Uploads are saved through ThemeService under this entity's ThemeDataID.
 */
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using System.IO;
using System.Xml;

namespace TorveNor.ServiceLayer.Services.Theme
{
    [ORMEntity("theme_entity", OldName = "entity_theme_entity")]
    [DataContract]
    [Writable]
    [Exportable]
    public class ThemeEntity : AbstractFolderEntity, IExportable
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string themeDataID;
        [ORMField]
        [WritableValue]
        private byte[] data;
        private ThemeData themeData;

        [DataMember]
        [PropertyHidden]
        public string ThemeDataID
        {
            get { return themeDataID; }
            set { themeDataID = value; }
        }

        [DataMember]
        public string ThemeName
        {
            get { return EntityName; }
            set { EntityName = value; }
        }

        [DataMember]
        public ThemeData ThemeData
        {
            // Deserializes lazily on first access when bytes exist. With null or empty data, it
            // returns null until a value is set.
            get
            {
                if (themeData == null && ArrayUtilities.IsNotEmpty(data))
                {
                    themeData = (ThemeData)ObjectGraphSerializer.Deserialize(data);
                }
                return themeData;
            }
            set
            {
                themeData = value;
            }
        }

        public override void AfterRead()
        {
            // Each read replaces any cached object with a fresh deserialization, so
            // UpdateThemeDefaults and the timestamp apply to the stored state.
            if (data != null)
                this.ThemeData = (ThemeData)ObjectGraphSerializer.Deserialize(data);

            if (this.ThemeData != null)
            {
                this.ThemeData.UpdateThemeDefaults();
                this.ThemeData.Timestamp = ModifiedDate;
            }
            base.AfterRead();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // When ThemeData is null, the previous bytes in data are kept rather than cleared.
            if (this.ThemeData != null)
            {
                data = ObjectGraphSerializer.Serialize(this.ThemeData);
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            Account account = userContext.GetAccount();
            // Portal administrators and accounts with edit permission on the folder get all three
            // actions; everyone else gets an empty array.
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null || FolderPermissionHelper.VerifyAccountPermission(this.EntityFolderID, account, FolderPermission.CanEdit))
            {
                actions.Add(new EditThemeAction(ThemeName));
                actions.Add(new DownloadFileAction("Download Theme Data As XML", null, "Manage", new InvokeServiceMethodWithReturn<FileData>(this.GetThemeData), new FileInfoData("Theme.xml")));
                GetFileAction loadDataAction = new GetFileAction("Load Theme Data From XML", null, "Manage", new InvokeServiceParamMethod<FileData>(this.UploadData), "Theme Data", "File", true, null) { OkActionName = "LOAD THEME DATA", CancelActionName = null };
                actions.Add(loadDataAction);
            }
            return actions.ToArray();
        }

        /// <summary>
        /// The upload is stored through ThemeService and does not set this entity's ThemeData. The
        /// file must be XML that DataContractSerializer can read as ThemeData, as GetThemeData
        /// produces, or ReadObject throws.
        /// </summary>
        private void UploadData(AbstractUserContext usercontext, string entityid, FileData answer)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(ThemeData));
            ThemeData themeData = (ThemeData)serializer.ReadObject(new MemoryStream(answer.Contents));
            ThemeService.Instance.SaveThemeData(usercontext, themeData, this.ThemeDataID);
        }

        private FileData GetThemeData(AbstractUserContext userContext, string entityId)
        {
            DataContractSerializer serializer = new DataContractSerializer(typeof(ThemeData));

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            using (var ms = new MemoryStream())
            {
                XmlWriter xmlWriter = XmlWriter.Create(ms, settings);
                serializer.WriteObject(xmlWriter, ThemeData);
                // Flush moves the writer's buffered XML into the memory stream, which is needed
                // before ToArray. The file is named after the theme, so a theme "Dark" downloads
                // as "Dark.xml".
                xmlWriter.Flush();
                return new FileData(this.ThemeName + ".xml", ms.ToArray());
            }
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // no dependant entities
            return new IORMEntity[] { };
        }
    }
}
