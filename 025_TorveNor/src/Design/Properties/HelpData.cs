using TorveNor.Design;
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Holds the definition of one help setting for either a custom property editor or a help key. 
    /// </summary>
    [DataContract]
    public sealed class HelpData
    {
        private string shortHelp;
        private string longHelp;
        private string urlToExternalHelp;
        private string linkName;
        /// <summary>
        /// Starts true only for instances built through the parameterless or bool ctor.
        /// </summary>
        private bool isEmpty;
        private bool deserializing;

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            deserializing = true;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            deserializing = false;
        }

        public HelpData()
            : this(true)
        {
        }

        /// <summary>
        /// A shorthand ctor to build an initial HelpData as well as 
        /// automatically toggle the flag that says it is not empty.  
        /// Not necessary if the caller sets all four of the properties is uses.
        /// </summary>
        /// <param name="shortHelp">The short description of what this property is.</param>
        /// <param name="longHelp">The long description of what this property is.</param>
        /// <param name="urlToExternalHelp">A URL that points to external help for this property.</param>
        /// <param name="linkName">The name of the link defined by the urlToExternalHelp.</param>
        internal HelpData(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
        {
            // These fields bypass the setters, so isEmpty stays false here from its default.
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }
        internal HelpData(bool isEmpty)
        {
            this.isEmpty = isEmpty;
        }
        /// <summary>
        /// True if this help has no values in any of the four help properties. False otherwise.
        /// </summary>
        [DataMember]
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }

        }
        /// <summary>
        /// The short descriptoin of what this property is.
        /// </summary>
        [DataMember]
        public string ShortHelp
        {
            get { return shortHelp; }
            set 
            { 
                shortHelp = value;
                // Any assignment, even null, marks the help as not empty.
                if (!deserializing) IsEmpty = false;
            }

        }

        /// <summary>
        /// the long description of what this property is.
        /// </summary>
        [DataMember]
        public string LongHelp
        {
            get { return longHelp; }
            set 
            { 
                longHelp = value;
                if (!deserializing) IsEmpty = false;
            }

        }

        /// <summary>
        /// A URL that points to external help for this property.
        /// </summary>
        [DataMember]
        public string UrlToExternalHelp
        {
            get { return urlToExternalHelp; }
            set 
            { 
                urlToExternalHelp = value;
                if (!deserializing) IsEmpty = false;
            }

        }

        /// <summary>
        /// The name of the link that is pointed at by UrlToExternalHelp.
        /// </summary>
        [DataMember]
        public string LinkName
        {
            get { return linkName; }
            set 
            { 
                linkName = value;
                if (!deserializing) IsEmpty = false;
            }

        }

    }
}
