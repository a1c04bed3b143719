/*
 * Defines a security question stored as a folder entity whose text lives in EntityName and is
 * exposed as Question. The name and description properties are hidden from editing. Every save
 * moves the entity into the security questions folder, and GetAllSecurityQuestions reads that
 * folder back as a list of question strings.
 */
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.Accounts.SecurityQuestions
{
    [Writable]
    [Exportable]
    [ORMEntity]
    public class SecurityQuestionData : AbstractFolderEntity
    {
        [WritableValue]
        [ORMPrimaryKeyField]
        private string securityQuestionId;

        [PropertyHidden]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyHidden]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        /// <summary>
        /// Question and EntityName are the same value, so changing either one changes the other.
        /// </summary>
        [PropertyClassification("Question Setup")]
        public string Question { get { return EntityName; } set { EntityName = value; } }

        public static string[] GetAllSecurityQuestions()
        {
            var securityQs = TorveNor.ServiceLayer.Services.Folder.Folder.GetEntitiesInFolder<SecurityQuestionData>(Constants.SECURITY_QUESTIONS_FOLDER_ID);
            // A null folder lookup gives an empty array rather than null.
            if (securityQs != null)
            {
                return securityQs.Select(q => q.Question).ToArray();
            }
            return new string[0];
        }

        public override void BeforeSave()
        {
            // This is set on every save, so a question placed in any other folder is moved back
            // before the base save runs.
            EntityFolderID = Constants.SECURITY_QUESTIONS_FOLDER_ID;
            base.BeforeSave();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The requested action types are ignored; only edit and delete are ever offered.
            return new BaseActionType[]
            {
                new EditEntityAction(GetType(), "Edit Question", ""),
                new DeleteEntityAction(GetType(), "Delete Question", "")
            };
        }


    }
}
