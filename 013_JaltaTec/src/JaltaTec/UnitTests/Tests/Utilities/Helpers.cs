/*
 * Static helpers for integration tests that drive a running portal and the service layer. Accounts
 * and groups are created under a fresh SystemUserContext with GUID-based identifiers, so repeated
 * runs don't collide. Text returned by PostXMLOrJsonString, which holds the body even for HTTP
 * errors, can be passed to ValidateXMLData or ValidateJSONData. Each validator first scans for the
 * portal's error container and fails the test with its contents, then parses. DeserializeXmlObject
 * builds on ValidateXMLData, and WaitUntil polls a condition until it holds or time runs out.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using Group = TorveNor.ServiceLayer.Services.Accounts.Group;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Support;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Xml.Serialization;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class Helpers
    {
        
        public static string CheckErrorPageAndGetErrorDetails ( string input )
        {
            // Group 1 captures the container's inner text up to the first closing div, because
            // (.|\n)*? is lazy and also spans newlines; the opening tag's attributes must match
            // the page character for character or nothing is found.
            Regex errorRegex = new Regex ( "<div id=\"error_message_container\" style=\"word-wrap: break-word; width: 800px;\">((.|\n)*?)<\\/div>" );
            Match match = errorRegex.Match ( input );

            if ( match.Groups.Count > 1 )
                return match.Groups[1].ToString ();
            return null;
        }

        public static SessionUserContext LoginAndGetSessionUserContext ()
        {
            // Relies on an admin account existing with exactly these credentials.
            return AccountService.Instance.LoginUser(new PasswordCredentialsUserContext {UserID = "admin@testmail.example", Password = "admin"});
        }

        public static Account GetNewAccount ()
        {
            Account newAccount = new Account ();
            newAccount.AccountID = Guid.NewGuid().ToString();
            newAccount.EmailAddress = newAccount.AccountID + "@testmail.example";
            newAccount.EntityFolderID = "ACCOUNTS FOLDER";
            newAccount.CanUsePortal = true;
            newAccount.UserIdentifier = newAccount.AccountID + "user12";
            newAccount.AuthenticationType = UserAuthenticationType.Password;
            AccountService.Instance.AddNewAccount(new SystemUserContext(), newAccount, null, "decisions");
            return newAccount;
        }

        public static Group CreateNewGroup(string groupName)
        {
            Group newGroup = new Group();
            newGroup.GroupId = Guid.NewGuid().ToString();
            // A GUID suffix keeps names unique across calls with the same argument, e.g. "Team"
            // becomes "Team_<guid>"; GroupId is a separate GUID.
            newGroup.EntityName = string.Format("{0}_{1}", groupName, Guid.NewGuid());
            newGroup.EntityFolderID = "GROUPS FOLDER";
            GroupService.Instance.AddNewGroup(new SystemUserContext(), newGroup);
            return newGroup;
        }



        public static String GetBaseUrl () {
            return Settings.GetSettings().PortalBaseUrl == null ? "http://localhost/decisions" : Settings.GetSettings().PortalBaseUrl.TrimEnd('/');
        }

        public static String GetBaseUrlWithInstance () {
            return Settings.GetSettings().PortalBaseUrl + "/" + Settings.GetSettings().DefaultInstanceName;
        }

        /// <summary>
        /// requestType is the content subtype, so "xml" sends "text/xml" and "json" sends
        /// "text/json". Errors are returned as text instead of being thrown, so callers have to
        /// inspect the returned string.
        /// </summary>
        public static string PostXMLOrJsonString(string url, string postData, string requestType)
        {
            var responseString = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.ContentType = "text/" + requestType;
                request.Method = "POST";
                // The writer is disposed before GetResponse, so the whole body has been sent
                // before the response is requested.
                using (var writer = new StreamWriter(request.GetRequestStream()))
                {
                    string xmlPostData = postData;
                    writer.Write(xmlPostData);
                    writer.Flush();
                    writer.Close();
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (var writer = new StreamReader(response.GetResponseStream()))
                    {
                        responseString = writer.ReadToEnd();
                    }
                }
            }
            catch (WebException x)
            {
                var webResponse = x.Response as HttpWebResponse;
                if (webResponse == null)
                    return x.ToString();
                using (var writer = new StreamReader(webResponse.GetResponseStream()))
                {
                    responseString = writer.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                responseString = ex.ToString();
            }
            return responseString;
        }

        /// <summary>
        /// Asserts that the input is not the portal error page and parses as XML. It then requires
        /// exactly one top-level node named xmlNodeValue. An XML declaration counts as a child
        /// node, so "&lt;?xml ...?&gt;&lt;Parameters/&gt;" has two children and fails the count
        /// check.
        /// </summary>
        public static XmlDocument ValidateXMLData(string input, string xmlNodeValue)
        {
            string pageErrorMessage = CheckErrorPageAndGetErrorDetails(input);
            FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(pageErrorMessage), pageErrorMessage);

            XmlDocument xmlDocRslt = new XmlDocument();
            try
            {
                xmlDocRslt.LoadXml(input);
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, input + " Exception: " + ex);
            }
            FrameworkUnitTestAssertion.Assert(xmlDocRslt.ChildNodes.Count == 1,
                "xml is not valid and may returning something else then what is expected.");
            FrameworkUnitTestAssertion.Assert(xmlDocRslt.ChildNodes[0].Name == xmlNodeValue,
                string.Format("xml is not valid and not returning '{0}' output path", xmlNodeValue));
            return xmlDocRslt;
        }

        public static JToken ValidateJSONData(string input)
        {
            string pageErrorMessage = CheckErrorPageAndGetErrorDetails(input);
            FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(pageErrorMessage), pageErrorMessage);
            // Cheap pre-check before parsing: output such as {a:1} contains no double quote and
            // fails here.
            FrameworkUnitTestAssertion.Assert(input.Contains("\""),
                "Output Json is not valid, Json  Output Created without Quotes in Property Name. Output:{0}", input);

            JToken jsonToken = null;
            try
            {
                jsonToken = JToken.Parse(input);
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(false, input + " Exception: " + ex);
            }
            return jsonToken;
        }

        /// <summary>
        /// Deserializes the XML string into a C# Object
        /// </summary>
        /// <typeparam name="T">The type of object to return</typeparam>
        /// <param name="ElementName">Name of the root element of the object xml</param>
        /// <param name="XMLNodePath">Path to the XML node containing the object xml</param>
        /// <param name="xmlString">Uni/Unit test output xml string</param>
        public static T DeserializeXmlObject<T>(string xmlString, string ElementName, string XMLNodePath)
        {
            // The payload must have "Parameters" as its single top-level node before any node is
            // selected.
            XmlDocument xmlDoc = ValidateXMLData(xmlString, "Parameters");
            // Overriding the root lets the serializer accept an element named ElementName even
            // when it differs from T's own XML name.
            var xRoot = new XmlRootAttribute();
            xRoot.ElementName = ElementName;
            xRoot.IsNullable = true;

            //Create a new serializer for type T
            XmlSerializer xs = new XmlSerializer(typeof(T), xRoot);

            //Get the XML node for the inspected object
            XmlNode xNode = xmlDoc.SelectSingleNode(XMLNodePath);

            object deserializedOutput;
            using (TextReader tr = new StringReader(xNode.OuterXml))
            {
                deserializedOutput = xs.Deserialize(tr);
            }

            return (T)Convert.ChangeType(deserializedOutput, typeof(T));
        }

        /// <summary>
        /// Returns true only for status 200. Error statuses make GetResponse raise WebException
        /// rather than return false.
        /// </summary>
        public static bool IsImageLoaded(string imgSrc)
        {
            bool imageExists;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.CreateHttp(imgSrc);

            using (var response = (HttpWebResponse)httpWebRequest.GetResponse())
            {
                imageExists = (HttpStatusCode.OK == response.StatusCode);
            }

            return imageExists;
        }

        public static void SetFolderPermissionByGroup(string groupId, string folderId, FolderPermission permission)
        {
            // Uses whatever context is currently registered, so the caller must register one
            // first.
            var userCurrentContext = UserContextHolder.GetCurrent();
            FolderService.Instance.AddGroupPermission(userCurrentContext,
                folderId,
                groupId,
                permission);
        }


        /// <summary>
        /// Builds the expected Message text to compare with a thrown exception, e.g. "id" gives
        /// "Value cannot be null. (Parameter 'id')".
        /// </summary>
        public static string GetNullExceptionMessage(string paramName)
        {
            return ("Value cannot be null. (Parameter '" + paramName + "')");
        }

        public static string GetCustomArgumentExceptionMessage(string paramName)
        {
            // Example: "name" gives "name cannot be null nor empty (Parameter 'name')".
            return paramName + " cannot be null nor empty (Parameter '"  + paramName + "')";
        }

        /// <summary>
        /// Calls action repeatedly with no pause between calls until it returns true. The deadline
        /// is checked after each call, so action runs at least once.
        /// </summary>
        public static void WaitUntil(Func<bool> action, int seconds = 60)
        {
            DateTime timeout = DateTime.Now.AddSeconds(seconds);
            bool isDone;
            do
            {
                isDone = action();
                // On timeout it returns silently; the caller can't tell success from timeout
                // without checking its condition again.
                if (DateTime.Now > timeout)
                    return;
            } while (!isDone);
        }



    }
}
