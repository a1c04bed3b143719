/*
 * Drives a form image that is either fixed at design time (StaticImage) or fed from the input
 * named by DataName, as raw bytes or as an ImageInfo depending on UseImageInfo. Incoming values
 * arrive through ConsumeData or the ServerData setter and land in one of two slots: bytes go to
 * ValueObject and an ImageInfo goes to selectedImageInfo, and each save clears the other slot.
 * ClientData then sends the client either that ImageInfo or, when bytes are held, the
 * uniqueImageId, and GetFile streams the held bytes. Server state round-trips through ValueObject
 * keyed by ComponentId, and Configure can switch the component to a stored static image at
 * runtime.
 */
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;


namespace Welnotec.Components
{
    public class SilverImage : ContentBase<object>, IControlDataToClientDataConverter, ISilverFormDataConsumer, IDataConsumer, IElementLinkProvider, IGetFileInfo, IExportable, INotFocusableFormComponent, IFormComponent, IConfigurableComponent
    {
        public SilverImage()
        {
            Initialize();
        }

        /// <summary>
        /// Every construction draws a fresh GUID, so two new instances never share a ComponentId;
        /// 80 by 55 is only the starting requested size.
        /// </summary>
        private void Initialize()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            this.ComponentName = "Image";
            this.RequestedWidth = 80;
            this.RequestedHeight = 55;
        }
        private bool staticImage;
        private string dataName;
        private ImageInfo imageInfo;
        /// <summary>
        /// Filled only by Read from a non-empty "Image" byte value; the ImageInfo getter falls back
        /// to it while no image has been assigned.
        /// </summary>
        private ImageInfo tempImageInfo;
        private bool sizeToImage;
        private bool showNoIconWhenImageMissing;


        private bool useImageInfo = false;
        private object valueObject = null;
        /// <summary>
        /// Changes only when ValueObject receives a byte array whose content differs from the held
        /// one; ClientData sends it in place of the bytes.
        /// </summary>
        private string uniqueImageId;

