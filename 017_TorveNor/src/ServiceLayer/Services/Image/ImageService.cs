namespace TorveNor.ServiceLayer.Services.Image
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Net.Http;
	using System.Text;
	using TorveNor.Data.DataTypes;
	using TorveNor.ServiceLayer.Services.Document;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.Utilities;
	using StoredDocument = TorveNor.ServiceLayer.Services.Document.Document;

	/// <summary>
	/// Reads images: stored images are the documents of the image folders, others come from any
	/// document or from a URL.
	/// </summary>
	public class ImageService
	{
		private static readonly HttpClient httpClient = new HttpClient();

		public static ImageService Instance => ServicesHolder.GetService(() => new ImageService());

		/// <summary>
		/// The bytes the URL answers with; a failed request throws.
		/// </summary>
		public byte[] GetImageFromUrl(AbstractUserContext userContext, string uri)
		{
			if (string.IsNullOrEmpty(uri))
				throw new ArgumentNullException("uri");

			return httpClient.GetByteArrayAsync(uri).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Null when there is no such document.
		/// </summary>
		public byte[] GetImageFromDocument(AbstractUserContext userContext, string documentId)
		{
			StoredDocument document = string.IsNullOrEmpty(documentId) ? null : DocumentService.Instance.GetDocument(userContext, documentId);
			FileData data = document == null || document.Data == null ? null : document.Data.GetFileData();
			return data == null ? null : data.Contents;
		}

		/// <summary>
		/// The image of the folder with this name, with or without its file extension; null when
		/// there is none.
		/// </summary>
		public byte[] GetStoredImage(AbstractUserContext userContext, string imageFolderId, string imageName)
		{
			StoredDocument image = DocumentService.Instance.GetDocumentByFolderIdAndName(userContext, imageFolderId, imageName)
				?? (DocumentService.Instance.GetDocumentsByFolderId(userContext, imageFolderId) ?? new StoredDocument[0])
					.FirstOrDefault(d => d.DocumentName == imageName || Path.GetFileNameWithoutExtension(d.DocumentFileName ?? string.Empty) == imageName);
			return image == null ? null : this.GetImageFromDocument(userContext, image.DocumentID);
		}

		public byte[] GetStoredImageById(AbstractUserContext userContext, string storedImageId)
		{
			return this.GetImageFromDocument(userContext, storedImageId);
		}

		/// <summary>
		/// A stored image drawn at the given size and color: an SVG image gets the size (a value of
		/// zero or less is left as stored) and, when a color is given, the color as its fill. Other
		/// images are returned as stored. Null when there is no such image.
		/// </summary>
		public byte[] GetStoredImageByIdWithSizeAndColor(AbstractUserContext userContext, string storedImageId, int width, int height, string color)
		{
			byte[] image = this.GetStoredImageById(userContext, storedImageId);
			string imageText = image == null ? null : Encoding.UTF8.GetString(image);
			if (imageText == null || imageText.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) < 0)
			{
				return image;
			}
			System.Xml.Linq.XDocument svg = System.Xml.Linq.XDocument.Parse(imageText);
			if (width > 0)
			{
				svg.Root.SetAttributeValue("width", width);
			}
			if (height > 0)
			{
				svg.Root.SetAttributeValue("height", height);
			}
			if (!string.IsNullOrWhiteSpace(color))
			{
				svg.Root.SetAttributeValue("fill", color);
			}
			return Encoding.UTF8.GetBytes(svg.ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
		}

		/// <summary>
		/// The SVG text of a stored image.
		/// </summary>
		public string GetStoredSvgImageById(AbstractUserContext userContext, string storedImageId)
		{
			byte[] image = this.GetStoredImageById(userContext, storedImageId);
			return image == null ? null : Encoding.UTF8.GetString(image);
		}

		public ImageDocument[] GetStoredImages(AbstractUserContext userContext, string imageFolderId)
		{
			return (DocumentService.Instance.GetDocumentsByFolderId(userContext, imageFolderId) ?? new StoredDocument[0])
				.Select(d => new ImageDocument(d.DocumentID, d.DocumentName))
				.ToArray();
		}
	}
}
