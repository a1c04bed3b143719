/*
 * Creates a new page template in a given folder from user-edited input. The constructor adds a
 * getValue delegate that supplies a fresh AddPageTemplateInfo and adds AddTemplateCallBack as
 * setValue, which turns the edited info into a PageTemplate and stores it.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.Data.ORMapper;
namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    [DataContract]
    public class AddPageTemplateAction : EditObjectAction
    {
        private string folderId;

        private Log log = new Log("Service Layer");

        public AddPageTemplateAction(string folderId, string name, string description, string category, string title) : base(name, description, category, title) 
        {
            this.folderId = folderId;
            this.getValue += delegate() { return new AddPageTemplateInfo(); };
            this.setValue += AddTemplateCallBack;
        }

        /// <summary>
        /// Rejects null or any object other than AddPageTemplateInfo. It then fills a new
        /// PageTemplate with folderId, the edited name and the data from BuildPageTemplateData
        /// before storing it; the name is not checked here.
        /// </summary>
        private void AddTemplateCallBack(AbstractUserContext userContext, object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            if (!(obj is AddPageTemplateInfo))
                throw new ArgumentException("only EditPageTemplateInfo instance can be passed into this callback", "obj");

            log.LogDebug(null, "building PageTemplate entity");
            AddPageTemplateInfo info = (AddPageTemplateInfo)obj;
            PageTemplate template = new PageTemplate();
            template.EntityFolderID = this.folderId;
            template.EntityName = info.Name;
            template.PageData = info.BuildPageTemplateData();
            log.LogDebug(null, "saving PageTemplate entity");
            ORM<PageTemplate> model = new ORM<PageTemplate>();
            model.Store(template);
        }
    }
}
