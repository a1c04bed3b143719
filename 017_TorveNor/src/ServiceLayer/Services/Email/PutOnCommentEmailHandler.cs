/*
 * Posts an emailed reply as a comment on the entity folder of an assignment that is current and
 * not completed. It also sends the suggestion email that asks for such replies. IsHandled accepts
 * an id only when that assignment has an entity folder that exists. Handle uses the response text
 * when no separate comments were parsed. It adds the comment as the current user when that user
 * has CanUse permission on the folder, and under a system user context otherwise.
 * SendEmailForCommentData holds the addresses, subject and instructions that SendSuggestionEmail
 * uses, and raises PropertyChanged whenever one of them is set.
 */
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Comment;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.Utilities.Notification;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Email
{
    public class PutOnCommentEmailHandler : IEmailHandler
    {
        /// <summary>
        /// The log is static so that the static SendSuggestionEmail can use it as well as the
        /// instances.
        /// </summary>
        private static Log log = new Log("PutOnCommentEmailHandler");

        public bool IsHandled(string id)
        {
            var assignment = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), id);

            // is not assignment folder
            if (assignment == null || !assignment.IsCurrent || assignment.Completed || string.IsNullOrEmpty(assignment.EntityFolderID))
                return false;

            // Whether the folder exists is checked under the current user's context.
            return FolderService.Instance.Exists(UserContextHolder.GetCurrent(), assignment.EntityFolderID);
        }

        public void Handle(EmailData emailData, string id, string responseSection, string commentsSection)
        {
            // Handle does not check the assignment again. It relies on IsHandled having returned
            // true for this id.
            var assignment = AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), id);

            // For example, when there are no comments and the response is "Looks fine", the
            // comment body becomes "Looks fine".
            if (string.IsNullOrEmpty(commentsSection))
            {
                commentsSection = responseSection;
            }
            // The result of the permission check decides only which identity adds the comment. The
            // comment's name and body are the same in both branches.
            if (FolderService.Instance.VerifyIHavePermissionToFolder(UserContextHolder.GetCurrent(), assignment.EntityFolderID, FolderPermission.CanUse))
            {
                CommentService.Instance.AddComment(UserContextHolder.GetCurrent(), assignment.EntityFolderID, new Comment.Comment()
                {
                    CommentName = string.Format("Comment From Email by ({0})", emailData.From),
                    CommentDescription = commentsSection,
                });
            }
            else  // add comment based on system token if user doesnt have access to folder
            {
                // The comment is added while a SystemUserContext is registered, and the using
                // block disposes of that registration as soon as the comment has been added.
                using (var ignored = UserContextHolder.Register(new SystemUserContext()))
                {
                    CommentService.Instance.AddComment(UserContextHolder.GetCurrent(), assignment.EntityFolderID, new Comment.Comment()
                    {
                        CommentName = string.Format("Comment From Email by ({0})", emailData.From),
                        CommentDescription = commentsSection,
                    });
                }
            }
        }

        public bool HandleFullReply
        {
            get { return false; }
        }

        public bool HandleComments
        {
            get { return true; }
        }

        /// <summary>
        /// The body is built in a fixed order: the inline response section first, then the
        /// instructions, then an ID section made from the folder id. The mail is sent from
        /// EmailFrom to EmailTo with EmailSubject.
        /// </summary>
        public static void SendSuggestionEmail(SendEmailForCommentData email)
        {
            StringBuilder body = new StringBuilder();
            body.Append(EmailResponseUtility.GetInlineResponseSection());
            body.AppendLine(email.Instructions);
            body.AppendLine(EmailResponseUtility.GetIDSection(email.FolderId));
            
            log.Debug("Invoking send email {0}" , email.EmailTo, email.EmailFrom, email.EmailSubject, body.ToString());
            MailHelper.SendMail(email.EmailFrom, email.EmailTo, email.EmailSubject, body.ToString());
        }
    }

    /// <summary>
    /// The PropertyClassification order shows EmailFrom first (0), then EmailTo (1), Subject (2)
    /// and Instructions (3). This differs from the order in which the properties are declared.
    /// </summary>
    [ValidationRules]
    public class SendEmailForCommentData : INotifyPropertyChanged
    {
        private string emailTo;
        [PropertyClassification(new string[] { "Email Information" }, "Email To", 1)]
        [RequiredProperty("EmailTo is Required Field")]
        [EmptyStringRule("Please Enter EmailTo")]
        public string EmailTo
        {
            get { return emailTo; }
            set { emailTo = value; OnPropertyChanged("EmailTo"); }
        }

        private string emailFrom;
        [PropertyClassification(new string[] { "Email Information" }, "Email From", 0)]
        [RequiredProperty("EmailFrom is Required Field")]
        [EmptyStringRule("Please Enter EmailFrom")]
        public string EmailFrom
        {
            get { return emailFrom; }
            set { emailFrom = value; OnPropertyChanged("EmailFrom"); }
        }
        
        /// <summary>
        /// The subject starts with a default text. Unlike EmailTo and EmailFrom, it carries no
        /// EmptyStringRule.
        /// </summary>
        private string emailSubject = "Reply To Comment Folder In Decisions";
        [PropertyClassification(new string[] { "Email Information" }, "Subject", 2)]
        [RequiredProperty("Subject is Required Field")]
        public string EmailSubject
        {
            get { return emailSubject; }
            set { emailSubject = value; OnPropertyChanged("EmailSubject"); }
        }

        private string instructions;
        [PropertyClassification(new string[] { "Email Information" }, "Instructions", 3)]
        [LongTextPropertyEditor(200)]
        [RequiredProperty("Instructions is Required Field")]
        public string Instructions
        {
            get { return instructions; }
            set { instructions = value; OnPropertyChanged("Instructions"); }
        }

        /// <summary>
        /// FolderId is hidden from editing. It is set through the constructor and later feeds the
        /// ID section of the email body.
        /// </summary>
        [PropertyHidden]
        public string FolderId { get; set; }

        public SendEmailForCommentData(string folderId)
        {
            this.FolderId = folderId;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The event is raised only when at least one handler is subscribed. With no subscribers,
        /// the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
