using TorveNor;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using System.Web.Script.Serialization;
using Decisions.HubSpot.DataTypes;
using TorveNor.Design.Properties.Attributes;

namespace Decisions.HubSpot
{
    /// <summary>
    /// Every public static method here is registered as a workflow step under the
    /// Integration/HubSpot folder, so renaming a method or parameter changes what flow designers
    /// see.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "Integration/HubSpot")]
    public class HubSpotSteps
    {
        #region Company Methods

        static TorveNor.Log LOG = new TorveNor.Log("HubSpot Module");

        /// <summary>
        /// Gets the company for the given Id
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public static Company GetCompanyById([TokenPickerAttribute] string TokenId, int CompanyId)
        {
            // The id is the only thing that selects the record; no properties list is sent, so the
            // returned company carries whatever the service includes by default.
            DynamicDataRow resultRecord = HubSpotAdvancedSteps.RunHubSpotQuerySingleResult(TokenId, "/companies/v2/companies/" + CompanyId.ToString(), string.Empty);
            return new Company(resultRecord);
        }

        /// <summary>
        /// Gets all the companies
        /// </summary>
        /// <param name="ExtraPropertiesToGet">List adding additional properties to return</param>
        /// <param name="Offset">String contains parameters to identify position in list of companies. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Max number of companies to return 0 for no max</param>
        /// <returns></returns>
        public static Company[] GetAllCompanies([TokenPickerAttribute] string TokenId, string[] ExtraPropertiesToGet = null, string Offset = "", int Count = 0)
        {
            // Parts are joined with "&" at the end, so each entry must be a complete name=value
            // pair without a leading separator.
            List<string> ParameterList = new List<string>();
            List<string> properties = new List<string>(Company.DefaultProperties);
            if (ExtraPropertiesToGet != null)
                properties = properties.Union(ExtraPropertiesToGet).ToList();
            // Repeats the key once per property, e.g. name and city give
            // "properties=name&properties=city". The names are not URL-encoded, so a name holding
            // "&" or "=" would split the query.
            ParameterList.Add("properties=" + string.Join("&properties=", properties));

            // An empty or null offset means the first page; a non-empty one is passed through
            // unchanged as the continuation marker.
            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("offset=" + Offset);
            // Zero or a negative count sends no limit, leaving the page size to the service.
            if(Count > 0)
                ParameterList.Add("limit=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());
            // Companies are read from "companies", the next marker from "offset" and the continue
            // flag from "has-more"; these names must match what this endpoint returns.
            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/companies/v2/companies/paged", Parameters, "companies", "offset", "has-more");
            List<Company> Companies = new List<Company>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Companies.Add(new Company(eachRecord));
            }
            return Companies.ToArray();
        }

        /// <summary>
        /// Gets a List of companies that have been recently created
        /// </summary>
        /// <param name="Offset">String contains parameters to identify position in list of companies. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Number of companies to return. On an $Ofset query returns the next batch. The max that can be returned is 250.</param>
        /// <returns></returns>
        public static Company[] GetRecentlyCreatedCompanies([TokenPickerAttribute] string TokenId, string Offset = "", int Count = 0)
        {
            List<string> ParameterList = new List<string>();

            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("offset=" + Offset);
            if (Count > 0)
                ParameterList.Add("count=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());
            // The recent endpoints return their rows under "results" with a camel-case "hasMore"
            // flag, unlike the paged list.
            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/companies/v2/companies/recent/created", Parameters, "results", "offset", "hasMore");
            List<Company> Companies = new List<Company>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Companies.Add(new Company(eachRecord));
            }
            return Companies.ToArray();
        }
        /// <summary>
        /// Gets a List of companies that have been recently modified
        /// </summary>
        /// <param name="Offset">String contains parameters to identify position in list of companies. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Number of companies to return. On an $Ofset query returns the next batch. The max that can be returned is 250.</param>
        /// <returns></returns>
        public static Company[] GetRecentlyModifiedCompanies([TokenPickerAttribute] string TokenId, string Offset = "", int Count = 0)
        {
            List<string> ParameterList = new List<string>();
            
            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("offset=" + Offset);
            if (Count > 0)
                ParameterList.Add("count=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());

            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/companies/v2/companies/recent/modified", Parameters, "results", "offset", "hasMore");
            List<Company> Companies = new List<Company>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Companies.Add(new Company(eachRecord));
            }
            return Companies.ToArray();
        }

