// Stand-in for Microsoft.Exchange.WebServices (not served): the attachments of an item; added and
// removed ones are sent with CreateAttachment and DeleteAttachment when the item is saved, a file
// attachment's content is fetched with GetAttachment.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	public class Attachment
	{
		internal Attachment(Item owner)
		{
			Owner = owner;
		}

		internal Item Owner { get; private set; }

		public string Id { get; internal set; }

		public string Name { get; set; }
	}

	public class FileAttachment : Attachment
	{
		internal FileAttachment(Item owner) : base(owner)
		{
		}

		public byte[] Content { get; internal set; }

		/// <summary>
		/// Fetches the content from the server and writes it to the file.
		/// </summary>
		public void Load(string fileName)
		{
			if (Content == null)
			{
				XElement response = Owner.Service.Call(new XElement(ExchangeService.M + "GetAttachment",
					new XElement(ExchangeService.M + "AttachmentIds", new XElement(ExchangeService.T + "AttachmentId", new XAttribute("Id", Id)))));
				XElement content = response.Descendants(ExchangeService.T + "Content").FirstOrDefault();
				Content = content == null ? new byte[0] : Convert.FromBase64String(content.Value);
			}
			File.WriteAllBytes(fileName, Content);
		}
	}

	public class AttachmentCollection : IEnumerable<Attachment>
	{
		private readonly Item owner;
		private readonly List<Attachment> attachments = new List<Attachment>();
		private readonly List<FileAttachment> added = new List<FileAttachment>();
		private readonly List<Attachment> removed = new List<Attachment>();

		internal AttachmentCollection(Item owner)
		{
			this.owner = owner;
		}

		public int Count
		{
			get { return attachments.Count; }
		}

		internal bool HasChanges
		{
			get { return added.Count > 0 || removed.Count > 0; }
		}

		public FileAttachment AddFileAttachment(string name, byte[] content)
		{
			FileAttachment attachment = new FileAttachment(owner) { Name = name, Content = content };
			attachments.Add(attachment);
			added.Add(attachment);
			return attachment;
		}

		public void Clear()
		{
			foreach (Attachment attachment in attachments)
			{
				if (attachment.Id != null)
				{
					removed.Add(attachment);
				}
			}
			attachments.Clear();
			added.Clear();
		}

		internal void Load(XElement list)
		{
			attachments.Clear();
			added.Clear();
			removed.Clear();
			if (list == null)
			{
				return;
			}
			foreach (XElement element in list.Elements())
			{
				// Any attachment that is not a file attachment, an item attachment among them,
				// comes back here as a plain Attachment; the library gives an ItemAttachment for
				// those.
				Attachment attachment = element.Name.LocalName == "FileAttachment" ? new FileAttachment(owner) : new Attachment(owner);
				attachment.Id = (string)element.Element(ExchangeService.T + "AttachmentId")?.Attribute("Id");
				attachment.Name = (string)element.Element(ExchangeService.T + "Name");
				attachments.Add(attachment);
			}
		}

		internal void Save()
		{
			if (removed.Count > 0)
			{
				owner.Service.Call(new XElement(ExchangeService.M + "DeleteAttachment",
					new XElement(ExchangeService.M + "AttachmentIds", removed.Select(a => new XElement(ExchangeService.T + "AttachmentId", new XAttribute("Id", a.Id))))));
				removed.Clear();
			}
			if (added.Count > 0)
			{
				XElement response = owner.Service.Call(new XElement(ExchangeService.M + "CreateAttachment",
					new XElement(ExchangeService.M + "ParentItemId", new XAttribute("Id", owner.Id.UniqueId)),
					new XElement(ExchangeService.M + "Attachments", added.Select(a => new XElement(ExchangeService.T + "FileAttachment",
						new XElement(ExchangeService.T + "Name", a.Name),
						new XElement(ExchangeService.T + "Content", Convert.ToBase64String(a.Content ?? new byte[0])))))));
				List<XElement> ids = response.Descendants(ExchangeService.T + "AttachmentId").ToList();
				for (int i = 0; i < added.Count && i < ids.Count; i++)
				{
					added[i].Id = (string)ids[i].Attribute("Id");
				}
				added.Clear();
			}
		}

		public IEnumerator<Attachment> GetEnumerator()
		{
			return attachments.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
