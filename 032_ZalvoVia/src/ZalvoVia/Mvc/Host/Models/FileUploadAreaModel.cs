/*
 * Holds display and upload options for a file upload area identified by Id.
 */
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
	public class FileUploadAreaModel
	{
		public string Id { get; set; }
		public bool IsMultiFileUpload { get; set; }
		public bool Translate { get; set; }
		public bool OpenInDialog { get; set; }
	}
}
