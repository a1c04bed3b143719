/*
 * Sends HTTP requests to a flow API, each public method covering one mix of no, simple, list or
 * complex input with no, simple or complex output, sent as GET or POST. Each method addresses a
 * flow three ways: the root URL with FlowId and Action=api in the query string, a named route
 * under restapi/api-unit-test, and restapi/Flow/ followed by the flow id. It runs all three in XML
 * and then all three in JSON. Every URL carries the partial class's currentContext.SessionValue as
 * the sessionid parameter and starts from its baseurl, so both must be set before any method runs.
 * The Assert helpers of the class do all checking; they take the URL, a body for POST, and for
 * output cases an expected value and an output name.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Web;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using SessionContext = TorveNor.ServiceLayer.Utilities.SessionUserContext;
using TorveNor.Utilities.Xml;
using System.Xml;
using Newtonsoft.Json;

namespace JaltaTec.UnitTests.Tests.Portal
{
	public partial class FlowApiTest : IUnitTest
	{
		/// <summary>
		/// Posts a null body to a flow through all three URL forms, first in XML and then in JSON,
		/// using the no-output helpers, which take no expected value or output name.
		/// </summary>
		public void NoInputNoOutputPost()
		{
			// Xml Post
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// A null body stands for a POST with no input, and the same null is passed to all
			// three XML calls.
			string data = null;
			this.AssertXmlPostNoOutput(fullurl, data);

			// The named route is appended straight after baseurl, so baseurl must end with a slash
			// for the path to be well formed; the query form instead puts the question mark right
			// after baseurl.
			var urlPath = baseurl + "restapi/api-unit-test/no/input/no/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath, data);

			// The third form puts the flow id in the path, so it needs neither the FlowId nor the
			// Action parameter of the first form.
			string urlPath1 = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath1, data);

			// Json Post
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=0529fb1f-1f2f-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			string data1 = null;
			// The JSON query form sets outputtype=JSON, while the two route forms below send no
			// outputtype parameter at all; every XML URL adds outputtype=XML.
			this.AssertJsonPostNoOutput(fullurl1, data1);

			var urlPath2 = baseurl + "restapi/api-unit-test/no/input/no/output?sessionid="
							 + currentContext.SessionValue;
			// The session value is joined into each URL without encoding, so it must hold no
			// characters that need escaping in a query string.
			this.AssertJsonPostNoOutput(urlPath2, data1);

			string urlPath3 = baseurl + "restapi/Flow/0529fb1f-1f2f-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath3, data1);
		}

		/// <summary>
		/// Fetches a flow's single output with GET, with no body, and passes the same expected
		/// value and output name to all six calls: three URL forms times two formats.
		/// </summary>
		public void NoInputSimpleOutputGet()
		{
			// With a session value S this yields
			// baseurl?sessionid=S&FlowId=<id>&Action=api&outputtype=XML, addressing the flow by
			// query parameters on the root URL.
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=9b2f2332-1f25-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The last two arguments are the expected value and the output name; they repeat
			// unchanged in the five calls below, so a change to the flow's result means editing
			// all six.
			this.AssertSimpleXmlGetOutput(fullurl, "jordan@testcorp.example", "OutputString");

			// The named-route form holds no flow id; the route text alone tells the server which
			// flow to run.
			var urlPath = baseurl + "restapi/api-unit-test/no/input/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlGetOutput(urlPath, "jordan@testcorp.example", "OutputString");

			// The id in this path is the same one used in the query form above.
			string urlPath1 = baseurl + "restapi/Flow/9b2f2332-1f25-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlGetOutput(urlPath1, "jordan@testcorp.example", "OutputString");

			// Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=9b2f2332-1f25-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
			// The JSON pass uses the same expected value and output name as the XML calls above.
			this.AssertSimpleJsonGetOutput(fullurl1, "jordan@testcorp.example", "OutputString");

			var urlPath2 = baseurl + "restapi/api-unit-test/no/input/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonGetOutput(urlPath2, "jordan@testcorp.example", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/9b2f2332-1f25-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonGetOutput(urlPath3, "jordan@testcorp.example", "OutputString");
		}

		/// <summary>
		/// Uses the same flow id, routes and expectations as the GET test above but sends a POST
		/// with a null body, calling the Post helpers instead of the Get ones.
		/// </summary>
		public void NoInputSimpleOutputPost()
		{
			// Xml Post
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=9b2f2332-1f25-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// A null body again; the flow takes no input, so POST and GET send the same inputs.
			string data = null;
			this.AssertSimpleXmlPostOutput(fullurl, data, "jordan@testcorp.example", "OutputString");

			var urlPath = baseurl + "restapi/api-unit-test/no/input/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath, data, "jordan@testcorp.example", "OutputString");

			string urlPath1 = baseurl + "restapi/Flow/9b2f2332-1f25-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath1, data, "jordan@testcorp.example", "OutputString");

			// Json post
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=9b2f2332-1f25-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
			string data1 = null;
			this.AssertSimpleJsonPostOutput(fullurl1, data1, "jordan@testcorp.example", "OutputString");

			var urlPath2 = baseurl + "restapi/api-unit-test/no/input/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath2, data1, "jordan@testcorp.example", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/9b2f2332-1f25-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath3, data1, "jordan@testcorp.example", "OutputString");
		}

		/// <summary>
		/// Works like the simple-output GET test but calls the complex helpers, passing MyAccount
		/// as the output name instead of OutputString, on a different flow id.
		/// </summary>
		public void NoInputComplexOutputGet()
		{
			//Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=e416ac12-1f29-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The same expected value and the name MyAccount are passed for each of the six
			// requests in this method.
			this.AssertComplexXmlGetOutput(fullurl, "alex.morgan@testcorp.example", "MyAccount");

			var urlPath = baseurl + "restapi/api-unit-test/no/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlGetOutput(urlPath, "alex.morgan@testcorp.example", "MyAccount");

			string urlPath1 = baseurl + "restapi/Flow/e416ac12-1f29-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlGetOutput(urlPath1, "alex.morgan@testcorp.example", "MyAccount");

			//Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=e416ac12-1f29-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
			// The JSON side keeps the same expected value and output name as XML, so a flow change
			// must be mirrored in both blocks.
			this.AssertComplexJsonGetOutput(fullurl1, "alex.morgan@testcorp.example", "MyAccount");

			var urlPath2 = baseurl + "restapi/api-unit-test/no/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertComplexJsonGetOutput(urlPath2, "alex.morgan@testcorp.example", "MyAccount");

			string urlPath3 = baseurl + "restapi/Flow/e416ac12-1f29-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertComplexJsonGetOutput(urlPath3, "alex.morgan@testcorp.example", "MyAccount");
		}

		/// <summary>
		/// The POST counterpart of the complex-output GET test, with the same flow id, routes,
		/// expected value and output name.
		/// </summary>
		public void NoInputComplexOutputPost()
		{
			//Xml Post
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=e416ac12-1f29-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML",
			                               baseurl,
			                               currentContext.SessionValue);
			string data = null;
			// The null body is declared once here and serves every call in this method.
			this.AssertComplexXmlPostOutput(fullurl, data, "alex.morgan@testcorp.example", "MyAccount");

			var urlPath = baseurl + "restapi/api-unit-test/no/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath, data, "alex.morgan@testcorp.example", "MyAccount");

			string urlPath1 = baseurl + "restapi/Flow/e416ac12-1f29-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath1, data, "alex.morgan@testcorp.example", "MyAccount");

			//Json Post
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=e416ac12-1f29-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// The JSON calls reuse data, the null declared for the XML block, so both formats post
			// a null body and no separate JSON variable is declared.
			this.AssertComplexJsonPostOutput(fullurl1, data, "alex.morgan@testcorp.example", "MyAccount");

			var urlPath2 = baseurl + "restapi/api-unit-test/no/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath2, data, "alex.morgan@testcorp.example", "MyAccount");

			string urlPath3 = baseurl + "restapi/Flow/e416ac12-1f29-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath3, data, "alex.morgan@testcorp.example", "MyAccount");
		}

		/// <summary>
		/// Posts the class's shared complex bodies, ComplexXmlDataToPost for XML and
		/// ComplexJsonDataToPost for JSON, to a flow and uses the no-output helpers.
		/// </summary>
		public void ComplexInputNoOutputPost()
		{
			//Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=6e978a28-1f2b-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
            // Each of the three complex-input tests reads this same property, so changing its
            // content affects all three tests together.
            string data = this.ComplexXmlDataToPost;
			this.AssertXmlPostNoOutput(fullurl, data);

			var urlPath = baseurl + "restapi/api-unit-test/complex/input/no/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath, data);

			string urlPath1 = baseurl + "restapi/Flow/6e978a28-1f2b-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath1, data);

			// Json Post
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=6e978a28-1f2b-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);

            string data1 = this.ComplexJsonDataToPost;
			// The JSON body comes from ComplexJsonDataToPost, a different property from the XML
			// one, so the two must describe the same input for the formats to stay comparable.
			this.AssertJsonPostNoOutput(fullurl1, data1);

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/input/no/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath2, data1);

			string urlPath3 = baseurl + "restapi/Flow/6e978a28-1f2b-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath3, data1);
		}

		/// <summary>
		/// Sends the same shared complex bodies as the no-output test to a different flow id and
		/// passes OutputEmailAddress as the output name.
		/// </summary>
		public void ComplexInputSimpleOutputPost()
		{
			//Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=aca4ab8a-1f2c-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
            string data = this.ComplexXmlDataToPost;
			// The expected value is fixed here and reused for all six calls.
			this.AssertSimpleXmlPostOutput(fullurl, data, "alex@vendor.example", "OutputEmailAddress");

			var urlPath = baseurl + "restapi/api-unit-test/complex/input/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath, data, "alex@vendor.example", "OutputEmailAddress");

			string urlPath1 = baseurl + "restapi/Flow/aca4ab8a-1f2c-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath1, data, "alex@vendor.example", "OutputEmailAddress");

			// Json Post
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=aca4ab8a-1f2c-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);

            string data1 = this.ComplexJsonDataToPost;
			// The JSON calls repeat the XML expected value and output name unchanged.
			this.AssertSimpleJsonPostOutput(fullurl1, data1, "alex@vendor.example", "OutputEmailAddress");

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/input/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath2, data1, "alex@vendor.example", "OutputEmailAddress");

			string urlPath3 = baseurl + "restapi/Flow/aca4ab8a-1f2c-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath3, data1, "alex@vendor.example", "OutputEmailAddress");
		}

		/// <summary>
		/// The third user of the shared complex bodies, against a flow whose result is checked by
		/// the complex helpers under the name OutputAccount.
		/// </summary>
		public void ComplexInputComplexOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=8800eb86-1fdc-11e5-806f-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
            string data = this.ComplexXmlDataToPost;
			// The expected value is the same literal as in ComplexInputSimpleOutputPost, though
			// this flow id and output name differ.
			this.AssertComplexXmlPostOutput(fullurl, data, "alex@vendor.example", "OutputAccount");

			var urlPath = baseurl + "restapi/api-unit-test/complex/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath, data, "alex@vendor.example", "OutputAccount");

			string urlPath1 = baseurl + "restapi/Flow/8800eb86-1fdc-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath1, data, "alex@vendor.example", "OutputAccount");

			//Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=8800eb86-1fdc-11e5-806f-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);

            string data1 = this.ComplexJsonDataToPost;
			// The JSON side again pairs ComplexJsonDataToPost with the same expected value as the
			// XML side.
			this.AssertComplexJsonPostOutput(fullurl1, data1, "alex@vendor.example", "OutputAccount");

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath2, data1, "alex@vendor.example", "OutputAccount");

			string urlPath3 = baseurl + "restapi/Flow/8800eb86-1fdc-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath3, data1, "alex@vendor.example", "OutputAccount");
		}

		/// <summary>
		/// Posts a two-item string list to a flow using the no-output helpers; the XML and JSON
		/// bodies hold the same items in the same order.
		/// </summary>
		public void SimpleListInputNoOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=399708a6-1f34-11e5-aa9a-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The list is a StringList element with one string child per item, wrapped in a
			// Parameters root; the CRLF and leading spaces are layout between the elements.
			string data = "<Parameters>\r\n" +
			              "                                  <StringList>\r\n" +
			              "                                    <string>FirstTestString</string>\r\n" +
			              "                                    <string>SecondTestString</string>\r\n" +
			              "                                  </StringList>\r\n" +
			              "                                </Parameters>";
			// The same body string goes to all three XML URLs.
			this.AssertXmlPostNoOutput(fullurl, data);

			// This named route ends in /2, unlike every other route in this file.
			var urlPath = baseurl + "restapi/api-unit-test/simple/list/input/no/output/2?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath, data);

			string urlPath1 = baseurl + "restapi/Flow/399708a6-1f34-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath1, data);

			//Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=399708a6-1f34-11e5-aa9a-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// In JSON the list is a plain array under the StringList key, with no counterpart to
			// the XML Parameters root or the string child elements.
			string data1 = "{\"StringList\": [\"FirstTestString\",\"SecondTestString\"]}";
			this.AssertJsonPostNoOutput(fullurl1, data1);

			var urlPath2 = baseurl + "restapi/api-unit-test/simple/list/input/no/output/2?sessionid="
							 + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath2, data1);

			string urlPath3 = baseurl + "restapi/Flow/399708a6-1f34-11e5-aa9a-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath3, data1);
		}

		/// <summary>
		/// Sends a two-item string list and checks a structured result named OutputAccount; the
		/// expected value passed in every call is the first item of the list.
		/// </summary>
		public void SimpleListInputComplexOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=54271319-1fe0-11e5-806f-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// Same XML shape as the previous list body, with different items; the first item is
			// the value the assertions below expect.
			string data = "<Parameters>\r\n" +
						  "                                  <StringList>\r\n" +
						  "                                    <string>alex.morgan@testcorp.example</string>\r\n" +
						  "                                    <string>abc@mail.example</string>\r\n" +
						  "                                  </StringList>\r\n" +
						  "                                </Parameters>";
			// The complex Post helper receives the list body, the first list item as expected
			// value and OutputAccount as the output name.
			this.AssertComplexXmlPostOutput(fullurl, data, "alex.morgan@testcorp.example", "OutputAccount");

			var urlPath = baseurl + "restapi/api-unit-test/simple/list/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath, data, "alex.morgan@testcorp.example", "OutputAccount");

			string urlPath1 = baseurl + "restapi/Flow/54271319-1fe0-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath1, data, "alex.morgan@testcorp.example", "OutputAccount");

			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=54271319-1fe0-11e5-806f-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
            // Holds the same two items in the same order as the XML body, so both formats are
            // checked against one expected value.
            string data1 = "{\"StringList\": [\"alex.morgan@testcorp.example\",\"abc@mail.example\"]}";
			this.AssertComplexJsonPostOutput(fullurl1, data1, "alex.morgan@testcorp.example", "OutputAccount");

			var urlPath2 = baseurl + "restapi/api-unit-test/simple/list/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath2, data1, "alex.morgan@testcorp.example", "OutputAccount");

			string urlPath3 = baseurl + "restapi/Flow/54271319-1fe0-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath3, data1, "alex.morgan@testcorp.example", "OutputAccount");
		}

		/// <summary>
		/// Posts a string list together with an account object and uses the no-output helpers; it
		/// targets the same flow id and the same named route as SimpleListInputComplexOutputPost.
		/// </summary>
		public void SimpleListAndComplexInputNoOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=54271319-1fe0-11e5-806f-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// Two sibling inputs sit under Parameters: the StringList with two items, and an
			// account element with AccountType and UserType children.
			string data = "<Parameters>\r\n" +
						  "                                  <StringList>\r\n" +
						  "                                    <string>alex@testcorp.example</string>\r\n" +
						  "                                    <string>abc@mail.example</string>\r\n" +
						  "                                  </StringList>\r\n" +
						  "                                  <account>\r\n"+
						  "                                     <AccountType>Person</AccountType>\r\n"+
						  "                                     <UserType>Machine</UserType>\r\n"+
						  "                                  </account>\r\n"+
						  "                                </Parameters>";
			// Only the URL and body are passed, since the no-output helpers take no expected
			// value.
			this.AssertXmlPostNoOutput(fullurl, data);

			var urlPath = baseurl + "restapi/api-unit-test/simple/list/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath, data);

			string urlPath1 = baseurl + "restapi/Flow/54271319-1fe0-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath1, data);
            
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=54271319-1fe0-11e5-806f-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// The JSON mirror of the XML body: StringList as an array and account as an object
			// with the same two fields and values.
			string data1 = "{\"StringList\": [\"alex@testcorp.example\",\"abc@mail.example\"], \"account\": {\"AccountType\":\"Person\", \"UserType\":\"Machine\"}}";
			this.AssertJsonPostNoOutput(fullurl1, data1);

			var urlPath2 = baseurl + "restapi/api-unit-test/simple/list/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath2, data1);

			string urlPath3 = baseurl + "restapi/Flow/54271319-1fe0-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath3, data1);
		}

		/// <summary>
		/// Sends two string inputs as query parameters, because the Get helpers take no body
		/// argument; the expected value in each call equals the value given for SecondStringInput.
		/// </summary>
		public void MultipleSimpleInputsAndSimpleOutputGet()
		{
			// The input values are joined into the query string without encoding, so replacement
			// values must avoid characters that need escaping.
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=96f0fc7c-1fe9-11e5-806f-902b34bb40db&Action=api&outputtype=XML" +
				"&FirstStringInput=alex&SecondStringInput=Morgan", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The output name is OutputString while the expected value is the second input's
			// value, the same pairing used in all six calls.
			this.AssertSimpleXmlGetOutput(fullurl, "Morgan", "OutputString");

			var urlPath = baseurl + "restapi/api-unit-test/multi/simple/inputs/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML" +
				"&FirstStringInput=alex&SecondStringInput=Morgan";
			this.AssertSimpleXmlGetOutput(urlPath, "Morgan", "OutputString");

			string urlPath1 = baseurl + "restapi/Flow/96f0fc7c-1fe9-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML" +
				"&FirstStringInput=alex&SecondStringInput=Morgan";
			this.AssertSimpleXmlGetOutput(urlPath1, "Morgan", "OutputString");

			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=96f0fc7c-1fe9-11e5-806f-902b34bb40db&Action=api&outputtype=JSON" +
				"&&FirstStringInput=alex&SecondStringInput=Morgan", 
			                                baseurl,
			                                currentContext.SessionValue);
			this.AssertSimpleJsonGetOutput(fullurl1, "Morgan", "OutputString");

			// The JSON route forms place the inputs directly after sessionid and send no
			// outputtype.
			var urlPath2 = baseurl + "restapi/api-unit-test/multi/simple/inputs/simple/output?sessionid="
							 + currentContext.SessionValue + 
				"&FirstStringInput=alex&SecondStringInput=Morgan";
			this.AssertSimpleJsonGetOutput(urlPath2, "Morgan", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/96f0fc7c-1fe9-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + 
				"&FirstStringInput=alex&SecondStringInput=Morgan";
			this.AssertSimpleJsonGetOutput(urlPath3, "Morgan", "OutputString");
		}

		/// <summary>
		/// The POST counterpart of the GET test above: same flow id, input values and expected
		/// value, but the inputs travel in the body instead of the query string.
		/// </summary>
		public void MultipleSimpleInputsAndSimpleOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=96f0fc7c-1fe9-11e5-806f-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// Each input is a child element of Parameters named exactly like the query parameter
			// of the GET test.
			string data = "<Parameters>\r\n" +
			             "                                 <FirstStringInput>alex</FirstStringInput>\r\n" +
			              "                                 <SecondStringInput>Morgan</SecondStringInput>\r\n" +
			             "                                 </Parameters>";
			// The same body string and expectation are used for all three XML URLs.
			this.AssertSimpleXmlPostOutput(fullurl, data, "Morgan", "OutputString");

			var urlPath = baseurl + "restapi/api-unit-test/multi/simple/inputs/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath, data, "Morgan", "OutputString");

			string urlPath1 = baseurl + "restapi/Flow/96f0fc7c-1fe9-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath1, data, "Morgan", "OutputString");

			// Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=96f0fc7c-1fe9-11e5-806f-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// This body quotes keys and values with single quotes, so the receiving reader must
			// accept that relaxed JSON form; earlier JSON bodies in this file use double quotes.
			string data1 = "{\r\n                                 'FirstStringInput': 'alex',\r\n                                 'SecondStringInput': 'Morgan'\r\n                                 }";
			this.AssertSimpleJsonPostOutput(fullurl1, data1, "Morgan", "OutputString");

			var urlPath2 = baseurl + "restapi/api-unit-test/multi/simple/inputs/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath2, data1, "Morgan", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/96f0fc7c-1fe9-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath3, data1, "Morgan", "OutputString");
		}

        /// <summary>
        /// Sends one string and one account object to a flow and checks a single OutputString
        /// result, whose expected value in every call equals the account's EmailAddress.
        /// </summary>
        public void SimpleAndComplexInputAndSimpleOutputPost(){
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=ed8bc76f-1ff1-11e5-806f-902b34bb40db&Action=api&outputtype=XML",
			                               baseurl,
			                               currentContext.SessionValue);
			// InputString holds abc here, while the JSON body below gives InputString another
			// value, yet both formats pass the same expected value.
			string data = "<Parameters>\r\n" +
						 "                                 <InputString>abc</InputString>\r\n" +
						 "                                 <account>\r\n"+
						 "                                 <FirstName>Alex</FirstName>\r\n"+
						 "                                 <MiddleInitial>C</MiddleInitial>\r\n"+
						 "                                 <LastName>Morgan</LastName>\r\n"+
						 "                                 <EmailAddress>alex.morgan@testcorp.example</EmailAddress>\r\n"+
						 "                                 </account>\r\n"+
						 "                                 </Parameters>";
			// The expected value matches the EmailAddress element inside the account element of
			// the body above.
			this.AssertSimpleXmlPostOutput(fullurl, data, "alex.morgan@testcorp.example", "OutputString");

			var urlPath = baseurl + "restapi/api-unit-test/simple/complex/input/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath, data, "alex.morgan@testcorp.example", "OutputString");

			string urlPath1 = baseurl + "restapi/Flow/ed8bc76f-1ff1-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath1, data, "alex.morgan@testcorp.example", "OutputString");

			// Json
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=ed8bc76f-1ff1-11e5-806f-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// account is a nested object whose four fields match the XML account children one for
			// one, in single-quoted JSON.
			string data1 = "{\r\n                                 'InputString': 'alex',\r\n                                 'account': {'FirstName':'Alex', 'MiddleInitial':'C', 'LastName':'Morgan','EmailAddress':'alex.morgan@testcorp.example'}\r\n                                 }";
			this.AssertSimpleJsonPostOutput(fullurl1, data1, "alex.morgan@testcorp.example", "OutputString");

			var urlPath2 = baseurl + "restapi/api-unit-test/simple/complex/input/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath2, data1, "alex.morgan@testcorp.example", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/ed8bc76f-1ff1-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath3, data1, "alex.morgan@testcorp.example", "OutputString");
		}

		/// <summary>
		/// Posts a list of two account records to a flow using the no-output helpers.
		/// </summary>
		public void ComplexListInputNoOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=4ee7b932-1fe6-11e5-806f-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The list element is named account and each record inside it is an Account element
			// with an EmailAddress child; XML names are case-sensitive, so the two names are
			// distinct.
			string data = "<Parameters>\r\n" +
						 "                                  <account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>alex@vendor.example</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>admin@vendor.example</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                  </account>\r\n" +
						 "                                  </Parameters>";
			// Only the URL and the record list are passed, as in every no-output call.
			this.AssertXmlPostNoOutput(fullurl, data);

			var urlPath = baseurl + "restapi/api-unit-test/complex/list/input/no/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath, data);

			string urlPath1 = baseurl + "restapi/Flow/4ee7b932-1fe6-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertXmlPostNoOutput(urlPath1, data);
            
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=4ee7b932-1fe6-11e5-806f-902b34bb40db&Action=api&outputtype=JSON",
			                                baseurl,
			                                currentContext.SessionValue);
			// In JSON the same list is an array of objects under the account key, with no
			// per-record Account wrapper.
			string data1 = "{'account': [{'EmailAddress': 'alex@vendor.example'},{ 'EmailAddress': 'admin@vendor.example'}]}";
			this.AssertJsonPostNoOutput(fullurl1, data1);

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/list/input/no/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath2, data1);

			string urlPath3 = baseurl + "restapi/Flow/4ee7b932-1fe6-11e5-806f-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertJsonPostNoOutput(urlPath3, data1);
		}

		/// <summary>
		/// Sends the same two-record body as the no-output test to another flow id; the expected
		/// value equals the first record's EmailAddress.
		/// </summary>
		public void ComplexListInputSimpleOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=693ee5fe-20ae-11e5-8463-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			string data = "<Parameters>\r\n" +
						 "                                  <account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>alex@vendor.example</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>admin@vendor.example</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                  </account>\r\n" +
						 "                                  </Parameters>";
			// The expected value is taken from the first of the two records and is passed with the
			// output name OutputString.
			this.AssertSimpleXmlPostOutput(fullurl, data, "alex@vendor.example", "OutputString");

			var urlPath = baseurl + "restapi/api-unit-test/complex/list/input/simple/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath, data, "alex@vendor.example", "OutputString");

			string urlPath1 = baseurl + "restapi/Flow/693ee5fe-20ae-11e5-8463-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertSimpleXmlPostOutput(urlPath1, data, "alex@vendor.example", "OutputString");

			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=693ee5fe-20ae-11e5-8463-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
			// The JSON body repeats the XML records in the same order, so the first record still
			// supplies the expected value.
			string data1 = "{'account': [{'EmailAddress': 'alex@vendor.example'},{ 'EmailAddress': 'admin@vendor.example'}]}";
			this.AssertSimpleJsonPostOutput(fullurl1, data1, "alex@vendor.example", "OutputString");

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/list/input/simple/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath2, data1, "alex@vendor.example", "OutputString");

			string urlPath3 = baseurl + "restapi/Flow/693ee5fe-20ae-11e5-8463-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertSimpleJsonPostOutput(urlPath3, data1, "alex@vendor.example", "OutputString");
		}

		/// <summary>
		/// Posts two account records whose second EmailAddress is the plain string abc, and checks
		/// a structured OutputAccount result against the first record's address.
		/// </summary>
		public void ComplexListInputComplexOutputPost()
		{
			// Xml
			string fullurl = string.Format("{0}?sessionid={1}&FlowId=3563872b-20b1-11e5-8463-902b34bb40db&Action=api&outputtype=XML", 
			                               baseurl,
			                               currentContext.SessionValue);
			// The two records differ only in EmailAddress; the first holds an address and the
			// second holds abc.
			string data = "<Parameters>\r\n" +
						 "                                  <account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>alex@vendor.example</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                    <Account>\r\n" +
						 "                                      <EmailAddress>abc</EmailAddress>\r\n" +
						 "                                    </Account>\r\n" +
						 "                                  </account>\r\n" +
						 "                                  </Parameters>";
			// The expected value comes from the first record, and the second record's abc value
			// appears in no assertion.
			this.AssertComplexXmlPostOutput(fullurl, data, "alex@vendor.example", "OutputAccount");

			var urlPath = baseurl + "restapi/api-unit-test/complex/list/input/complex/output?sessionid="
							 + currentContext.SessionValue + "&outputtype=XML";
			// The named route for this case is complex/list/input/complex/output, paired with the
			// flow id used in the query form.
			this.AssertComplexXmlPostOutput(urlPath, data, "alex@vendor.example", "OutputAccount");

			string urlPath1 = baseurl + "restapi/Flow/3563872b-20b1-11e5-8463-902b34bb40db?sessionid="
					   + currentContext.SessionValue + "&outputtype=XML";
			this.AssertComplexXmlPostOutput(urlPath1, data, "alex@vendor.example", "OutputAccount");
            
			string fullurl1 = string.Format("{0}?sessionid={1}&FlowId=3563872b-20b1-11e5-8463-902b34bb40db&Action=api&outputtype=JSON", 
			                                baseurl,
			                                currentContext.SessionValue);
			// The same two records as the XML body, in the same order, written in single-quoted
			// JSON.
			string data1 = "{'account': [{'EmailAddress': 'alex@vendor.example'},{ 'EmailAddress': 'abc'}]}";
			this.AssertComplexJsonPostOutput(fullurl1, data1, "alex@vendor.example", "OutputAccount");

			var urlPath2 = baseurl + "restapi/api-unit-test/complex/list/input/complex/output?sessionid="
							 + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath2, data1, "alex@vendor.example", "OutputAccount");

			string urlPath3 = baseurl + "restapi/Flow/3563872b-20b1-11e5-8463-902b34bb40db?sessionid="
					   + currentContext.SessionValue;
			this.AssertComplexJsonPostOutput(urlPath3, data1, "alex@vendor.example", "OutputAccount");
		}
	}
}
