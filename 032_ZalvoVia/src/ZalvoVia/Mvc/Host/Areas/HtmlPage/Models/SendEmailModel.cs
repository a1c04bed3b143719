/*
 * Form model for sending a file by email; only To and Subject are validated, by data annotations
 * during model binding.
 */
using System.ComponentModel.DataAnnotations;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class SendEmailModel
    {
        [Required(ErrorMessage="'To' not specified.")]
        [RegularExpression(@"^[\w-\.]+@([\w-]+\.)+[\w-]{2,4}$", ErrorMessage = "'To' is not in the correct email format")]
        public string To { get; set; }
        [Required(ErrorMessage="'Subject' not specified.")]
        public string Subject { get; set; }
        public string Message { get; set; }
        public byte[] Attachment { get; set; }
        public string AttachedFileName { get; set; }
        public long AttchedFileSize { get; set; }
        public string InstanceId { get; set; }
        public string ExportedFolderId { get; set; }
        public string FileName { get; set; }
    }
}
