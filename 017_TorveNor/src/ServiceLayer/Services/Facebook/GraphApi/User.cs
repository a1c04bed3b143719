/*
 * Maps a Graph API user JSON response onto the User data contract with DataContractJsonSerializer.
 * GraphApiUtilities does the conversion, and FacebookService.GetUser calls it.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace TorveNor.ServiceLayer.Services.Facebook.GraphApi
{
	internal static class GraphApiUtilities{
		#region methods
 
        public static T DeserializeJson<T>(string json) where T : class
        {
            // The string is turned into UTF-16 bytes, and the JSON reader detects that encoding
            // from the byte stream.
            using(MemoryStream readStream = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                DataContractJsonSerializer serial = new DataContractJsonSerializer(typeof(T));
                // "as T" gives null rather than throwing if the result is not a T. Malformed JSON
                // makes ReadObject throw a SerializationException.
                return serial.ReadObject(readStream) as T;
            }
        }
		
		#endregion
	}

	[DataContract]
	public class User
	{
		#region properties
		
		/// <summary>
		/// Each Name must match its JSON key exactly. A property with no matching key stays null.
		/// </summary>
		[DataMember(Name="id")]
		public string Id{ get; set; }
		
		[DataMember(Name="name")]
		public string Name{ get; set; }
		
		[DataMember(Name="first_name")]
		public string FirstName{ get; set; }
		
		[DataMember(Name="last_name")]
		public string LastName{ get; set; }
		
		[DataMember(Name="gender")]
		public string Gender{ get; set; }
		
		[DataMember(Name="locale")]
		public string Locale{ get; set; }
		
		[DataMember(Name="link")]
		public string Link{ get; set; }
		
		[DataMember(Name="timezone")]
		public string Timezone{ get; set; }
		
		[DataMember(Name="verified")]
		public string Verified{ get; set; }
		
		[DataMember(Name="updated_time")]
		public string UpdatedTime{ get; set; }
		
		[DataMember(Name="third_party_id")]
		public string ThirdPartyId{ get; set; }

		[DataMember(Name = "email")]
		public string Email { get; set; }
		
		#endregion
	}
}
