/*
 * Edits an existing page template. The constructor wraps the given PageTemplate's data and name in
 * an EditPageTemplateInfo, and the callback copies the edited values back onto that same
 * PageTemplate object and stores it.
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
    public class EditPageTemplateAction : EditObjectAction
    {
        private PageTemplate template;
        private Log log = new Log("Service Layer");
        
        public EditPageTemplateAction(PageTemplate template, string name, string description, string category, string title) : base(name, description, category, title)
        {
            // Both checks run before any state is set, so a bad template leaves no half-built
            // action.
            if (template == null)
                throw new ArgumentNullException("template");
            if (template.PageData == null)
                throw new ArgumentException("PageTemplate.PageData cannot be null", "template");

            this.template = template;
            var info = new EditPageTemplateInfo(template.PageData);
            info.Name = template.EntityName;
            // The delegate returns the same info instance on every call, so edits made to it
            // persist between calls.
            getValue += delegate() { return info; };
            setValue += EditTemplateCallBack;
        }

        private void EditTemplateCallBack(AbstractUserContext userContext, object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");

            if (!(obj is EditPageTemplateInfo))
                throw new ArgumentException("only EditPageTemplateInfo instance can be passed into this callback", "obj");

            log.LogDebug(null, "building PageTemplate entity");
            EditPageTemplateInfo info = (EditPageTemplateInfo)obj;
            // Mutates the template held since construction, so the caller's PageTemplate object
            // also sees the new name and data.
            template.EntityName = info.Name;
            template.PageData = info.BuildPageTemplateData();
            log.LogDebug(null, "saving PageTemplate entity");
            ORM<PageTemplate> model = new ORM<PageTemplate>();
            model.Store(template);
        }
    }
}
