/*
 * Describes one image by one of four sources, selected by ImageType: a URL, raw bytes, a stored
 * image id or a document id. Each source keeps its own field, and changed properties raise
 * PropertyChanged. ConvertToClientValue and ConvertToServerValue form a round trip for raw bytes:
 * toward the client the bytes are dropped and left in the file reference service, and on the way
 * back they are reloaded by ImageFileReferenceId. GetImageSize and GetRelativeURL read whichever
 * source ImageType selects.
 */
namespace TorveNor.ServiceLayer.Services.Image
{
	using System;
	using System.IO;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.Serialization;
	using System.Text;
	using TorveNor.Data.DataTypes;
	using TorveNor.ServiceLayer.Services.FileReference;
	using TorveNor.ServiceLayer.Utilities;
	using TorveNor.Utilities;
	using Design;
	using Design.ConfigurationStorage.Attributes;
	using Design.Properties;
	using Newtonsoft.Json;
	using Welnotec.Components;

	[DataContract]
	[Writable]
	public class ImageInfo : IContextProviderCheckAndChangeValue, INotifyPropertyChanged, IElementLinkProvider
	{
		/// <summary>
		/// Only acts for RawData images that have a name, non-empty bytes and a file reference id,
		/// and otherwise returns this same instance; when it acts, this instance keeps its bytes
		/// but may get a shortened ImageFileReferenceId.
		/// </summary>
		public object ConvertToClientValue()
		{
			if (!String.IsNullOrEmpty(ImageName) && RawData != null && RawData.Length > 0 && ImageType == ImageInfoType.RawData && !String.IsNullOrEmpty(ImageFileReferenceId))
			{
				// When the id is a copy of the name, the id becomes the part before the first
				// underscore, e.g. "ab12_logo.png" gives "ab12".
				if (ImageName == ImageFileReferenceId && ImageName.IndexOf("_") >= 0)
				{
					ImageFileReferenceId = ImageName.Substring(0, ImageName.IndexOf("_"));
				}

				var filePath = FileReferenceService.GetFilePathFromIdOrName(ImageFileReferenceId);
				if (string.IsNullOrEmpty(filePath))
				{
					LogConstants.SYSTEM.Info($"File with id: {ImageFileReferenceId} was not found, writing a temp file to make it available for download.");
					AbstractUserContext systemUser = new SystemUserContext();
					// The name gets the id and an underscore in front unless it has them already,
					// e.g. id "ab12" and name "logo.png" give "ab12_logo.png", the form the split
					// above undoes.
					string fileName = ImageName.StartsWith(ImageFileReferenceId + "_") ? ImageName : ImageFileReferenceId + "_" + ImageName;
					FileReferenceService.Instance.WriteTempFile(systemUser, fileName, DateUtilities.FastNow(), RawData, false);
				}

				// trim raw data out
				ImageInfo result = this.Clone(false);
				result.RawData = null;
				return result;
			}
			return this;
		}
		
		/// <summary>
		/// Changes this instance in place: for RawData with a reference id it reloads bytes and
		/// name as the system user, and leaves everything unchanged when the file is not found.
		/// </summary>
		public object ConvertToServerValue()
		{
			if (ImageType == ImageInfoType.RawData)
			{
				if (!String.IsNullOrEmpty(ImageFileReferenceId))
				{
					FileDataWithReferencePath fileData = FileReferenceService.Instance.GetFileDataWithPath(new SystemUserContext(), ImageFileReferenceId);
					if (fileData != null)
					{
						fileData.ConvertToServerValue();
						this.RawData = fileData.Contents;
						this.ImageName = fileData.FileName;
					}
				}
			}
			return this;
		}
		
		#pragma warning disable 618
		/// <summary>
		/// Reads the pixel size by decoding the selected source's bytes; any failure, whether
		/// fetching or decoding, an unknown type or no bytes, gives null.
		/// </summary>
		public Size? GetImageSize()
		{
			try
			{
				byte[] imageBytes = null;
				switch (imageType)
				{
					case ImageInfoType.Url:
						// Fetches run under the current user's context, unlike the conversions
						// above, which use the system user.
						imageBytes = ImageService.Instance.GetImageFromUrl(UserContextHolder.GetCurrent(), imageUrl);
						break;
					case ImageInfoType.RawData:
						imageBytes = rawData;
						break;
					case ImageInfoType.StoredImage:
						imageBytes = ImageService.Instance.GetStoredImageById(UserContextHolder.GetCurrent(), imageId);
						break;
					case ImageInfoType.Document:
						imageBytes = ImageService.Instance.GetImageFromDocument(UserContextHolder.GetCurrent(), documentId);
						break;
					default:
						break;
				}

				if (imageBytes != null && imageBytes.Length > 0)
				{
					using (MemoryStream stream = new MemoryStream(imageBytes))
					{
						// Size is a value type, so the returned copy stays valid after the bitmap
						// and stream are disposed.
						using (Bitmap image = new Bitmap(stream))
						{
							return image.Size;
						}
					}
				}
			}
			catch {}
			return null;
		}
		#pragma warning restore 618

