/*
 * Accumulates an HTML page in memory for a print context: text goes into a string builder, and CSS
 * styles and images go into keyed dictionaries. The Add methods append text or insert or replace
 * entries. Embedding an image both stores its bytes under a file name and writes them inline as a
 * base64 img tag. For data-contract serialization, the dictionaries are exposed as DataPair arrays
 * and the text as lines split on '\n', and each setter rebuilds its backing store from the array
 * it receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Page
{
    [DataContract]
    public sealed class HtmlExportContainer
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="context">Context in which the page is being generated.</param>
        public HtmlExportContainer(PrintContext context)
        {
            images = new Dictionary<string, byte[]>();
			styles = new Dictionary<string, string>();
			content = new StringBuilder();
            // The context is stored without a null check and carries no DataMember attribute, so
            // it is not serialized with the container.
            Context = context;
        }

        #region Styles

        private Dictionary<string, string> styles = new Dictionary<string, string>();

        [DataMember]
        public DataPair[] CssStyles
        {
            get
            {
                // Builds a new array on each read, so changing the returned pairs does not touch
                // the registered styles.
                return styles.Select(p => { return new DataPair() { Name = p.Key, OutputValue = p.Value }; }).ToArray();
            }
            set
            {
                if (styles == null)
                    styles = new Dictionary<string, string>();
                else
                    styles.Clear();

                // A null array clears all styles; a null name becomes the empty key, a non-string
                // value becomes an empty string, and a later pair with the same name overwrites an
                // earlier one.
                foreach (DataPair pair in value ?? new DataPair[0])
                    styles[pair.Name ?? string.Empty] = pair.OutputValue as string ?? string.Empty;
            }
        }

        /// <summary>
        /// Checks whether a style is already registered under the given key.
        /// </summary>
        /// <param name="styleKey">Style key</param>
        /// <returns>True if the key is registered.</returns>
        public bool IsCssStyleRegistered(string styleKey)
        {
            // A null key makes the dictionary throw ArgumentNullException rather than return
            // false.
            return styles.ContainsKey(styleKey);
        }

        public void AddOrUpdateCssStyle(string styleKey, string style)
        {
            // Blank or whitespace-only keys and styles are rejected with ArgumentNullException,
            // not only null ones; an existing key is overwritten.
            if (string.IsNullOrWhiteSpace(styleKey))
                throw new ArgumentNullException("styleKey");

            if (string.IsNullOrWhiteSpace(style))
                throw new ArgumentNullException("style");
            
            styles[styleKey] = style;
        }

        #endregion

        #region Images

		private Dictionary<string, byte[]> images = new Dictionary<string, byte[]>();

        [DataMember]
        public DataPair[] Images
        {
            get
            {
                return images.Select(p => { return new DataPair() { Name = p.Key, OutputValue = p.Value }; }).ToArray();
            }
            set
            {
                if (images == null)
                    images = new Dictionary<string, byte[]>();
                else
                    images.Clear();

                // Values that are not byte arrays are stored as empty arrays, even though
                // AddOrUpdateImage never accepts an empty image.
                foreach (DataPair pair in value ?? new DataPair[0])
                    images[pair.Name ?? string.Empty] = pair.OutputValue as byte[] ?? new byte[0];
            }
        }

        /// <summary>
        /// Checks whether an image is already registered under the given key.
        /// </summary>
        /// <param name="imageKey">Image key</param>
        /// <returns>True if the key is registered.</returns>
        public bool IsImageRegistered(string imageKey)
        {
            return images.ContainsKey(imageKey);
        }

        public void AddOrUpdateImage(string imageKey, byte[] image)
        {
            if (string.IsNullOrWhiteSpace(imageKey))
                throw new ArgumentNullException("imageKey");

            // Empty arrays are rejected the same way as null ones.
            if (image == null || image.Length == 0)
                throw new ArgumentNullException("image");

            images[imageKey] = image;
        }
        #endregion


        #region Content

        private StringBuilder content = new StringBuilder();
        
        [DataMember]
        public string[] ContentLines
        {
            // AppendLine ends each line with Environment.NewLine, so the split leaves a trailing
            // empty element, and on Windows each line keeps its '\r'; for example, after
            // AddContent("a") on Windows this returns ["a\r", ""].
            get { return content.ToString().Split('\n'); }
            // Replaces the whole buffer; a null array leaves it empty.
            set { content = new StringBuilder(string.Join("\n", value ?? new string[0])); }
        }

        public string Content { get { return content.ToString(); } }
        public int ContentLength { get { return content.Length; } }

        /// <summary> 
        /// Appends the html text as a line to the document currently being generated.
        /// Empty or whitespace text is ignored.
        /// </summary>
        /// <param name="htmlText">the HTML text</param>
        public void AddContent(String htmlText)
        {
            // Blank text is dropped here, while AddHtmlContentLine appends it as an empty line.
            if (String.IsNullOrWhiteSpace(htmlText))
            {
                return;
            }
            content.AppendLine(htmlText);
        }

        public void AddHtmlContentLine(string format, params object[] args)
        {
            // Formatting runs only when arguments are given, so AddHtmlContentLine("a {b}")
            // appends the braces literally, while with arguments any literal braces must be
            // doubled.
            if (args != null && args.Length > 0)
                format = string.Format(format, args);
            content.AppendLine(format);
        }

        public void AddHtmlContent(string format, params object[] args)
        {
            if (args != null && args.Length > 0)
                format = string.Format(format, args);
            // No line break is added, so consecutive calls run together on one line.
            content.Append(format);
        }

        public void AddContent(byte[] image, string imageFileName, Int32 width, Int32 height)
        {
            if (image == null || image.Length == 0)
                throw new ArgumentNullException("image");

            // The bytes are registered first, so a blank file name throws before anything is
            // appended; a repeated name replaces the stored image but still appends a second tag.
            AddOrUpdateImage(imageFileName, image);
            // The data URI always declares PNG, whatever format the bytes are actually in.
            String base64String = Convert.ToBase64String(image);
            // Size attributes are written only when both dimensions are positive; width 100 with
            // height 0 gives a bare tag.
            if (width > 0 && height > 0)
            {
                content.AppendFormat("<img src=\"data:image/png;base64,{0}\" width=\"{1}\" height=\"{2}\" />", base64String, width, height);
            }
            else
            {
                content.AppendFormat("<img src=\"data:image/png;base64,{0}\" />", base64String);
            }
        }
        #endregion

        /// <summary>
        /// Access to context in which page is being generated.
        /// </summary>
        public PrintContext Context { get; private set; }
    }
}