        /// <summary>
        /// Inserts a new company into HubSpot
        /// </summary>
        /// <param name="Company"></param>
        /// <returns>Returns the Id of the newly inserted company. If there was an error it return 0</returns>
        public static int CreateCompany([TokenPickerAttribute] string TokenId, Company Company)
        {
            string Path = "/companies/v2/companies/";
            string HubSpotResult = HubSpotAdvancedSteps.HubSpotUpdateData(TokenId, Path, Company.GetJson(), "POST");
            // A null or empty response is reported as id 0, so callers must treat 0 as a failed
            // insert rather than a real company.
            if (string.IsNullOrEmpty(HubSpotResult))
                return 0;
            JavaScriptSerializer js = new JavaScriptSerializer();
            dynamic HubSpotReturn = js.Deserialize<object>(HubSpotResult);
            // The dynamic lookup throws at run time if the response has no "companyId", or if that
            // value cannot be converted to int.
            return HubSpotReturn["companyId"];
        }

        /// <summary>
        /// Updates an existing HubSpot company
        /// </summary>
        /// <param name="Company"></param>
        public static void UpdateCompany([TokenPickerAttribute] string TokenId, Company Company)
        {
            // The record must already carry the id it was read with; a company built with the
            // parameterless constructor has ID 0 and would go to ".../companies/0".
            string Path = "/companies/v2/companies/" + Company.ID.ToString();
            HubSpotAdvancedSteps.HubSpotUpdateData(TokenId, Path, Company.GetJson(), "PUT");
        }

        #endregion

        #region Contact Methods

        /// <summary>
        /// Gets all contacts
        /// </summary>
        /// <param name="ExtraPropertiesToGet">List adding additional properties to return</param>
        /// <param name="Offset">String contains parameters to identify position in list of contacts. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Max number of contacts to return 0 for no max</param>
        /// <returns></returns>
        public static Contact[] GetAllContacts([TokenPickerAttribute] string TokenId, string[] ExtraPropertiesToGet = null, string Offset = "", int Count = 0)
        {
            List<string> ParameterList = new List<string>();
            List<string> properties = new List<string>(Contact.DefaultProperties);
            if (ExtraPropertiesToGet != null)
                properties = properties.Union(ExtraPropertiesToGet).ToList();
            // Contacts use the singular "property" key, where companies use "properties".
            ParameterList.Add("property=" + string.Join("&property=", properties));
            
            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("vidOffset=" + Offset);
            if(Count > 0)
                ParameterList.Add("count=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());

            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/contacts/v1/lists/all/contacts/all", Parameters, "contacts", "vid-offset", "has-more");
            List<Contact> Contacts = new List<Contact>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Contacts.Add(new Contact(eachRecord));
            }
            return Contacts.ToArray();
        }

        /// <summary>
        /// Gets the contact for the given contact id
        /// </summary>
        /// <param name="ContactId"></param>
        /// <returns></returns>
        public static Contact GetContactById([TokenPickerAttribute] string TokenId, int ContactId, string[] ExtraPropertiesToGet = null)
        {
            List<string> ParameterList = new List<string>();
            List<string> properties = new List<string>(Contact.DefaultProperties);
            if (ExtraPropertiesToGet != null)
                properties = properties.Union(ExtraPropertiesToGet).ToList();
            ParameterList.Add("property=" + string.Join("&property=", properties));
            string Parameters = String.Join("&", ParameterList.ToArray());

            // Unlike the email lookup below, this request includes the property list, so extra
            // properties can be fetched by id.
            DynamicDataRow resultRecord = HubSpotAdvancedSteps.RunHubSpotQuerySingleResult(TokenId, "/contacts/v1/contact/vid/" + ContactId.ToString() + "/profile", Parameters);
            return new Contact(resultRecord);
        }

