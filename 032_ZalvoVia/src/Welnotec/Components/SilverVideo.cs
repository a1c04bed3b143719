using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Forms;
using TorveNor.Data.DataTypes;
using System.IO;
using System.Data;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// Video control whose source is either an uploaded file or a URL, chosen by PickVideoFile.
    /// </summary>
    [WritableAttribute]
    public class SilverVideo : ContentBase<object>, IReadComplete
    {
        byte[] videoFile;
        string videoURL;

        bool pickVideoFile = false;

        [WritableValueAttribute]
        private FileData fileData;

        string cssClass;

        /// <summary>
        /// The raw video bytes are stored under "VideoData" on top of the base fields, so Read and
        /// Save must use the same key.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            videoFile = stream.GetValue<byte[]>("VideoData");
        }
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            stream.Add("VideoData", videoFile);
        }

        [PropertyHidden]
        public override int TabOrder
        {
            get;
            set;
        }

        /// <summary>
        /// When true the designer shows Video File; when false it shows Video URL.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Pick Video File", new string[] { "Video Data" })]
        public bool PickVideoFile
        {
            get
            {
                return pickVideoFile;
            }
            set
            {
                this.ChangeProperty(ref pickVideoFile, value, "PickVideoFile");
            }
        }

        [WritableValue]
        [PropertyHidden]
        public byte[] VideoData
        {
            get
            {
                return videoFile;
            }
            set {
                videoFile = value;
            }
        }

        [PropertyClassification(1, "Video File", new string[] { "Video Data" })]
        [PropertyHiddenByValue("PickVideoFile", true, false)]
        public FileData FileData
        {
            get { return fileData; }
            set
            {
                // Copies the file contents into VideoData before storing the file, so the bytes
                // that get saved always match the chosen file.
                VideoData = value == null ? null : value.Contents;
                this.ChangeProperty(ref fileData, value, "FileData");
            }
        }
        /// <summary>
        /// After loading, only the bytes have been restored, so the file wrapper is rebuilt from
        /// them under the fixed name "File".
        /// </summary>
        public void ReadComplete()
        {
            if (VideoData != null && FileData == null)
            {
                FileData = new FileData("File", VideoData);
            }
        }


        [WritableValue]
        [PropertyClassification(1, "Video URL", new string[] { "Video Data" })]
        [PropertyHiddenByValue("PickVideoFile", true, true)]
        public string VideoURL
        {
            get
            {
                return videoURL;
            }
            set
            {
                this.ChangeProperty(ref videoURL, value, "VideoURL");
            }
        }


        /// <summary>
        /// Display-only note for the designer; assignments to it are ignored.
        /// </summary>
        [ReadonlyEditor()]
        [PropertyClassification(1, "Supported Format", new string[] { "Video Data" })]
        public string SupportedFormat
        {
            get
            {
                return "Video control supports only .mp4 format.";
            }
            set
            {
            }
        }

        [PropertyHidden]
        public override bool ShowKeyTriggers
        {
            get
            {
                return false;
            }
        }

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public virtual string CssClass
		{
			get { return cssClass; }
			set {
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

        /// <summary>
        /// The video source is chosen in the designer (file or URL), so the video itself reads no
        /// flow data; derived controls add their own inputs.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                return new DataDescription[0];
            }
        }

        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            // Nothing to take from the data: the source does not come from the flow.
        }

        /// <summary>
        /// The video holds no runtime value of its own, so it sends no pairs to the client.
        /// </summary>
        [PropertyHidden]
        public virtual DataPair[] ClientData
        {
            get
            {
                return new DataPair[0];
            }
            set
            {
                // let the framework not choke on restoring these pairs.. although this control doesn't read them to set
            }
        }

        /// <summary>
        /// Returns false: the video has no server data to take, derived controls report their own.
        /// </summary>
        public virtual bool SetServerData(IDictionary<string, object> serverData)
        {
            return false;
        }
    }
}
