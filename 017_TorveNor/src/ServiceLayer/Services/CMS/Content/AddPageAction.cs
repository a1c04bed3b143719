/*
 * Lets a user create a content page in a given folder through an editable object. Each constructor
 * stores the folder id and wires two delegates: getValue supplies a fresh input object and
 * setValue consumes it once edited. One constructor lets the user pick a template from a dropdown
 * filled from stored page templates. The other fixes the template name up front and only asks for
 * the page name. Both callbacks turn the template name into an id by querying PageTemplate on
 * entity_name, then ask ContentService to create the page with that template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.CMS.Templates;
namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    [DataContract]
    public class AddPageAction : EditObjectAction
    {
        /// <summary>
        /// The folder in which both callbacks create the page; it is set once by the constructor.
        /// </summary>
        private string folderId;
        /// <summary>
        /// Used when the user picks the template: the input object is an AddPageInfo, and its
        /// Template dropdown is filled from all stored templates.
        /// </summary>
        public AddPageAction(string folderId, string name, string description, string category, string  title) : base(name, description, category, title)
        {
            this.folderId = folderId;
            this.getValue = delegate() { return new AddPageInfo(); };
            this.setValue = AddPageActionCallback;
        }
        /// <summary>
        /// Used when the template is known in advance: templateName is captured by the delegate and
        /// carried in a hidden property, so the user only supplies the page name.
        /// </summary>
        public AddPageAction(string folderId, string name, string description, string category, string title, string templateName) : base(name, description, category, title)
        {
            this.folderId = folderId;
            this.getValue = delegate() { return new AddPageInfoPresetTemplate(templateName); };
            this.setValue = AddPagePresetTemplateCallback;
        }
        
        [ValidationRules]
        private class AddPageInfo : IValidationSource
        {
            /// <summary>
            /// Cache for TemplatesNames. Null means not loaded yet, so the first read queries the
            /// store, and assigning null forces a fresh query on the next read.
            /// </summary>
            private string[] _templatesNames;
            [PropertyClassification(0, "Name", new string[] { "Page Settings" })]
            public string Name { get; set; }

            [PropertyClassification(1, "Template", new string[] { "Page Settings" })]
            [SelectStringEditor("TemplatesNames", SelectStringEditorType.DropdownList, true)]
            public string Template { get; set; }

            [PropertyHidden]
            public string[] TemplatesNames
            {
                get
                {
                    if (_templatesNames == null)
                        _templatesNames = GetAllTempaltes();
                    return _templatesNames;
                    
                }
                set { _templatesNames = value;  }
            }
            /// <summary>
            /// Fetches every PageTemplate and returns their entity names in the order Fetch returns
            /// them. An empty store gives an empty array, which leaves the dropdown with no
            /// options.
            /// </summary>
            public string[] GetAllTempaltes()
            {
                ORM<PageTemplate> orm = new ORM<PageTemplate>();
                List<string> names = new List<string>();
                PageTemplate[] templates = orm.Fetch(false, false);
                for (int i = 0; i < templates.Length; i++)
                {
                    PageTemplate temp = templates[i];
                    names.Add(temp.EntityName);
                }
                return names.ToArray();
            }

            /// <summary>
            /// Reports a Fatal issue for each missing field. A Name of "  " trims to an empty
            /// string and is rejected just like null or "", while Template is only checked for null
            /// or empty.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();
                if(string.IsNullOrEmpty(Name)  ||  string.IsNullOrEmpty(Name.Trim()))
                {
                    issues.Add(new ValidationIssue(this,
                                                   "Property Name must be supplied.",
                                                   "Prperty Name cannot be empty.",
                                                   BreakLevel.Fatal,
                                                   "Name"));
                }

                if (string.IsNullOrEmpty(Template))
                {
                    issues.Add(new ValidationIssue(this,
                                                    "Property Template must be supplied.",
                                                    "Prperty Template cannot be empty.",
                                                    BreakLevel.Fatal,
                                                    "Template"));
                }
                return issues.ToArray(); 
            }
        }

        [ValidationRules]
        private class AddPageInfoPresetTemplate : IValidationSource
        {
            public AddPageInfoPresetTemplate(string templateName)
            {
                this.TemplateName = templateName;
            }
            [PropertyClassification(0, "Name", new string[] { "Page Settings" })]
            public string Name { get; set; }

            [PropertyHidden]
            public string TemplateName { get; set; }

            /// <summary>
            /// Only Name is checked, because the template name comes from the constructor rather
            /// than from the user.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();
                if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Name.Trim()))
                {
                    issues.Add(new ValidationIssue(this,
                                                   "Property Name must be supplied.",
                                                   "Prperty Name cannot be empty.",
                                                   BreakLevel.Fatal,
                                                   "Name"));
                }
                return issues.ToArray();
            }
        }
        private readonly Log log = new Log("Service Layer");
        /// <summary>
        /// Handles the edited AddPageInfo. It rejects null or any other type, requires a non-empty
        /// Name, turns the chosen template name into an id, and creates the page in folderId.
        /// </summary>
        private void AddPageActionCallback(AbstractUserContext userContext, object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (!(obj is AddPageInfo))
                throw new ArgumentException("obj must be AddPageInfo", "obj");
            AddPageInfo info = (obj as AddPageInfo);
            // Unlike validation, this check only rejects null or empty, so a whitespace-only name
            // passes at this point.
            if (string.IsNullOrEmpty(info.Name))
                throw new Exception("Name must be specified");
            // With no template name, the literal "Default Page Template" is used as the template
            // id and no query is made.
            string templateID;
            //if string empty then the default templage will be used
            if (string.IsNullOrEmpty(info.Template))
                templateID = "Default Page Template";
            else
            {
                log.LogDebug(null, "fetching template named '{0}'", info.Template);
                ORM<PageTemplate> templateModel = new ORM<PageTemplate>();
                // Looks up templates whose entity_name equals the chosen name; if none matches,
                // this throws rather than falling back to the default.
                PageTemplate[] results = templateModel.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, info.Template) }, false, false);
                if (results == null || results.Length == 0)
                    throw new Exception(string.Format("template '{0}' was not found", info.Template));
                // If several templates share the name, the first one Fetch returns supplies the
                // id.
                templateID = results[0].PageTemplateId;
            }
            // The page title is the same string as the page name passed to Create.
            ContentData newTemplateData = new ContentData();
            newTemplateData.Title = info.Name;
            newTemplateData.TemplateId = templateID;
            log.LogDebug(null, "creating page '{0}'", info.Name);
            // Create receives the user context, the name, an empty string, the folder set at
            // construction, and the content data holding the title and template id.
            ContentService.Instance.Create(userContext, info.Name, "", this.folderId, newTemplateData);
        }

        /// <summary>
        /// Same steps as AddPageActionCallback, but the template name comes from the hidden
        /// TemplateName set by the second constructor; an empty name given there selects the
        /// default id.
        /// </summary>
        private void AddPagePresetTemplateCallback(AbstractUserContext userContext, object obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            if (!(obj is AddPageInfoPresetTemplate))
                throw new ArgumentException("obj must be AddPageInfoPresetTemplate", "obj");
            AddPageInfoPresetTemplate info = (obj as AddPageInfoPresetTemplate);
            if (string.IsNullOrEmpty(info.Name))
                throw new Exception("Name must be specified");
            string templateID;
            //if string empty then the default templage will be used
            if (string.IsNullOrEmpty(info.TemplateName))
                templateID = "Default Page Template";
            else
            {
                log.LogDebug(null, "fetching template named '{0}'", info.TemplateName);
                ORM<PageTemplate> templateModel = new ORM<PageTemplate>();
                // A preset name with no matching stored template throws here each time the
                // callback runs.
                PageTemplate[] results = templateModel.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, info.TemplateName) }, false, false);
                if (results == null || results.Length == 0)
                    throw new Exception(string.Format("template '{0}' was not found", info.TemplateName));
                templateID = results[0].PageTemplateId;
            }
            ContentData newTemplateData = new ContentData();
            newTemplateData.Title = info.Name;
            newTemplateData.TemplateId = templateID;
            log.LogDebug(null, "creating page '{0}'", info.Name);
            ContentService.Instance.Create(userContext, info.Name, "", this.folderId, newTemplateData);
        }
    }
}