        /// <summary>
        /// Gets the contact for the given email address
        /// </summary>
        /// <param name="EmailAddress"></param>
        /// <returns></returns>
        public static Contact GetContactByEmail([TokenPickerAttribute] string TokenId, string EmailAddress)
        {
            // The address is placed in the path unescaped, so characters such as "/" or "?" change
            // the request path.
            DynamicDataRow resultRecord = HubSpotAdvancedSteps.RunHubSpotQuerySingleResult(TokenId, "/contacts/v1/contact/email/" + EmailAddress + "/profile", string.Empty);
            return new Contact(resultRecord);
        }

        /// <summary>
        /// Gets a List of contacts that have been recently created
        /// </summary>
        /// <param name="ExtraPropertiesToGet">List adding additional properties to return</param>
        /// <param name="Offset">String contains parameters to identify position in list of contacts. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Number of contacts to return. On an $Ofset query returns the next batch. The max that can be returned is 100.</param>
        /// <returns></returns>
        public static Contact[] GetRecentlyCreatedContacts([TokenPickerAttribute] string TokenId, string[] ExtraPropertiesToGet = null, string Offset = "", int Count = 0)
        {
            List<string> ParameterList = new List<string>();
            List<string> properties = new List<string>(Contact.DefaultProperties);
            if (ExtraPropertiesToGet != null)
                properties = properties.Union(ExtraPropertiesToGet).ToList();
            ParameterList.Add("property=" + string.Join("&property=", properties));

            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("vidOffset=" + Offset);
            if(Count > 0)
                ParameterList.Add("count=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());

            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/contacts/v1/lists/all/contacts/recent", Parameters, "contacts", "vid-offset", "has-more");
            List<Contact> Contacts = new List<Contact>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Contacts.Add(new Contact(eachRecord));
            }
            return Contacts.ToArray();
        }

        /// <summary>
        /// Gets a List of contacts that have been recently modified
        /// </summary>
        /// <param name="ExtraPropertiesToGet">List adding additional properties to return</param>
        /// <param name="Offset">String contains parameters to identify position in list of contacts. This can be found in a previous query (only do if you already did a query and you want the next batch)</param>
        /// <param name="Count">Number of contacts to return. On an $Ofset query returns the next batch. The max that can be returned is 100.</param>
        /// <returns></returns>
        public static Contact[] GetRecentlyModifiedContacts([TokenPickerAttribute] string TokenId, string[] ExtraPropertiesToGet = null, string Offset = "", int Count = 0)
        {
            List<string> ParameterList = new List<string>();
            List<string> properties = new List<string>(Contact.DefaultProperties);
            if (ExtraPropertiesToGet != null)
                properties = properties.Union(ExtraPropertiesToGet).ToList();
            ParameterList.Add("property=" + string.Join("&property=", properties));

            if (!string.IsNullOrEmpty(Offset))
                ParameterList.Add("vidOffset=" + Offset);
            if(Count > 0)
                ParameterList.Add("count=" + Count.ToString());
            string Parameters = String.Join("&", ParameterList.ToArray());

            HubSpotQueryResult HubSpotResult = HubSpotAdvancedSteps.RunHubSpotQueryMultiResult(TokenId, "/contacts/v1/lists/recently_updated/contacts/recent", Parameters, "contacts", "vid-offset", "has-more");
            List<Contact> Contacts = new List<Contact>();
            foreach (DynamicDataRow eachRecord in HubSpotResult.Records)
            {
                Contacts.Add(new Contact(eachRecord));
            }
            return Contacts.ToArray();
        }

        /// <summary>
        /// Adds a new contact
        /// </summary>
        /// <param name="Contact"></param>
        public static int CreateContact([TokenPickerAttribute] string TokenId, Contact Contact)
        {
            string Path = "/contacts/v1/contact";
            string HubSpotResult = HubSpotAdvancedSteps.HubSpotUpdateData(TokenId, Path, Contact.GetJson(), "POST");
            // As with companies, an empty response becomes 0 instead of an exception.
            if (string.IsNullOrEmpty(HubSpotResult))
                return 0;
            JavaScriptSerializer js = new JavaScriptSerializer();
            dynamic HubSpotReturn = js.Deserialize<object>(HubSpotResult);
            // The new contact id comes back as "vid", the same field the Contact constructor reads
            // its ID from.
            return HubSpotReturn["vid"];
        }