		/// <summary>
		/// URL sources are returned as is, and RawData gives null; e.g. ImageId "a b" with defaults
		/// gives "/Handlers/SvgImage.ashx?svgFile=a+b&amp;width=48&amp;height=48", and color is
		/// added only for stored images.
		/// </summary>
		internal string GetRelativeURL(int width = 48, int height = 48, string color = "")
		{
			switch (imageType)
			{
				case ImageInfoType.Url:
					return ImageUrl;
				case ImageInfoType.Document:
					return $"/Handlers/SvgImage.ashx?documentId={System.Web.HttpUtility.UrlEncode(DocumentId)}&width={width}&height={height}";
				case ImageInfoType.StoredImage:
					return $"/Handlers/SvgImage.ashx?svgFile={System.Web.HttpUtility.UrlEncode(ImageId)}&width={width}&height={height}{(!String.IsNullOrEmpty(color) ? ("&color=" + System.Web.HttpUtility.UrlEncode(color)) : "")}";
				default:
					return null;
			}
		}

		#region Properties

		/// <summary>
		/// Switching the type does not clear the other sources' fields, which keep their values.
		/// </summary>
		private ImageInfoType imageType;
		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyClassification(10, "Image Source", "Image Information")]
		public ImageInfoType ImageType
		{
			get { return imageType; }
			set
			{
				// Setters skip equal values, so PropertyChanged fires only on a real change.
				if (imageType == value)
				{
					return;
				}

				imageType = value;
				OnPropertyChanged("ImageType");
			}
		}
		private string documentId = String.Empty;
		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyClassification(20, "Document", "Image Information")]
		[PropertyHiddenByValue("ImageType", ImageInfoType.Document)]
		public string DocumentId
		{
			get { return documentId; }
			set
			{
				if (documentId == value)
				{
					return;
				}

				documentId = value;
				OnPropertyChanged("DocumentId");
			}
		}

		private string imageUrl = String.Empty;
		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyClassification(20, "URL", "Image Information")]
		[PropertyHiddenByValue("ImageType", ImageInfoType.Url)]
		public string ImageUrl
		{
			get { return imageUrl; }
			set
			{
				if (imageUrl == value)
				{
					return;
				}

				imageUrl = value;
				OnPropertyChanged("ImageUrl");
			}
		}

		private string imageId = String.Empty;
		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyClassification(20, "Stored Image", "Image Information")]
		[PropertyHiddenByValue("ImageType", ImageInfoType.StoredImage)]
		public string ImageId
		{
			get { return imageId; }
			set
			{
				if (imageId == value)
				{
					return;
				}

				imageId = value;
				OnPropertyChanged("ImageId");
			}
		}

		/// <summary>
		/// The equality check compares array references, so a new array with identical bytes still
		/// raises PropertyChanged.
		/// </summary>
		private byte[] rawData;
		[JsonConverter(typeof(ByteArrayConverter))]
		[WritableValue]
		[DataMember]
		[PropertyClassification(20, "Image File", "Image Information")]
		[PropertyHiddenByValue("ImageType", ImageInfoType.RawData)]
		public byte[] RawData
		{
			get { return rawData; }
			set
			{
				if (rawData == value)
				{
					return;
				}

				rawData = value;
				OnPropertyChanged("RawData");
			}
		}

		[ClientOption(true)]
		[DataMember]
		[PropertyHidden]
		public string UrlEncodedImage { get; set; }

		/// <summary>
		/// Plain auto-property without change notification, unlike the properties above.
		/// </summary>
		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyHidden]
		public string ImageName { get; set; }

		[ClientOption(true)]
		[WritableValue]
		[DataMember]
		[PropertyHidden]
		public string ImageFileReferenceId { get; set; }

		/// <summary>
		/// A copy with the same values and no change listeners; without copyRawData the bytes are
		/// left out.
		/// </summary>
		public ImageInfo Clone(bool copyRawData)
		{
			// MemberwiseClone is shallow, so with copyRawData the clone shares the same byte array
			// as this instance.
			ImageInfo clone = (ImageInfo)this.MemberwiseClone();
			// The event's delegate field is copied too, so without this the original's subscribers
			// would hear the clone's changes.
			clone.PropertyChanged = null;
			if (!copyRawData)
			{
				clone.rawData = null;
			}
			return clone;
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			// Copying to a local keeps the check and the call on the same delegate even if a
			// subscriber detaches in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion // INotifyPropertyChanged Implementation

		#endregion // Properties

		/// <summary>
		/// Gives e.g. "RawData: logo.png-1024 bytes", or "StoredImage: star" for id "lib|star",
		/// since only the part after the first '|' is shown; missing bytes count as 0.
		/// </summary>
		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(imageType);
			builder.Append(": ");
			if (imageType == ImageInfoType.Document)
			{
				builder.Append(documentId);
			}
			else if (imageType == ImageInfoType.RawData)
			{
				builder.AppendFormat(
					"{0}-{1} bytes",
					this.ImageName,
					(rawData ?? new byte[0]).Length);
			}
			else if (imageType == ImageInfoType.StoredImage)
			{
				builder.AppendFormat(imageId != null && imageId.Contains("|") ? imageId.Substring(imageId.IndexOf('|') + 1) : imageId);
			}
			else if (imageType == ImageInfoType.Url)
			{
				builder.AppendFormat(imageUrl);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Both ids are reported whenever they are not blank, whatever ImageType currently selects.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			var usages = new List<ElementUsageData>();
			if (!string.IsNullOrWhiteSpace(ImageId))
			{
				usages.Add(new ElementUsageData(){ ToEntityId = ImageId, Role = ElementUsageRole.Image });
			}
			if (!string.IsNullOrWhiteSpace(DocumentId))
			{
				usages.Add(new ElementUsageData(){ ToEntityId = DocumentId, Role = ElementUsageRole.Document });
			}
			return usages.ToArray();
		}
	}
}
