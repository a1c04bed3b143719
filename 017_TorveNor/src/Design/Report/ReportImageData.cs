/*
 * Describes an image placed in a report: a URL, a size, a size-to-fit flag and a message.
 * Instances are built through the full constructor or through property setters. ToString flattens
 * the values into one tagged string with fields joined by a fixed separator.
 */
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public class ReportImageData
    {
        private String imageUrl;
        private String message;
        private bool sizeToFit;
        /// <summary>
        /// The parameterless constructor keeps -1 for both sizes, so -1 marks a size that was never
        /// given.
        /// </summary>
        private int width = -1, height = -1;

        public ReportImageData(String imageUrl, int width, int height, String message, bool sizeToFit)
        {
            this.imageUrl = imageUrl;
            this.width = width;
            this.height = height;
            this.message = message;
            this.sizeToFit = sizeToFit;
        }
        public ReportImageData() { }

        [DataMember]
        public bool SizeToFit
        {
            get
            {
                return this.sizeToFit;
            }
            set
            {
                this.sizeToFit = value;
            }
        }


        [DataMember]
        public String ImageUrl
        {
            get
            {
                return this.imageUrl;
            }
            set
            {
                this.imageUrl = value;
            }
        }

        [DataMember]
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }

        [DataMember]
        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        [DataMember]
        public String Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
            }
        }

        public override string ToString()
        {
            // The field order differs from the constructor's order: SizeToFit comes before Message
            // here. Example: a.png, 100, 50, message "hi" and size-to-fit true give
            // "__IMAGEDATA:a.png|:|100|:|50|:|True|:|hi".
            return String.Format("__IMAGEDATA:{0}|:|{1}|:|{2}|:|{3}|:|{4}", ImageUrl, Width, Height, SizeToFit, Message);
        }
    }
}