        /// <summary>
        /// Updates the contact on HubSpot
        /// </summary>
        /// <param name="Contact"></param>
        public static void UpdateContact([TokenPickerAttribute] string TokenId, Contact Contact)
        {
            // Contact updates are sent as a POST to the profile path; companies use PUT.
            string Path = string.Format("/contacts/v1/contact/vid/{0}/profile", Contact.ID);
            HubSpotAdvancedSteps.HubSpotUpdateData(TokenId, Path, Contact.GetJson(), "POST");
        }

        #endregion
        #region Property Methods
        /// <summary>
        /// Gets the value for a string property on a HubSpot object
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static string GetHubSpotStringProperty(HubSpotDataType HubSpotRecord, string PropertyName)
        {
            HubSpotValue foundProperty = HubSpotRecord.GetPropertyByName(PropertyName);
            // A missing property gives the empty string, so absent and empty cannot be told apart.
            if (foundProperty == null)
                return string.Empty;
            return foundProperty.TextValue;
        }
        /// <summary>
        /// Gets the value for a numeric property on a HubSpot object
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static decimal GetHubSpotNumberProperty(HubSpotDataType HubSpotRecord, string PropertyName)
        {
            HubSpotValue foundProperty = HubSpotRecord.GetPropertyByName(PropertyName);
            // A missing property reads as 0, the same as a stored zero.
            if (foundProperty == null)
                return 0;
            return foundProperty.NumberValue;
        }
        /// <summary>
        /// Gets a date property on a HubSpot record
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static DateTime GetHubSpotDateProperty(HubSpotDataType HubSpotRecord, string PropertyName)
        {
            HubSpotValue foundProperty = HubSpotRecord.GetPropertyByName(PropertyName);
            // A missing date comes back as DateTime.MinValue, which callers can test for absence.
            if (foundProperty == null)
                return DateTime.MinValue;
            return foundProperty.DateValue;
        }
        /// <summary>
        /// Sets the value for a string property for a HubSpot object
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <param name="Value"></param>
        public static void SetHubSpotStringProperty(HubSpotDataType HubSpotRecord, string PropertyName, string Value)
        {
            HubSpotRecord.SetProperty(PropertyName, Value);
        }
        /// <summary>
        /// Sets the value for a numeric property for a HubSpot object
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <param name="Value"></param>
        public static void SetHubSpotNumberProperty(HubSpotDataType HubSpotRecord, string PropertyName, decimal Value)
        {
            HubSpotRecord.SetProperty(PropertyName, Value);
        }
        /// <summary>
        /// Sets a date property on a HubSpot record
        /// </summary>
        /// <param name="HubSpotRecord"></param>
        /// <param name="PropertyName"></param>
        /// <param name="Value"></param>
        public static void SetHubSpotDateProperty(HubSpotDataType HubSpotRecord, string PropertyName, DateTime Value)
        {
            HubSpotRecord.SetProperty(PropertyName, Value);
        }
        #endregion Property Methods
        #region Event Methods
        /// <summary>
        /// Gets types of events can be sent for an app
        /// </summary>
        /// <param name="applicationId">The developer application Id</param>
        /// <returns></returns>
        public static EventType[] GetAllEventTypes([TokenPickerAttribute] string TokenId, string applicationId)
        {
            // The id is inserted into the path as given, so a null or empty applicationId yields a
            // malformed path.
            string jsonResult = HubSpotAdvancedSteps.RunHubSpotQueryGetJson(TokenId, string.Format("/integrations/v1/{0}/timeline/event-types", applicationId), string.Empty);

            JavaScriptSerializer js = new JavaScriptSerializer();
            dynamic results = js.Deserialize<object>(jsonResult);
            List<EventType> eventTypes = new List<EventType>();
            // The response must be a JSON array of objects; each one deserializes to a
            // string-keyed dictionary.
            foreach (Dictionary<string, object> eachEventType in results)
            {
                eventTypes.Add(new EventType(eachEventType));
            }
            return eventTypes.ToArray();
        }

        #endregion
    }

}
