/*
 * Stores a CMS page template as a folder entity whose PageTemplateData object is kept as
 * serialized bytes in the page_template table. BeforeSave serializes PageData into
 * PageTemplateData and AfterRead deserializes it back, while the PageData getter also deserializes
 * on demand when nothing is cached. Accounts that can administrate the template's folder get
 * actions to rename it, edit its NVelocity content as HTML and download it as an .htm file. Its
 * IImportOrder members put templates ahead of folders and other entities on import and order
 * templates by name.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using System.Text;

namespace TorveNor.ServiceLayer.Services.CMS.Templates
{
    [Writable]
    [RestrictEntityFolder("System-CMS-Templates")]
    [Exportable]
    [ORMEntity("page_template", OldName="entity_page_template")]
    public class PageTemplate : AbstractFolderEntity, IImportOrder
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        public string PageTemplateId { get; set; }

        [WritableValue]
        [ORMField]
        public byte[] PageTemplateData { get; set; }

        /// <summary>
        /// The deserialized object is cached, so later changes to the PageTemplateData bytes are
        /// not seen until AfterRead reassigns it. The setter rejects null, so assignment cannot
        /// clear the cache.
        /// </summary>
        [ExcludeInDescription]
        public PageTemplateData PageData
        {
            get
            {
                if (pageData == null && this.PageTemplateData != null)
                {
                    pageData = (PageTemplateData)ObjectGraphSerializer.Deserialize(this.PageTemplateData);
                }
                return pageData;
            }
            set
            {
                if (value == null)
                    throw new ArgumentException("PageData cannot be null", "value");
                pageData = value;
            }
        }

        [WritableValue]
        private PageTemplateData pageData;

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actionList = new List<BaseActionType>();

            // Without CanAdministrate permission on the entity folder, an empty array is returned.
            if(FolderPermissionHelper.VerifyAccountPermission(EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdministrate))
            {
                // The download file is named after the entity, so "Home" becomes "Home.htm".
                FileInfoData fileInfo = new FileInfoData() { FileName = EntityName + ".htm", FileExtension = "htm" };

                // for editing the name:
                actionList.Add(new EditPageTemplateAction(this, "Edit Template", "Edits template", null, "Edit Template"));

                // for editing the content :
                actionList.Add(new GetStringAction("Edit Template Content", "Opens an html editor to edit the content of the template", null, ContentService.Instance.SetTemplateContent, "Edit Template", "Content", this.PageData.NVelocityTemplate, GetTextType.HTMLText) { AllowGroupActions = false });

                // download the file
                actionList.Add(new DownloadFileAction("Download Template file", "Downloads the template file", GetTemplateData, fileInfo) {AllowGroupActions = false});
            }

            return actionList.ToArray();
        }

        private FileData GetTemplateData(AbstractUserContext usercontext, string entityid)
        {
            // The NVelocity template text is encoded as UTF-8 bytes under the same .htm name.
            return new FileData(EntityName + ".htm", new UTF8Encoding().GetBytes(this.PageData.NVelocityTemplate));
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Throws when PageData is neither set nor deserializable. The bytes are then
            // regenerated from the object, so on save the object, not the stored bytes, decides
            // what is written.
            if (this.PageData == null) throw new Exception("null PageData");
            this.PageTemplateData = (byte[])ObjectGraphSerializer.Serialize(this.PageData);
        }

        public override void AfterRead()
        {
            // Bytes are required after a read, and PageData is rebuilt from them before
            // base.AfterRead runs.
            if (this.PageTemplateData == null) throw new Exception("null PageTemplateData");
            this.PageData = (PageTemplateData)ObjectGraphSerializer.Deserialize(this.PageTemplateData);
            base.AfterRead();
        }

        /**
         * We can import the page templates before importing the folders since they each have their own system folder
         */
        public bool BeforeFolders()
        {
            return true;
        }

        /// <summary>
        /// Names are compared ordinally, so "B" sorts before "a" because uppercase code points are
        /// lower. Any entity that is not a template compares as greater, with a result of 1.
        /// </summary>
        public int CompareSortOrder(IORMEntity obj)
        {
            if (obj is PageTemplate)
                return String.CompareOrdinal(this.EntityName, (obj as PageTemplate).EntityName);
            else
                return 1;
        }


        /**
         *  Make sure page templates are imported before everything else!
         **/
        public bool BeforeOtherEntities()
        {
            return true;
        }
    }
}
