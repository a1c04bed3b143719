/*
 * Persists a stylesheet record through the ORM with three stored fields: raw bytes, a URL string
 * and a CssSource value. GetActions always offers an upload that passes the file to
 * ContentService.UpdateCSSFromFile. It adds a download only when Source is Data, and that download
 * serves the stored bytes through GetCssData.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Web;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using System.Net.Mime;
using TorveNor.ServiceLayer.Services.CMS.Content;
using System.IO;

namespace TorveNor.ServiceLayer.Services.CMS.CSS
{
    [Serializable]
    [ORMEntity("css_data", OldName="entity_css_data")]
    [Writable]
    [Exportable]
    [RestrictEntityFolder("System-CMS-CSS")]
    public class CssData : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        public string CssDataId { get; set; }

        /// <summary>
        /// Stored through EnumFieldConverter; its value decides in GetActions whether a download
        /// action is offered.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private CssSource source;

        /// <summary>
        /// Bytes handed out unchanged by the download action.
        /// </summary>
        [ORMField]
        [WritableValue]
        private byte[] _data;
        [ORMField]
        [WritableValue]
        private string cssURL;

        [ExcludeInDescription]
        public byte[] Data 
        {
            get 
            {
                return _data;
            }
            set 
            {
                _data = value;
            }
        }

        public string Url
        {
            get
            {
                return cssURL;
            }
            set
            {
                cssURL = value;
            }
        }

        public CssSource Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        /// <summary>
        /// The requested action types are not consulted; the list depends only on Source, giving
        /// one action or two.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Gives the download action its file name and extension.
            FileInfoData fileInfoData = new FileInfoData() { FileName = EntityName + ". css", FileExtension = "Css" };
            actions.Add(new GetFileAction("Load Updated CSS", "Uploads a .css file", new InvokeServiceParamMethod<FileData>(ContentService.UpdateCSSFromFile),
                "Upload CSS", "CSS File", true, null) { AllowGroupActions = false });
            if(Source == CssSource.Data)
                actions.Add(new DownloadFileAction("Download Css", "Downloads the css file", new InvokeServiceMethodWithReturn<FileData>(this.GetCssData), fileInfoData) { AllowGroupActions = false });


            return actions.ToArray();
        }

        /// <summary>
        /// Both parameters are ignored; the result always wraps this instance's Data. The name
        /// appends ". css" to EntityName, so "main" yields "main. css".
        /// </summary>
        private FileData GetCssData(AbstractUserContext usercontext, string entityid)
        {
            return new FileData(this.EntityName + ". css", this.Data);
        }
    }
}
