/*
 * Geocodes a postal address through the Google Geocoding XML API and returns a result holding a
 * status message, a count and a list of coordinates with formatted addresses. Geocode builds the
 * query URL from optional parts, loads the XML response and turns its status code into a message
 * through ValidateGeocodeResponseStatus. Only when that message is "Ok" does it read each result
 * element. Web failures are rethrown as BusinessRuleException, while a parse failure inside the
 * loop overwrites Response with the exception message and keeps the coordinates already added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Google
{
	[DataContract]
	[Writable()]
	public class GoogleGeoCoordinate
	{
		private double longitude = 0.0;
		[DataMember]
		[WritableValue()]
		public double Longitude
		{
			get
			{
				return this.longitude;
			}
			set
			{
				this.longitude = value;
			}
		}

		private double latitude = 0.0;
		[DataMember]
		[WritableValue()]
		public double Latitude
		{
			get
			{
				return this.latitude;
			}
			set
			{
				this.latitude = value;
			}
		}

		private string formatedAddress = null;
		[DataMember]
		[WritableValue()]
		public string FormatedAddress
		{
			get
			{
				return this.formatedAddress;
			}
			set
			{
				this.formatedAddress = value;
			}
		}

	}

	/// <summary>
	/// ResultCount is incremented before a node is parsed, so after a parse failure it can be one
	/// higher than CoordinateList.Count.
	/// </summary>
	public class GoogleGeocoderResult
	{
		public List<GoogleGeoCoordinate> CoordinateList = new List<GoogleGeoCoordinate>();
		public int ResultCount = 0;

		public string Response
		{
			get;
			set;
		}
	}

	public class GoogleGeocoder
	{
		// The URL for the Geocoding service
		private const string baseServiceURL = "https://maps.googleapis.com/maps/api/geocode/xml?sensor=false";

		/// <summary>
		/// A null or empty address returns at once with Response "AddressNull" and no request. Only
		/// the address is escaped, while region, postal code and key are appended as given; for
		/// example, "1 Main St" with region "us" yields
		/// "...sensor=false&amp;address=1%20Main%20St&amp;region=us".
		/// </summary>
		public GoogleGeocoderResult Geocode(string address, string region=null, string postalCode=null,string apiKey = null)
		{
			GoogleGeocoderResult googleGeocoderResult = new GoogleGeocoderResult();
			if (String.IsNullOrEmpty(address))
			{
				googleGeocoderResult.Response = "AddressNull";
				return googleGeocoderResult;
			}

			string completeUrl = baseServiceURL;

			if (!String.IsNullOrEmpty(postalCode))
				completeUrl = String.Format("{0}&components=postal_code:{1}", completeUrl, postalCode);
			if (!String.IsNullOrEmpty(address))
				completeUrl = String.Format("{0}&address={1}", completeUrl, Uri.EscapeDataString(address));
			if (!String.IsNullOrEmpty(region))
				completeUrl = String.Format("{0}&region={1}", completeUrl, region);
			if (!String.IsNullOrEmpty(apiKey))
				completeUrl = String.Format("{0}&key={1}", completeUrl, apiKey);


			// Initiate the request for Geocode data.
			HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(completeUrl);

			try
			{
				// Get the Geocode data as an XDocument object.
				XDocument xdoc = XDocument.Load(webRequest.GetResponse().GetResponseStream());
				// The response is parsed twice: the XDocument is used for the status lookup, and
				// this XmlDocument copy is used for the XPath selection of result nodes.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xdoc.ToString());
				XmlNodeList currentRoot = doc.SelectNodes("/GeocodeResponse/result");
				var root = xdoc.Element("GeocodeResponse");
				// If the root or status element is missing, Response stays null and the result
				// loop below is skipped.
				if (root != null)
				{
					var status = root.Element("status");
					if (status != null)
					{
						var statusValue = status.Value;
						googleGeocoderResult.Response = ValidateGeocodeResponseStatus(statusValue, address);
					}
				}

				// This relies on the validator returning exactly "Ok" for the API status "OK".
				if (googleGeocoderResult.Response == "Ok")
				{
					// Convert the string values from the XML result into doubles for
					// the latitude and longitude properties.
					try
					{
						foreach (XmlNode rootNode in currentRoot)
						{
							googleGeocoderResult.ResultCount = googleGeocoderResult.ResultCount + 1;

							// Reads positionally: the first child of geometry, then its first and
							// second children, as latitude and longitude; the invariant culture
							// makes "51.5" parse the same on any machine locale.
							double latitude = Convert.ToDouble(rootNode["geometry"].ChildNodes[0].ChildNodes[0].InnerText, CultureInfo.InvariantCulture);
							double longitude = Convert.ToDouble(rootNode["geometry"].ChildNodes[0].ChildNodes[1].InnerText, CultureInfo.InvariantCulture);

							String formatedAddress = rootNode["formatted_address"].InnerText;
							googleGeocoderResult.CoordinateList.Add(new GoogleGeoCoordinate() { Latitude = latitude, Longitude = longitude, FormatedAddress = formatedAddress });


						}
					}
					catch (Exception e)
					{
						googleGeocoderResult.Response = e.Message;
					}

				}

			}
			catch (WebException ex)
			{
				throw new BusinessRuleException("Unable to resolve this Address. You may be exeeding your Google Cloud API Limit. Please check your Google Account.", ex);
			}


			return googleGeocoderResult;
		}


		/// <summary>
		/// Turns the API status code into the message stored in Response; any code not listed falls
		/// through to the generic unknown-error text.
		/// </summary>
		private string ValidateGeocodeResponseStatus(string status, string address)
		{
			string message;
			switch (status)
			{
				case "ZERO_RESULTS":
					message = String.Format("No coordinates found for address \"{0}\".", address);
					break;
				case "OVER_QUERY_LIMIT":
					message = "Address Is Too Long";
					break;
				case "OK":
					message = "Ok";

					break;
				default:
					message = "Unknown Error.Please try different address";
					break;

			}

			return message;
		}
	}
}
