/*
 * WCF contract for email templates. It adds a template to a folder, maps between template ids and
 * names, and lists a template's tags. It produces a body from a template either with one content
 * string or with tag values.
 */
using System.ServiceModel;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;
using System.Reflection.Emit;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Document;
using System.Xml.XPath;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.Email.EmailTemplates
{
    [ServiceContract]
    public interface IEmailTemplateService
    {
        [OperationContract]
        string AddTemplate(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData);

        [OperationContract]
        string[] GetAllTemplateNames(AbstractUserContext userContext);

        /// <summary>
        /// Takes a single content string; compare GetTemplatedBodyByTagData, which takes DataPair
        /// entries instead.
        /// </summary>
        [OperationContract]
        string GetTemplatedBody(AbstractUserContext userContext, string templateId, string content);

        /// <summary>
        /// This and GetTemplateIdByName convert between id and name in both directions, while the
        /// other operations take the id.
        /// </summary>
        [OperationContract]
        string GetTemplateNameById(AbstractUserContext userContext, string templateId);

        [OperationContract]
        string GetTemplateIdByName(AbstractUserContext userContext, string templateName);

        /// <summary>
        /// Returns the tags of one template as an array of strings.
        /// </summary>
        [OperationContract]
        string[] GetTemplateTags(AbstractUserContext userContext, string templateId);

        [OperationContract]
        string GetTemplatedBodyByTagData(AbstractUserContext userContext, string templateId, DataPair[] data);
    }
}
