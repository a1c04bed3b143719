/*
 * Holds the help texts the editor shows for an item, plus a flag that says whether any text was
 * given. Outside deserialization, setting any text property marks the object as not empty. The
 * serializer callbacks switch that side effect off, so a serialized IsEmpty value is kept whatever
 * order the members are read in.
 */
using TorveNor.Utilities;


namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Stores the information needed to display the help square in the editor
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class HelpData
    {
        string shortHelp;
        string longHelp;
        string urlToExternalHelp;
        string linkName;
        bool isEmpty;
        /// <summary>
        /// True only between the OnDeserializing and OnDeserialized callbacks; each text setter
        /// checks it.
        /// </summary>
        bool deserializing;

        [System.Runtime.Serialization.OnDeserializing]
        void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            deserializing = true;
        }

        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            deserializing = false;
        }

        /// <summary>
        /// Starts with IsEmpty true, so an object that is never given any text still reports itself
        /// empty.
        /// </summary>
        public HelpData()
            : this(true)
        {
        }

        /// <summary>
        /// Assigns the fields directly rather than through the setters, and isEmpty keeps its
        /// default of false.
        /// </summary>
        internal HelpData(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
        {
            this.shortHelp = shortHelp;
            this.longHelp = longHelp;
            this.urlToExternalHelp = urlToExternalHelp;
            this.linkName = linkName;
        }

        internal HelpData(bool isEmpty)
        {
            this.isEmpty = isEmpty;
        }

        [System.Runtime.Serialization.DataMember]
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }
        }

        [System.Runtime.Serialization.DataMember]
        public string ShortHelp
        {
            get { return shortHelp; }
            set
            {
                shortHelp = value;
                // Any assignment, null included, clears the empty flag when not deserializing; the
                // other three text setters do the same.
                if (!deserializing) this.IsEmpty = false;
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string LongHelp
        {
            get { return longHelp; }
            set
            {
                longHelp = value;
                if (!deserializing) this.IsEmpty = false;
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string UrlToExternalHelp
        {
            get { return urlToExternalHelp; }
            set
            {
                urlToExternalHelp = value;
                if (!deserializing) this.IsEmpty = false;
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string LinkName
        {
            get { return linkName; }
            set
            {
                linkName = value;
                if (!deserializing) this.IsEmpty = false;
            }
        }
    }
}
