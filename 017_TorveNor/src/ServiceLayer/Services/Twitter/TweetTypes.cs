/*
 * DataContract types for a tweet payload, whose serialized names match the snake_case member names
 * so the serializer maps them directly. Tweet nests contributors, a user and an optional
 * retweeted_status of the same Tweet type. Coordinates and place are exposed publicly as arrays
 * but serialized as single objects through private wrapper properties. TweetEntity and TweetPlace
 * declare no members.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor;
using TorveNor.ServiceLayer;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Twitter
{
    [DataContract]
    public class Tweet
    {
        [DataMember]
        public object annotations { get; set; }
        [DataMember]
        public TweetContributor[] contributors { get; set; }
        /// <summary>
        /// The public array is kept out of serialization; coordinatesItem below stands in for it
        /// under the name "coordinates".
        /// </summary>
        [IgnoreDataMember]
        public TweetCoordinates[] coordinates { get; set; }
        /// <summary>
        /// Reading returns the first element, or null when the array is null or empty; writing
        /// wraps a non-null value in a one-element array. For example, an array of two entries
        /// serializes as only its first entry.
        /// </summary>
        [DataMember(Name = "coordinates")]
        private TweetCoordinates coordinatesItem
        {
            get { return coordinates == null || coordinates.Length == 0 ? null : coordinates[0]; }
            set { coordinates = value == null ? null : new[] { value }; }
        }
        [DataMember]
        public string created_at { get; set; }
        [DataMember]
        public int favorite_count { get; set; }
        [DataMember]
        public bool favorited { get; set; }
        [DataMember]
        public string filter_level { get; set; }
        [DataMember]
        public long id { get; set; }
        [DataMember]
        public string id_str { get; set; }
        [DataMember]
        public string in_reply_to_screen_name { get; set; }
        /// <summary>
        /// Nullable, so a reply id that is absent or null stays null instead of becoming 0.
        /// </summary>
        [DataMember]
        public long? in_reply_to_status_id { get; set; }
        [DataMember]
        public string in_reply_to_status_id_str { get; set; }
        [DataMember]
        public long? in_reply_to_user_id { get; set; }
        [DataMember]
        public string in_reply_to_user_id_str { get; set; }
        [DataMember]
        public string lang { get; set; }
        [IgnoreDataMember]
        public TweetPlace[] place { get; set; }
        /// <summary>
        /// Same single-item wrapping as coordinatesItem: a deserialized place becomes a one-element
        /// array, and a null place leaves the array null.
        /// </summary>
        [DataMember(Name = "place")]
        private TweetPlace placeItem
        {
            get { return place == null || place.Length == 0 ? null : place[0]; }
            set { place = value == null ? null : new[] { value }; }
        }
        [DataMember]
        public bool possibly_sensitive { get; set; }
        [DataMember]
        public int retweet_count { get; set; }
        [DataMember]
        public bool retweeted { get; set; }
        /// <summary>
        /// Reuses Tweet, so a retweet nests the retweeted tweet with the same shape; it stays null
        /// when the payload has no such member.
        /// </summary>
        [DataMember]
        public Tweet retweeted_status { get; set; }
        [DataMember]
        public string source { get; set; }
        [DataMember]
        public string text { get; set; }
        [DataMember]
        public bool truncated { get; set; }
        [DataMember]
        public TweetUser user { get; set; }
        [DataMember]
        public bool withheld_copyright { get; set; }
        [DataMember]
        public string[] withheld_in_countries { get; set; }
        [DataMember]
        public string withheld_scope { get; set; }
    }

    [DataContract]
    public class TweetContributor
    {
        [DataMember]
        public long id { get; set; }
        [DataMember]
        public string id_str { get; set; }
        [DataMember]
        public string screen_name { get; set; }
    }

    [DataContract]
    public class TweetCoordinates
    {
        [DataMember]
        public float[] coordinates { get; set; }
        [DataMember]
        public string type { get; set; }
    }

    [DataContract]
    public class TweetEntity
    {
    }

    /// <summary>
    /// Declares no members, so a place deserializes to an empty instance and its contents are
    /// dropped.
    /// </summary>
    [DataContract]
    public class TweetPlace
    {
    }

    /// <summary>
    /// Only these few user fields are mapped; any other user fields in the payload are not kept on
    /// the object.
    /// </summary>
    [DataContract]
    public class TweetUser
    {
        [DataMember]
        public bool contributors_enabled { get; set; }
        [DataMember]
        public string created_at { get; set; }
        [DataMember]
        public bool default_profile { get; set; }
        [DataMember]
        public bool default_profile_image { get; set; }
        [DataMember]
        public string description { get; set; }
    }
}
