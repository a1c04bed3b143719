/*
 * Keeps email templates as documents in one fixed folder and fills them with text.
 * GetTemplateString loads a template's bytes and decodes them as UTF-8. When asked, it falls back
 * to a default template if the requested one cannot be loaded. GetTemplatedBody puts a whole body
 * in place of the {{content}} placeholder, while GetTemplatedBodyByTagData replaces named {{tag}}
 * markers with DataPair values. AddTemplate stores only files that contain {{content}}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Email.EmailTemplates
{
    public class EmailTemplateService : IEmailTemplateService
    {
        /// <summary>
        /// This placeholder is required on upload and is the one GetTemplatedBody replaces.
        /// </summary>
        private const string EMAIL_TEMPLATE_CONTENT_FORMAT = "{{content}}";
        private const string EMAIL_TEMPLATES_FOLDER_ID = "EMAIL_TEMPLATES_FOLDER";
        private const string DEFAULT_EMAIL_TEMPLATE_ID = "2dc1c994-7398-11e6-8912-441ca8e4145a";
        /// <summary>
        /// Captures the text between double braces. For "Dear {{Name}}" it yields "Name"; a tag
        /// name cannot contain '}'.
        /// </summary>
        static readonly Regex tagRegex = new Regex(@"\{{([^}]+)\}}");
        private static Log log = new Log("Email Template Service");
        public static IEmailTemplateService Instance => ServicesHolder.GetService<IEmailTemplateService>(() => new EmailTemplateService());

        public string[] GetAllTemplateNames(AbstractUserContext userContext)
        {
            // A null folder listing becomes an empty array.
            return (DocumentService.Instance.GetByFolderID(userContext, EMAIL_TEMPLATES_FOLDER_ID) ?? new Document.Document[0])
                .Select(s => s.DocumentName)
                .ToArray();
        }

        public string GetTemplateNameById(AbstractUserContext userContext, string templateId)
        {
            var document = DocumentService.Instance.GetByID(userContext, templateId);
            if (document != null)
            {
                return document.DocumentName;
            }

            return null;
        }

        public string GetTemplatedBody(AbstractUserContext userContext, string templateId, string content)
        {
            string templateString = GetTemplateString(userContext, templateId, true);
            // Because the default template is used as a fallback, this is null only when
            // templateId is null or empty. In that case the content comes back unwrapped.
            if (templateString != null)
            {
                return templateString.Replace(EMAIL_TEMPLATE_CONTENT_FORMAT, content);
            }
            return content;
        }

        public string GetTemplateIdByName(AbstractUserContext userContext, string templateName)
        {
            // Takes the first document whose name matches exactly, with case significant.
            var document = DocumentService.Instance.GetByFolderID(userContext, EMAIL_TEMPLATES_FOLDER_ID).FirstOrDefault(s => s.DocumentName == templateName);
            if (document != null)
            {
                return document.DocumentID;
            }
            return null;
        }

        public string[] GetTemplateTags(AbstractUserContext userContext, string templateId)
        {
            // There is no default fallback here, so an unknown id gives null.
            string template = GetTemplateString(userContext, templateId, false);
            if (template != null)
            {
                return GetTemplateTags(template);
            }
            return null;
        }

        private static string GetTemplateString(AbstractUserContext userContext, string templateId, bool useDefaultIfNotFound = false)
        {
            FileData file = null;
            // An empty id returns null even when useDefaultIfNotFound is true.
            if (string.IsNullOrEmpty(templateId))
            {
                log.Info("Template Id can not be null or empty.");
                return null;
            }
            try
            {
                // Any fetch error is logged and treated the same as a missing template.
                file = DocumentService.Instance.GetDocumentData(userContext, templateId);
            }
            catch (Exception e)
            {
                log.Info(e, string.Format("Error fetching template '{0}'", templateId));
            }

            if (file == null)
            {
                if (!useDefaultIfNotFound)
                {
                    return null;
                }
                log.Warn($"Template with id - {templateId} not found. Fetching the default template.");
                file = DocumentService.Instance.GetDocumentData(userContext, DEFAULT_EMAIL_TEMPLATE_ID);
            }

            // Template files are read as UTF-8 text.
            return Encoding.UTF8.GetString(file.Contents, 0, file.Contents.Length);
        }

        private string[] GetTemplateTags(string template)
        {
            MatchCollection tagMatches = tagRegex.Matches(template);
            List<string> tags = new List<string>();
            foreach (Match tagMatch in tagMatches)
            {
                string tag = tagMatch.Groups[1]?.Value;
                tags.Add(tag ?? tagMatch.Value);
            }
            return tags.ToArray();
        }

        public string GetTemplatedBodyByTagData(AbstractUserContext userContext, string templateId, DataPair[] data)
        {
            string template = GetTemplateString(userContext, templateId, true);
            if (template == null)
            {
                return null;
            }
            // Only names that appear as tags are substituted, and markers with no matching pair
            // stay in the text. For example, "Hi {{Name}}" with the pair Name="Ann" becomes "Hi
            // Ann".
            string[] templateTags = GetTemplateTags(template);
            foreach (DataPair dataPair in data)
            {
                if (templateTags.Contains(dataPair.Name))
                {
                    // Non-string values go through Convert.ToString, which gives an empty string
                    // for null.
                    string replacementValue = dataPair.OutputValue as string ?? Convert.ToString(dataPair.OutputValue);
                    template = template.Replace("{{" + dataPair.Name + "}}", replacementValue);
                }
            }
            return template;
        }

        public string AddTemplate(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData)
        {
            // The upload is decoded as UTF-8 and must contain {{content}}. Otherwise nothing is
            // stored.
            if (!Encoding.UTF8.GetString(fileData.File.Contents, 0, fileData.File.Contents.Length).Contains(EMAIL_TEMPLATE_CONTENT_FORMAT))
            {
                throw new BusinessRuleException($"File does not contain '{EMAIL_TEMPLATE_CONTENT_FORMAT}' definition");
            }
            return DocumentService.Instance.AddDocument(userContext, folderId, fileData);
        }
    }
}
