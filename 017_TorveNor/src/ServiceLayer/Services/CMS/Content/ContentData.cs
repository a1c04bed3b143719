using System;
using System.IO;
using System.Linq;

using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// This is the class used to hold all of the data for the content.
    /// 
    /// 
    /// </summary>
    [WritableAttribute]
    [ExportableAttribute()]
    [ExtensionForType(typeof(Folder.Folder))]
    public class ContentData : AbstractEntityExtensionData, ICloneable
    {
        #region Fields

        /// <summary>
        /// A string containing the path of the page relevant to the site system, i.e. "/Products/iPhone" or
        /// "/Services/Tech-Support/".
        /// 
        /// **What's this actually used for?**
        /// 
        ///  This is the path that a portal service passes to the content service to request the content to display. And it's needed
        /// for the content service to know which page to get for like parent lookups and other stuff like that. So it is relative to 
        /// the way the site structure is linked together, not the file system based folder page structure.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string sitePath;
        /// <summary>
        /// The html title of the page
        /// </summary>
        [WritableValue]
        [ORMField]
        private string title;
        /// <summary>
        /// The html description of the page
        /// </summary>
        [WritableValue]
        [ORMField]
        private string description;
        /// <summary>
        /// A string containing the path of an image to show in the navigation link for the page.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string iconName;
        /// <summary>
        /// This is the order within the folder containing the page of all of the pages and folders.
        /// </summary>
        [WritableValue]
        [ORMField("content_order", OldNameWasDefault = true)]
        private int order = 0;
        /// <summary>
        /// If true displays the page in the normal navigation; otherwise, hides the page so it is not navigable.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool _hidden;

        /// <summary>
        /// This defines if this page should be editable inside of the editor.
        /// This only has effect inside of the production.  
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool editableInEditor = true;

        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string contentData1;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData2;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData3;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData4;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData5;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData6;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData7;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData8;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData9;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData10;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData11;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData12;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData13;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData14;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData15;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData16;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData17;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData18;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData19;
        /// <summary>
        /// The content attached to the page.
        /// 
        /// These are custom fields that can be used in any manner.
        /// Their content / contents is just a string.
        /// 
        /// 
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string contentData20;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl1;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl2;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl3;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl4;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl5;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl6;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl7;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl8;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl9;
        /// <summary>
        /// The path of an image that can be used in any manner. 
        /// This is mostly used as a main image for a page.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string imageUrl10;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent1 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent2 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent3 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent4 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent5 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent6 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent7 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent8 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent9 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent10 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent11 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent12 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent13 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent14 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent15 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent16 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent17 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent18 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent19 = false;
        /// <summary>
        /// *Deprecated* Used to show raw data in an html page instead of treating it as html
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool showRawHtmlContent20 = false;
        /// <summary>
        /// True if the page is currently published. This means that a flat html page is
        /// published to an accessible directory and any requests for that content
        /// is actually served that flat html page instead of going though the normal
        /// content service.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool isPublished = false;
        /// <summary>
        /// This notes the last state of isPublished to seee if it has changed
        /// </summary>
        private bool oldIsPublished;

        /// <summary>
        /// The keywords that the search can use when looking for content.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string keywords;
        /// <summary>
        /// Array used to store the list of keywords.
        /// </summary>
        private string[] _keywords;

        /// <summary>
        /// Where this page is published to (relative to where ever the publish directory is)
        /// </summary>
        [ORMField]
        [WritableValue]
        private string publishPath;
        /// <summary>
        /// The id of the template this will represent. 
        /// </summary>
        [WritableValue]
        [ORMField]
        private string templateID;
        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the keywords for the page.
        /// </summary>
        public string[] Keywords
        {
            get
            {
                // The stored keywords string is split on CRLF only the first time it is read, and
                // the array is cached until the setter replaces it. A null string gives an empty
                // array. Empty entries are dropped, so "a\r\n\r\nb" reads back as ["a", "b"].
                if (_keywords == null)
                    _keywords = (keywords ?? "").Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                return _keywords;
            }
            set
            {
                // The array is stored as one CRLF-joined string, so ["a", "b"] is saved as
                // "a\r\nb". A null array is saved as an empty string. Because empty entries are
                // dropped on split, ["a", "", "b"] comes back as ["a", "b"] once the cache is
                // rebuilt from the stored string.
                keywords = String.Join("\r\n", value ?? new string[0]);
                // The cache holds the caller's own array. If it is set to null, the next get
                // re-splits the stored empty string and returns an empty array.
                _keywords = value;
            }
        }

        public bool IsPublished
        {
            get
            {
                return isPublished;
            }
            set
            {
                // This setter leaves oldIsPublished untouched. The difference between the two is
                // what AfterSave uses to decide between a publish/unpublish cascade and a plain
                // republish.
                isPublished = value;
            }
        }
        /// <summary>
        /// Where this file is stored on the disc and webserver.
        /// </summary>
        public string PublishPath
        {
            get { return publishPath; }
            set { publishPath = value; }
        }

        /// <summary>
        /// gets if the publish, or un-publish, options have changed.
        /// </summary>
        public bool IsPublishHasChanged
        {
            get
            {
                // The baseline is taken in AfterRead and again at the end of AfterSave. An
                // instance that was never read starts with a baseline of false, so setting it to
                // published counts as a change on its first save.
                return this.isPublished != oldIsPublished;
            }
        }
        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        public string TemplateId
        {
            get
            {
                return templateID;
            }
            set
            {
                this.templateID = value;
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        /// <summary>
        /// Gets or sets the icon name.
        /// </summary>
        public string IconName
        {
            get
            {
                return iconName;
            }
            set
            {
                iconName = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 1.
        /// </summary>
        public string ContentData1
        {
            get
            {
                return contentData1;
            }
            set
            {
                contentData1 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 2.
        /// </summary>
        public string ContentData2
        {
            get
            {
                return contentData2;
            }
            set
            {
                contentData2 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 3.
        /// </summary>
        public string ContentData3
        {
            get
            {
                return contentData3;
            }
            set
            {
                contentData3 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 4.
        /// </summary>
        public string ContentData4
        {
            get
            {
                return contentData4;
            }
            set
            {
                contentData4 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 5.
        /// </summary>
        public string ContentData5
        {
            get
            {
                return contentData5;
            }
            set
            {
                contentData5 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 6.
        /// </summary>
        public string ContentData6
        {
            get
            {
                return contentData6;
            }
            set
            {
                contentData6 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 7.
        /// </summary>
        public string ContentData7
        {
            get
            {
                return contentData7;
            }
            set
            {
                contentData7 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 8.
        /// </summary>
        public string ContentData8
        {
            get
            {
                return contentData8;
            }
            set
            {
                contentData8 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 9.
        /// </summary>
        public string ContentData9
        {
            get
            {
                return contentData9;
            }
            set
            {
                contentData9 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 10.
        /// </summary>
        public string ContentData10
        {
            get
            {
                return contentData10;
            }
            set
            {
                contentData10 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 11.
        /// </summary>
        public string ContentData11
        {
            get
            {
                return contentData11;
            }
            set
            {
                contentData11 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 12.
        /// </summary>
        public string ContentData12
        {
            get
            {
                return contentData12;
            }
            set
            {
                contentData12 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 13.
        /// </summary>
        public string ContentData13
        {
            get
            {
                return contentData13;
            }
            set
            {
                contentData13 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 14.
        /// </summary>
        public string ContentData14
        {
            get
            {
                return contentData14;
            }
            set
            {
                contentData14 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 15.
        /// </summary>
        public string ContentData15
        {
            get
            {
                return contentData15;
            }
            set
            {
                contentData15 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 16.
        /// </summary>
        public string ContentData16
        {
            get
            {
                return contentData16;
            }
            set
            {
                contentData16 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 17.
        /// </summary>
        public string ContentData17
        {
            get
            {
                return contentData17;
            }
            set
            {
                contentData17 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 18.
        /// </summary>
        public string ContentData18
        {
            get
            {
                return contentData18;
            }
            set
            {
                contentData18 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 19.
        /// </summary>
        public string ContentData19
        {
            get
            {
                return contentData19;
            }
            set
            {
                contentData19 = value;
            }
        }
        /// <summary>
        /// Gets or sets the content data at position 20.
        /// </summary>
        public string ContentData20
        {
            get
            {
                return contentData20;
            }
            set
            {
                contentData20 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 1.
        /// </summary>
        public string FileUrl1
        {
            get
            {
                return imageUrl1;
            }
            set
            {
                imageUrl1 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 2.
        /// </summary>
        public string FileUrl2
        {
            get
            {
                return imageUrl2;
            }
            set
            {
                imageUrl2 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 3.
        /// </summary>
        public string FileUrl3
        {
            get
            {
                return imageUrl3;
            }
            set
            {
                imageUrl3 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 4.
        /// </summary>
        public string FileUrl4
        {
            get
            {
                return imageUrl4;
            }
            set
            {
                imageUrl4 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 5.
        /// </summary>
        public string FileUrl5
        {
            get
            {
                return imageUrl5;
            }
            set
            {
                imageUrl5 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 6.
        /// </summary>
        public string FileUrl6
        {
            get
            {
                return imageUrl6;
            }
            set
            {
                imageUrl6 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 7.
        /// </summary>
        public string FileUrl7
        {
            get
            {
                return imageUrl7;
            }
            set
            {
                imageUrl7 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 8.
        /// </summary>
        public string FileUrl8
        {
            get
            {
                return imageUrl8;
            }
            set
            {
                imageUrl8 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 9.
        /// </summary>
        public string FileUrl9
        {
            get
            {
                return imageUrl9;
            }
            set
            {
                imageUrl9 = value;
            }
        }
        /// <summary>
        /// Path of a file at position 10.
        /// </summary>
        public string FileUrl10
        {
            get
            {
                return imageUrl10;
            }
            set
            {
                imageUrl10 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 1.
        /// </summary>
        public bool ShowRawHtmlContent1
        {
            get
            {
                return showRawHtmlContent1;
            }
            set
            {
                showRawHtmlContent1 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 2.
        /// </summary>
        public bool ShowRawHtmlContent2
        {
            get
            {
                return showRawHtmlContent2;
            }
            set
            {
                showRawHtmlContent2 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 3.
        /// </summary>
        public bool ShowRawHtmlContent3
        {
            get
            {
                return showRawHtmlContent3;
            }
            set
            {
                showRawHtmlContent3 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 4.
        /// </summary>
        public bool ShowRawHtmlContent4
        {
            get
            {
                return showRawHtmlContent4;
            }
            set
            {
                showRawHtmlContent4 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 5.
        /// </summary>
        public bool ShowRawHtmlContent5
        {
            get
            {
                return showRawHtmlContent5;
            }
            set
            {
                showRawHtmlContent5 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 6.
        /// </summary>
        public bool ShowRawHtmlContent6
        {
            get
            {
                return showRawHtmlContent6;
            }
            set
            {
                showRawHtmlContent6 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 7.
        /// </summary>
        public bool ShowRawHtmlContent7
        {
            get
            {
                return showRawHtmlContent7;
            }
            set
            {
                showRawHtmlContent7 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 8.
        /// </summary>
        public bool ShowRawHtmlContent8
        {
            get
            {
                return showRawHtmlContent8;
            }
            set
            {
                showRawHtmlContent8 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 9.
        /// </summary>
        public bool ShowRawHtmlContent9
        {
            get
            {
                return showRawHtmlContent9;
            }
            set
            {
                showRawHtmlContent9 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 10.
        /// </summary>
        public bool ShowRawHtmlContent10
        {
            get
            {
                return showRawHtmlContent10;
            }
            set
            {
                showRawHtmlContent10 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 11.
        /// </summary>
        public bool ShowRawHtmlContent11
        {
            get
            {
                return showRawHtmlContent11;
            }
            set
            {
                showRawHtmlContent11 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 12.
        /// </summary>
        public bool ShowRawHtmlContent12
        {
            get
            {
                return showRawHtmlContent12;
            }
            set
            {
                showRawHtmlContent12 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 13.
        /// </summary>
        public bool ShowRawHtmlContent13
        {
            get
            {
                return showRawHtmlContent13;
            }
            set
            {
                showRawHtmlContent13 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 14.
        /// </summary>
        public bool ShowRawHtmlContent14
        {
            get
            {
                return showRawHtmlContent14;
            }
            set
            {
                showRawHtmlContent14 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 15.
        /// </summary>
        public bool ShowRawHtmlContent15
        {
            get
            {
                return showRawHtmlContent15;
            }
            set
            {
                showRawHtmlContent15 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 16.
        /// </summary>
        public bool ShowRawHtmlContent16
        {
            get
            {
                return showRawHtmlContent16;
            }
            set
            {
                showRawHtmlContent16 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 17.
        /// </summary>
        public bool ShowRawHtmlContent17
        {
            get
            {
                return showRawHtmlContent17;
            }
            set
            {
                showRawHtmlContent17 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 18.
        /// </summary>
        public bool ShowRawHtmlContent18
        {
            get
            {
                return showRawHtmlContent18;
            }
            set
            {
                showRawHtmlContent18 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 19.
        /// </summary>
        public bool ShowRawHtmlContent19
        {
            get
            {
                return showRawHtmlContent19;
            }
            set
            {
                showRawHtmlContent19 = value;
            }
        }

        /// <summary>
        /// (Deprecated) Gets or sets the show raw HTML at position 20.
        /// </summary>
        public bool ShowRawHtmlContent20
        {
            get
            {
                return showRawHtmlContent20;
            }
            set
            {
                showRawHtmlContent20 = value;
            }
        }
        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        /// <summary>
        /// Readonly property to access the site path, calculated from the entityid if null.
        /// </summary>
        public string SitePath
        {
            get 
            {
                // The path is computed at most once and then cached. While EntityId is null,
                // nothing is computed and null is returned, so callers must handle a null path for
                // pages that have not been saved yet.
                if(sitePath == null && EntityId != null)
                {
                    // The calculated value is kept in the field, so later reads, including the one
                    // in AfterDelete, do not recalculate it.
                    sitePath = ContentService.CalcPageSitePath(EntityId);
                }
                return sitePath; 
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [hidden].
        /// </summary>
        /// <value><c>true</c> if [hidden]; otherwise, <c>false</c>.</value>
        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }
        #endregion

        #region Save and Delete

        /// <summary>
        /// Add pre-save functionality
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            // The path is recomputed on every save rather than trusted from the cache, so a path
            // cached before the save is replaced.
            if (EntityId != null)                                                                                 // This would occur at first creation before the entity has been saved.
                sitePath = ContentService.CalcPageSitePath(EntityId);   // Helpful to cache this. AfterSave, EntityId is null so can't recalc if needed. Sitepath property does the recalc if its null.
            else
                sitePath = null;                                                                                        // Making sure it doesn't try to cache the sitepath before the page has stabilized.
        }

        /// <summary>
        /// Add post-save functionality
        /// </summary>
        public override void AfterSave()
        {
            Log log = new Log("CMS");
            // Without an EntityId, link updates and all publishing are skipped, but the publish
            // baseline below is still reset.
            if(EntityId != null)
            {
                // Links are updated before publishing, so any page written out below is built from
                // the updated links.
                LinksHelper.UpdateLinksOnPageChanged(EntityId);
                // A change of state cascades through the tree. Publishing also publishes the
                // parents, and unpublishing also removes the sub pages.
                if (IsPublishHasChanged)
                {
                    if (IsPublished)
                        Helper.PublishPageAndParents(EntityId);
                    else
                        Helper.UnPublishPageAndSubPages(EntityId);
                }
                else
                {
                    // When the published state did not change, a page that is already published is
                    // written out again on every save, so the published copy follows the saved
                    // content. An unpublished page is left alone.
                    if (IsPublished)
                    {
                        log.LogDebug(null, "publishing page '{0}'", EntityId);
                        // Only this page is rewritten here, into the publishing directory that the
                        // content service returns at save time.
                        ContentPublisher.PublishPage(EntityId, ContentService.GetPublishingDirectory());
                    }
                }
            }
            // The baseline is reset only after the publish actions have run. Moving this earlier
            // would make IsPublishHasChanged always false inside this method. Leaving it out would
            // repeat the cascade on every later save.
            oldIsPublished = isPublished;
            // The base class runs after the CMS work.
            base.AfterSave();
        }

        /// <summary>
        /// This is the method that fires just after this instance is constructed from the database.
        /// 
        /// <b>use this and Note</b>: <b>AfterRead</b> is triggered when this instance is refreshed NOT just when
        /// it is constructed.
        /// </summary>
        public override void AfterRead()
        {
            // Every refresh resets the baseline. A publish flag changed in memory but not saved
            // before a refresh is therefore no longer seen as a change.
            base.AfterRead();
            oldIsPublished = isPublished;
        }

        /// <summary>
        /// Add post-delete functionality
        /// </summary>
        public override void AfterDelete()
        {
            // Links are updated even when the page was never published.
            if (EntityId != null)
                LinksHelper.UpdateLinksOnPageDeleted(EntityId);

            // The published file is removed only if this instance says it is published. Its
            // location comes from SitePath, which is calculated from EntityId here if it was not
            // cached earlier.
            if (IsPublished && EntityId != null)
                ContentPublisher.DeletePublishedPage(SitePath, ContentService.GetPublishingDirectory());

            // The base class runs after the CMS cleanup.
            base.AfterDelete();
        }

        #endregion

        /// <inheritdoc />
        public object Clone()
        {
            // This creates a new, unsaved instance holding only the members listed below. The
            // clone's publish baseline is false, so a clone copied from a published page reports
            // IsPublishHasChanged as true until it is read or saved.
            return new ContentData
            {
                FileUrl1 = this.FileUrl1,
                FileUrl2 = this.FileUrl2,
                FileUrl3 = this.FileUrl3,
                FileUrl4 = this.FileUrl4,
                FileUrl5 = this.FileUrl5,
                FileUrl6 = this.FileUrl6,
                FileUrl7 = this.FileUrl7,
                FileUrl8 = this.FileUrl8,
                FileUrl9 = this.FileUrl9,
                FileUrl10 = this.FileUrl10,
                ContentData1 = this.ContentData1,
                ContentData2 = this.ContentData2,
                ContentData3 = this.ContentData3,
                ContentData4 = this.ContentData4,
                ContentData5 = this.ContentData5,
                ContentData6 = this.ContentData6,
                ContentData7 = this.ContentData7,
                ContentData8 = this.ContentData8,
                ContentData9 = this.ContentData9,
                ContentData10 = this.ContentData10,
                ContentData11 = this.ContentData11,
                ContentData12 = this.ContentData12,
                ContentData13 = this.ContentData13,
                ContentData14 = this.ContentData14,
                ContentData15 = this.ContentData15,
                ContentData16 = this.ContentData16,
                ContentData17 = this.ContentData17,
                ContentData18 = this.ContentData18,
                ContentData19 = this.ContentData19,
                ContentData20 = this.ContentData20,
                Keywords = Keywords,
                editableInEditor = editableInEditor,
                iconName = iconName,
                isPublished = isPublished,
                order = order,
                TemplateId = TemplateId
            };
        }

        /// <summary>
        /// Content data is not user settable.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                // This is a constant, so content data is never treated as a user-settable
                // extension, whatever its state.
                return false;
            }
        }
    }
}
