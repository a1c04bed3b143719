// Stand-in for Rebex (not served): a file attached to a mail message; its content is read at once.
using System.IO;

namespace Rebex.Mail
{
	public class Attachment
	{
		private readonly byte[] content;

		public Attachment(Stream stream, string fileName) : this(stream, fileName, null)
		{
		}

		public Attachment(Stream stream, string fileName, string mediaType)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				content = memory.ToArray();
			}
			FileName = fileName;
			MediaType = mediaType ?? MimeKit.MimeTypes.GetMimeType(fileName ?? string.Empty);
		}

		public Attachment(string filePath)
		{
			content = File.ReadAllBytes(filePath);
			FileName = Path.GetFileName(filePath);
			MediaType = MimeKit.MimeTypes.GetMimeType(FileName);
		}

		internal Attachment(byte[] content, string fileName, string mediaType)
		{
			this.content = content;
			FileName = fileName;
			MediaType = mediaType;
		}

		public string FileName { get; set; }

		public string MediaType { get; set; }

		public Stream GetContentStream()
		{
			return new MemoryStream(content, false);
		}

		internal byte[] Content
		{
			get { return content; }
		}
	}
}