        [PropertyHidden]
        [WritableValue]
        public override int TabOrder { get; set; }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Static Image", "Common Properties")]
        public bool StaticImage
        {
            get { return staticImage; }
            set
            {
                staticImage = value;
                OnPropertyChanged("StaticImage");
            }
        }
        /// <summary>
        /// In addition to the byte data, for lazy loading images stored in DB/filesystem, you can use an ImageInfo type to
        /// indicate file is by url vs stored in the db, which will allow us to just use a GET to stream the file or return
        /// redirect. The saving feature will remain intact
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyHiddenByValue("StaticImage", true)]
        [PropertyClassification(21, "Use Image Info as Input", "Common Properties")]
        public bool UseImageInfo
        {
            get
            {
                return useImageInfo;
            }
            set
            {
                this.ChangeProperty(ref useImageInfo, value, "UseImageInfo");
            }
        }

        /// <summary>
        /// The initial image
        /// </summary>

        [ClientOption]
        [WritableValue]
        [PropertyClassification(22, "Data Name", "Common Properties")]
        [PropertyHiddenByValue("StaticImage", true)]
        [PropertyEditorAttribute("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        public override string DataName
        {
            get
            {
                return dataName;
            }
            set
            {
                dataName = value;
                OnPropertyChanged("DataName");
            }
        }

        /// <summary>
        /// The initial image
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(21, "Image", "Common Properties")]
        [PropertyHiddenByValue("StaticImage", true, false)]
        public ImageInfo ImageInfo
        {
            // Assigning null re-exposes bytes loaded by Read, so ImageInfo stays null only when
            // neither source exists.
            get { return imageInfo ?? tempImageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }


        [WritableValue]
        private string altText = string.Empty;

        [ClientOption]
        [PropertyClassification(22, "Alt Text", "Common Properties")]
        public string AltText
        {
            get { return altText; }
            set
            {

                altText = value;
                OnPropertyChanged("AltText");
            }
        }

		[ClientOption]
		[PropertyClassification(1, "Size To Image", "View")]
		[WritableValue]
		public virtual bool SizeToImage
		{
            get { return sizeToImage; }
            set
            {
                // Setting the same value returns early and raises no change notification, unlike
                // StaticImage, DataName and CssClass, which notify on every set.
                if (sizeToImage == value) return;
                sizeToImage = value;
                OnPropertyChanged("SizeToImage");
            }
        }

		[ClientOption]
		[WritableValue]
		[PropertyClassification(10, "Show No Icon When Image Missing", "Common Properties")]
		public bool ShowNoIconWhenImageMissing
		{
			get { return showNoIconWhenImageMissing; }
			set
			{
				if (showNoIconWhenImageMissing == value) return;
				showNoIconWhenImageMissing = value;
				OnPropertyChanged("ShowNoIconWhenImageMissing");
			}
		}

		[PropertyHidden]
		private bool InvalidImage { get; set; }

		[PropertyHidden]
		public override object ValueObject
		{
			get
			{
				return valueObject;
			}
			set
			{
				// extra check to not bust cache
				byte[] oldBytes = valueObject as byte[];
				byte[] newBytes = value as byte[];
				// With no old bytes, the length comparison against a null length is already true,
				// so SequenceEqual never sees null. Example: 3 new bytes replacing 3 identical
				// bytes keeps the id; 4 bytes, or 3 different ones, produce a new id. Null or
				// non-array values keep the current id.
				if (newBytes != null && (newBytes.Length != oldBytes?.Length || !newBytes.SequenceEqual(oldBytes)))
				{
					uniqueImageId = Guid.NewGuid().ToString();
				}

				valueObject = value;
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(-5, "Css Class", "View")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public virtual string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}
		private string cssClass;

		public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
		{
			base.Read(stream);
			// A missing, null or empty "Image" value leaves any earlier tempImageInfo in place.
			if (stream.ContainsValue("Image"))
			{
				byte[] bytes = stream.GetValue<byte[]>("Image");
				if (bytes != null && bytes.Length > 0)
				{
					this.tempImageInfo = new ImageInfo {ImageType = ImageInfoType.RawData, RawData = bytes};
				}
			}

		}
		public ElementUsageData[] GetElementUsages()
		{
			// Uses the ImageInfo getter, so bytes from Read count too; with no image the result is
			// null rather than an empty array.
			if (ImageInfo != null)
			{
				return ImageInfo.GetElementUsages();
			}
			return null;
		}
		#region IFormComponent Members

        private ImageInfo selectedImageInfo;

		[PropertyHidden]
		public override bool RespectTabbing => false;

		#endregion

		#region IDataConsumer Members

		public object ConsumeDataReturnValue { get; set; }

		public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // Values of the wrong type for the current UseImageInfo mode are ignored and the
            // previous image stays. A static image is republished from the ImageInfo property,
            // which falls back to the bytes loaded by Read when no image has been assigned.
            if (!StaticImage && !String.IsNullOrWhiteSpace(DataName) && data.ContainsKey(DataName))
            {
                object v = data[DataName];
                // The pattern matches only an actual byte array.
                if (!UseImageInfo && v is byte[] imageData)
                {
                    SaveImageData(imageData);
                    return;
                }

                if (UseImageInfo && v is ImageInfo)
                {
                    var imgInfo = v as ImageInfo;
                    SaveImageInfo(imgInfo);
                    return;
                }
            }
            else if (StaticImage)
            {
                // With no image assigned or loaded this passes null, leaving both slots empty so
                // ClientData falls back to the placeholder.
                this.SaveImageInfo(ImageInfo);
            }
        }

        private void SaveImageData(byte[] imageData)
        {
            // Clearing the other slot keeps at most one image source active; ClientData and
            // GetFile decide by which slot is filled.
            this.selectedImageInfo = null;
            ValueObject = imageData;

        }

        private void SaveImageInfo(ImageInfo imageData)
        {
            // Setting null leaves uniqueImageId unchanged, since only byte arrays renew it.
            this.ValueObject = null;
            this.selectedImageInfo = imageData;
        }
        /// <summary>
        /// Fields specifying how components data consumer connections can work
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                // No connection is described for a static image or an empty name; otherwise the
                // described type follows UseImageInfo.
                if (!StaticImage && !string.IsNullOrEmpty(DataName))
                {
                    if (UseImageInfo)
                        return new DataDescription[] { new DataDescription(new QuameVex(typeof(ImageInfo)), dataName, false, false, true) };

                    return new DataDescription[] { new DataDescription(new QuameVex(typeof(byte)), dataName, true, false, true) };
                }

                return null;
            }
        }
		[PropertyHidden]
		public IDictionary<string, object> ServerData
		{
            get { return null; }
			set
			{
                // Unlike ConsumeData, byte mode lets a non-byte value fall through to the
                // ImageInfo check, so an ImageInfo is accepted even when UseImageInfo is false;
                // ImageInfo mode ignores bytes. The getter always returns null, so GetServerData
                // does too.
                if (value == null)
                    return;

				if (!StaticImage && !String.IsNullOrEmpty(DataName) && value.ContainsKey(DataName))
                {
                    object v = value[DataName];
                    byte[] imageData;
                    if (!UseImageInfo && v != null)
                    {
                        imageData = v as byte[];
                        if (imageData != null)
                        {
                            SaveImageData(imageData);
                            return;
                        }
                    }

                    ImageInfo imgInfo = v as ImageInfo;
                    if (imgInfo != null)
                    {
                        SaveImageInfo(imgInfo);
                    }
                }
            }
		}

		[PropertyHidden]
		public virtual DataPair[] ClientData
		{
			get
			{
				List<DataPair> dataPairs = new List<DataPair>();

				// When neither slot holds anything, a Url-type ImageInfo is created and kept in
				// selectedImageInfo, so later reads reuse it until new data replaces it. The
				// placeholder URL is set only when ShowNoIconWhenImageMissing is false; otherwise
				// ImageUrl is left unset. Trailing slashes on the base URL are trimmed so exactly
				// one precedes the path.
				if (ValueObject == null && selectedImageInfo == null)
				{
					selectedImageInfo = new ImageInfo();
					selectedImageInfo.ImageType = ImageInfoType.Url;

					if (!ShowNoIconWhenImageMissing)
						selectedImageInfo.ImageUrl =
							Settings.GetSettings().PortalBaseUrl.TrimEnd('/') + "/Content/Images/image-no-image.png";
				}

				// Held bytes are never sent inline: the client receives only uniqueImageId, and a
				// change of bytes changes that id.
				if (ValueObject == null && selectedImageInfo != null)
					dataPairs.Add(new DataPair(ComponentId, selectedImageInfo));
				else
					dataPairs.Add(new DataPair(ComponentId, uniqueImageId));

				return dataPairs.ToArray();
			}
			set
			{
				// let the framework not choke on restoring these pairs.. although this control doesn't read them to set
			}
		}
		#endregion

		public override ValidationIssue[] GetValidationIssues()
		{
            List<ValidationIssue> issues = new List<ValidationIssue>();
			issues.AddRange(base.GetValidationIssues());

            // Each issue is Fatal. A non-static image needs a DataName; a static one needs an
            // image, where bytes loaded by Read satisfy the check.
            if (string.IsNullOrEmpty(DataName) && !StaticImage)
            {
                issues.Add(new ValidationIssue(DataName, "Data Name cannot be empty", null, BreakLevel.Fatal, "DataName"));
            }

            if (StaticImage)
            {
                if (ImageInfo == null)
                {
                    issues.Add(new ValidationIssue(ImageInfo, "Image not selected", null, BreakLevel.Fatal, "Image"));
                }
                else if (this.InvalidImage)
                {
                    issues.Add(new ValidationIssue(ImageInfo, "Image is invalid", null, BreakLevel.Fatal, "Image"));
                }
            }

            return issues.ToArray();
        }

        #region ISilverFormDataConsumer Members


        public DataPair[] GetServerStateData()
        {
            // Only ValueObject is saved, so an ImageInfo in selectedImageInfo is not part of this
            // state.
            return new DataPair[] { new DataPair(ComponentId, ValueObject) };
        }

        public void SetServerStateData(IDictionary<string, object> serverStateData)
        {
            // A missing key leaves the current value. Restoring goes through the ValueObject
            // setter, so identical bytes keep uniqueImageId and different bytes renew it.
            if (serverStateData.ContainsKey(ComponentId))
            {
                ValueObject = serverStateData[ComponentId];
            }
        }

        public virtual bool SetServerData(IDictionary<string, object> serverData)
        {
            ServerData = serverData;
            // Returns true whatever the input, including when the setter ignores it.
            return true;
        }

        public IDictionary<string, object> GetServerData()
        {
            return ServerData;
        }
        #endregion
        #region IFileProvider Members

        public Stream GetFile(string fileId)
        {
            // fileId plays no part in the choice; byte mode with held bytes streams them directly.
            if (staticImage == false && useImageInfo == false && ValueObject != null)
            {
                return new MemoryStream(ValueObject as byte[]);
            }

            //Image was input
            if (selectedImageInfo != null && selectedImageInfo.ImageType == ImageInfoType.RawData && selectedImageInfo.RawData != null)
            {
                return new MemoryStream(selectedImageInfo.RawData);
            }

            // With nothing to serve, an empty stream is returned rather than null.
            return new MemoryStream(0);
        }

        public string GetFileName(string fileId)
        {
            // The same fixed name is returned for every fileId.
            string mimeType = "SilverImage";
            return mimeType;
        }

		[PropertyHidden]
		public override KeyTriggerDefinition[] KeyTriggers { get; set; }


        #endregion

        #region IEventProvider Members
		public virtual FormTriggerType[] ProvidedEvents { get; }

        #endregion

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Copies the input into a new list, so the caller's array is not modified.
            List<IORMEntity> newEntities = new List<IORMEntity>(entities);

            // Add any entities requred from static images.
            if (StaticImage)
            {
                // Only a static image contributes an export entity, and only when the helper
                // returns one.
                var exportEntities = TorveNor.Utilities.Data.ImageInfoHelper.GetExportEntityFromImageInfo(ImageInfo);
                if (exportEntities != null)
                {
                    newEntities.Add(exportEntities);
                }
            }

            return newEntities.ToArray();
        }

        /// <summary>
        /// Gets called by the consumed image action to config this control
        /// at runtime
        /// </summary>
        /// <param name="data"></param>
        public void Configure(Dictionary<string, object> data)
        {
            // Only a string under "imageId" has any effect. The component becomes static with a
            // StoredImage, but selectedImageInfo is unchanged, so ClientData keeps returning the
            // previous selection until ConsumeData runs and republishes ImageInfo.
            if (data.ContainsKey("imageId") && data["imageId"] is string imageId)
            {
                this.StaticImage = true;
                this.ImageInfo = new ImageInfo()
                {
                    ImageType = ImageInfoType.StoredImage,
                    ImageId = imageId,
                };
            }
        }
    }
}
