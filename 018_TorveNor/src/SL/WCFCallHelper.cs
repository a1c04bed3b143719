/*
 * Calls an XML endpoint by HTTP POST and turns the reply into a .NET object, blocking the caller
 * until the asynchronous request finishes. MakeWCFCall builds the body, starts
 * BeginGetRequestStream and waits on a ManualResetEvent. GetRequestStream_Complete writes the body
 * and starts BeginGetResponse, and GetResponse_Completed reads the reply, detects a fault or
 * deserializes the result, and signals the event. A WCFRequestWrapper carries request, body,
 * result and error between these steps. DecompressReply reads a typed, optionally zipped payload
 * from an XML reply.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using System.Net.Browser;
using System.Xml.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Resources;

namespace TorveNor.SL
{
    public static class WCFCallHelper
    {
        private static Log log = new Log( "WCFHelper" );

        /// <summary>
        /// Returns the deserialized result, or null when callInfo.ReturnType is null; errors from
        /// any step are logged and rethrown.
        /// </summary>
        public static Object MakeWCFCall( WCFCallInfo callInfo )
        {
            // Starts unsignalled so WaitOne below blocks until one of the callbacks sets it.
            ManualResetEvent threadBlocker = new ManualResetEvent( false );

            try
            {
                string requestXML = ConstructRequestXML( callInfo );

                HttpWebRequest request = null;

                // The address is the service URL, then "/xml/", then the method name; for example,
                // method GetItems on a URL ending in Svc.svc gives .../Svc.svc/xml/GetItems.
                request = WebRequest.Create( callInfo.ServiceUrl + "/xml/" + callInfo.MethodName ) as HttpWebRequest;

                request.ContentType = "application/xml";
                request.Method = "POST";
                // Counts bytes with the same BOM-less UTF-8 encoding the callback writes with; a
                // different encoding or a byte-order mark would make the written body disagree
                // with ContentLength.
                request.ContentLength = new UTF8Encoding( false ).GetByteCount( requestXML );
                request.UseDefaultCredentials = false;

                WCFRequestWrapper reqWrapper = new WCFRequestWrapper();
                reqWrapper.Request = request;
                reqWrapper.ThreadBlocker = threadBlocker;
                reqWrapper.CallInfo = callInfo;
                reqWrapper.RequestXML = requestXML;

                // begin async call to get request stream
                var result = request.BeginGetRequestStream( new AsyncCallback( GetRequestStream_Complete ), reqWrapper );

                // Waits without a timeout; each path through the two callbacks ends by setting
                // this event, which is what lets the call return.
                threadBlocker.WaitOne();

                if ( reqWrapper.IsError )
                {
                    throw reqWrapper.Exception;
                }

                if ( callInfo.ReturnType != null )
                {
                    return reqWrapper.ReturnValue;
                }
                else
                {
                    return null;
                }

            }
            catch ( Exception ex )
            {
                log.LogError( null, ex );
                throw;
            }

        }

        /// <summary>
        /// Runs when the request stream is ready, writes the XML body and starts the response
        /// phase. On success it leaves the event unset, because GetResponse_Completed sets it.
        /// </summary>
        private static void GetRequestStream_Complete( IAsyncResult ar )
        {
            WCFRequestWrapper request = ar.AsyncState as WCFRequestWrapper;
            try
            {
                Stream postStream = request.Request.EndGetRequestStream( ar );

                StreamWriter writer = new StreamWriter( postStream, new UTF8Encoding( false ) );
                writer.Write( request.RequestXML );
                writer.Flush();
                // Closing the writer closes the request stream, which completes the body before
                // BeginGetResponse is called.
                writer.Close();

                var result = request.Request.BeginGetResponse( new AsyncCallback( GetResponse_Completed ), request );
            }
            catch ( Exception ex )
            {
                request.IsError = true;
                // Any failure here, including in starting BeginGetResponse, is wrapped as a
                // CommunicationException, and the waiting caller is released.
                request.Exception = new CommunicationException( "Unable to connect to Service Host Manager", ex );
                request.ThreadBlocker.Set();
            }

        }

        private static bool IsResponseFaultException( string responseString )
        {
            // A fault is recognized only when the body begins with exactly this Fault element and
            // namespace; any other start sends the body to deserialization instead.
            if ( !String.IsNullOrEmpty( responseString ) && responseString.StartsWith( "<Fault xmlns=\"http://schemas.microsoft.com/ws/2005/05/envelope/none\">" ) )
                return true;


            return false;
        }
        private static Exception GetExceptionFromFault( string responseString )
        {
            StringBuilder result = new StringBuilder();

            XElement r = XElement.Parse( responseString );

            // Takes the first descendant named Text in any namespace; when none exists the
            // exception message is empty.
            XElement textValue = r.Descendants().FirstOrDefault( x => x.Name.LocalName == "Text" );
            if ( textValue != null )
                result.Append( textValue.Value );

            return new Exception( result.ToString() );
        }


        /// <summary>
        /// Runs when the response arrives. With status OK, a fault body becomes the stored
        /// exception, and any other body is deserialized only when a return type is expected. Any
        /// other status, or any exception while reading or parsing, marks the call failed.
        /// </summary>
        private static void GetResponse_Completed( IAsyncResult ar )
        {
            WCFRequestWrapper request = ar.AsyncState as WCFRequestWrapper;

            try
            {
                HttpWebResponse r = ( HttpWebResponse )request.Request.EndGetResponse( ar );
                if ( r.StatusCode == HttpStatusCode.OK )
                {
                    Stream receiveStream = r.GetResponseStream();
                    StreamReader readStream = new StreamReader( receiveStream );
                    string ResponseString = readStream.ReadToEnd();

                    if ( IsResponseFaultException( ResponseString ) )
                    {
                        request.IsError = true;
                        request.Exception = GetExceptionFromFault( ResponseString );
                        request.ThreadBlocker.Set();
                        return;
                    }
                    else
                    {
                        if ( request.CallInfo.ReturnType != null )
                        {
                            object result = DeserializeObject( request.CallInfo.MethodName, request.CallInfo.ReturnType, ResponseString );
                            request.ReturnValue = result;
                        }
                    }
                }
                else
                {
                    request.IsError = true;
                    request.Exception = new CommunicationException( "Status Code: " + r.StatusCode );
                }

                request.ThreadBlocker.Set();
            }
            catch ( Exception ex )
            {
                request.Exception = new CommunicationException( "Unable to connect to Service Host Manager", ex );
                request.IsError = true;
                request.ThreadBlocker.Set();
            }

        }

        private static string ConstructRequestXML( WCFCallInfo callInfo )
        {
            StringWriter sw = new StringWriter();

            using ( XmlWriter writer = XmlWriter.Create( sw, new XmlWriterSettings { OmitXmlDeclaration = true } ) )
            {
                writer.WriteStartElement( callInfo.MethodName, "http://tempuri.org/" );
                foreach ( WCFCallParameterInfo paramInfo in callInfo.ParameterInfos )
                {
                    // WriteRaw inserts each parameter's already-serialized XML as it is, without
                    // escaping or checking it.
                    writer.WriteRaw( SerializeObject( paramInfo.ParameterName, paramInfo.ParameterType, paramInfo.ParameterValue ) );
                }
                writer.WriteEndElement();
            }

            return sw.ToString();
        }



        private static string SerializeObject( string parameterName, Type parameterType, Object o )
        {
            // Uses the parameter name as the root element name in the tempuri namespace, so each
            // value appears under an element named after its parameter.
            var writer = new DataContractSerializer( parameterType, parameterName, "http://tempuri.org/" );
            StringWriter textWriter = new StringWriter();
            XmlWriter xmlWriter = XmlWriter.Create( textWriter, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false } );
            writer.WriteObject( xmlWriter, o );
            xmlWriter.Close();
            string output = textWriter.ToString();
            return output;
        }

        /// <summary>
        /// The reply's root must wrap, as its first child node, an element named method name plus
        /// Result; for GetItems that is GetItemsResult. That child is re-read on its own and
        /// deserialized as returnType.
        /// </summary>
        private static object DeserializeObject( string methodName, Type returnType, string contentString )
        {
            // strip off soap envelope
            StringReader stringReader = new StringReader( contentString );
            XElement outer = XElement.Load( stringReader );
            string contentS = outer.FirstNode.ToString( SaveOptions.DisableFormatting );

            XmlDictionaryReader reader =
                XmlDictionaryReader.CreateTextReader( Encoding.UTF8.GetBytes( contentS ),
                XmlDictionaryReaderQuotas.Max );

            var readerSerializer = new DataContractSerializer( returnType, methodName + "Result", "http://tempuri.org/" );

            object outcome = null;

            try
            {
                // With verifyObjectName true, ReadObject throws when the element name or namespace
                // differs from methodName + "Result" in tempuri.
                outcome = readerSerializer.ReadObject( reader, true );
            }
            catch ( Exception )
            {
                throw;
            }

            return outcome;
        }

        #region Decompress code

        /// <summary>
        /// Reads a reply whose sibling elements ObjectTypeName, IsArray, IsCompressed and Data come
        /// in that order, resolves the named type and deserializes Data into it. Returns null when
        /// no ObjectTypeName element exists; each other missing or unreadable element throws.
        /// </summary>
        private static object DecompressReply( string input )
        {
            using ( XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader( Encoding.UTF8.GetBytes( input ), XmlDictionaryReaderQuotas.Max ) )
            {
                if ( !reader.ReadToDescendant( "ObjectTypeName" ) )
                {
                    return null;
                }
                if ( !reader.Read() )
                    throw new Exception("ObjectTypeName can't be read");

                string objectTypeName = reader.ReadContentAsString();

                // ReadToNextSibling only moves forward, so a different element order makes it fail
                // even when the element is present.
                if ( !reader.ReadToNextSibling( "IsArray" ) )
                    throw new Exception( "IsArray element was not found" );

                if ( !reader.Read() )
                    throw new Exception( "IsArray can't be read" );

                bool isArray = reader.ReadContentAsBoolean();

                if (  !reader.ReadToNextSibling( "IsCompressed" ) )
                    throw new Exception( "IsCompressed element was not found" );

                if ( !reader.Read() )
                    throw new Exception( "IsCompressed can't be read" );

                bool isCompressed = reader.ReadContentAsBoolean();

                Type itemType = null;
                if ( !String.IsNullOrEmpty( objectTypeName ) )
                {
                    // Type.GetType resolves a name that is not assembly-qualified only against the
                    // executing assembly and the core library; an empty or unresolved name throws
                    // below.
                    itemType = Type.GetType( objectTypeName );
                }

                if ( itemType == null )
                    throw new Exception( "Cannot find compressed object type '" + objectTypeName + "'");

                if ( !reader.ReadToNextSibling( "Data" ) )
                    throw new Exception( "Data element was not found" );

                if ( !reader.Read() )
                    throw new Exception( "Data can't be read" );

                if ( isArray )
                {
                    // Turns the item type into its array type, for example Item into Item[], so
                    // the serializer reads the whole array.
                    itemType = Array.CreateInstance( itemType, 0 ).GetType();
                }

                var dataSerializer = new DataContractSerializer( itemType );

                if ( isCompressed )
                {
                    // Compressed Data is BinHex text that decodes to a zip archive whose reply.dat
                    // entry holds the serialized object.
                    byte[] receivedBytes = reader.ReadContentAsBinHex();
                    
                    try
                    {
                        // decompress
                        receivedBytes = ( Utilities.ZipUtilities.UnZipArray( receivedBytes, REPLY_COMPRESSED_FILE_NAME ) );
                    }
                    catch ( Exception )
                    {
                        throw;
                    }

                    using ( MemoryStream dataStream = new MemoryStream( receivedBytes ) )
                    {
                        return dataSerializer.ReadObject( dataStream );
                    }
                }
                else
                {
                    // Uncompressed Data is the serialized object's XML as text content, re-encoded
                    // to UTF-8 bytes for the serializer.
                    string s = reader.ReadContentAsString();
                    byte[] bytes = Encoding.UTF8.GetBytes( s );

                    using ( MemoryStream dataStream = new MemoryStream( bytes ) )
                    {
                        return dataSerializer.ReadObject( dataStream );
                    }
                }
            }
        }
        #endregion

        private const string REPLY_COMPRESSED_FILE_NAME = "reply.dat";
    }
}
