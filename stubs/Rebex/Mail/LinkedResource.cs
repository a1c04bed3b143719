// Stand-in for Rebex (not served): an inline part (image) of an HTML body, named by its content id.
using System.IO;
using Rebex.Mime.Headers;

namespace Rebex.Mail
{
	public class LinkedResource
	{
		private readonly byte[] content;

		public LinkedResource(Stream stream, string mediaType)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				content = memory.ToArray();
			}
			MediaType = mediaType;
		}

		internal LinkedResource(byte[] content, string mediaType)
		{
			this.content = content;
			MediaType = mediaType;
		}

		public MessageId ContentId { get; set; }

		public string MediaType { get; set; }

		public string FileName { get; set; }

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
