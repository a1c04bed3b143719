/*
 * At startup, rebuilds the shared service URL map from stored element registrations. A new list is
 * placed on the shared helper before any rows are read, so earlier entries are discarded. The
 * query returns only registrations that are not deleted, not archived and have a service URL, and
 * each row becomes one pair of URL and component registration id.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Design.Flow;
using TorveNor.Design.DataStructure;
using System.Collections.Concurrent;
using TorveNor.ServiceLayer.Services.Notifications;
using System.Data;
using System.Runtime.CompilerServices;


namespace TorveNor.Design
{
    public sealed class ElementRegistrationServiceUrlInitializer : IInitializable
    {
        Log log = new Log(typeof(ElementRegistrationServiceUrlHelper));

        public void Initialize()
        {
            //Stores service url as key and element registration id of it's associated assembly as value
            ElementRegistrationServiceUrlHelper.Instance().ServiceUrlToComponentRegistrationIdMap = new List<KeyValuePair<string, string>>();

            // The table name is derived from the ElementRegistration type name, so the query
            // follows that entity's table mapping.
            SimpleSelectStatement selectStatement = new SimpleSelectStatement(ORMEntityAttribute.GetTableNameFromTypeName(typeof(ElementRegistration).Name));
            selectStatement.WhereSets.Add(
                new AndWhereSet(
                    new WhereCondition[] {
                    new FieldWhereCondition("deleted", QueryMatchType.Equals, false),
                    new FieldWhereCondition("service_url", QueryMatchType.IsNotNull, true),                    
                    new FieldWhereCondition("is_archive", QueryMatchType.Equals, false) 
                    })
                    );

            // Only the two columns read below are fetched.
            selectStatement.Fields = new List<string>(new string[] { "component_registration_id", "service_url"});

            System.Data.DataSet ds = new DynamicORM().RunQuery(selectStatement);

            // A null result or one with no tables leaves the map empty rather than failing; rows
            // are added in result order, with no check for repeated URLs.
            if (ds != null && ds.Tables.Count > 0){
                foreach (System.Data.DataRow r in ds.Tables[0].Rows){
                    string url = (string)r["service_url"];
                    string cid = (string)r["component_registration_id"];
                    ElementRegistrationServiceUrlHelper.Instance().ServiceUrlToComponentRegistrationIdMap.Add(
                        new KeyValuePair<string, string>(url, cid));
                }
            }

        }
    }
}
