/*
 * WCF contract for references to external web services described by WSDL. A reference can be
 * created from a WSDL URL, from a URL with a user name and password, or from WSDL file bytes. Once
 * created, it can be edited, listed, looked up by name and regenerated by id. Fetching WSDL and
 * invoking a method each have a Start operation that returns a string, and a Result operation that
 * takes a requestId string. The Sync operations cover the WSDL fetch in one call. The contract
 * also extends the authenticated, initializable and async service contracts.
 */
using System;
using System.Security.Principal;
using System.ServiceModel;
using System.Xml.Serialization;

using Microsoft.OData.Edm;
using Microsoft.OData.Edm.Csdl;
using Microsoft.OData.Edm.Validation;

using Schema = Microsoft.OData.Edm.Csdl.CsdlReader;

using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.Properties.Attributes;
using System.Security.Cryptography;
using TorveNor.Utilities.Logging;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.Design.Properties;
using System.Xml.Schema;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [ServiceContract]
    public interface IExternalServiceReferenceService : IAuthenticatedService, IInitializableService, IAsyncService
    {
        // WSDL 
        [OperationContract]
        string CreateExternalWebServiceReferenceFromUrl(
            AbstractUserContext userContext,
            string folderId,
            string name,
            string wsdlUrl,
            string url,
            bool shareSession,
            string agentId);

        /// <summary>
        /// Same as the URL variant, plus a user name and a password passed as plain strings.
        /// </summary>
        [OperationContract]
        string CreateExternalWebServiceReferenceFromUrlWithCreds(
            AbstractUserContext userContext,
            string folderId,
            string name,
            string wsdlUrl,
            string url,
            bool shareSession,
            string userName,
            string password,
            string agentId);

        /// <summary>
        /// Takes the WSDL as file bytes instead of a WSDL URL; the url parameter is still passed
        /// separately.
        /// </summary>
        [OperationContract]
        string CreateExternalWebServiceReferenceFromFile(
            AbstractUserContext userContext,
            string folderId,
            string name,
            byte[] wsdlFile,
            string url,
            bool shareSession,
            string agentId);

        /// <summary>
        /// Takes the whole ExternalWebServiceReference object rather than an id and a set of
        /// changed fields.
        /// </summary>
        [OperationContract]
        void EditExternalWebServiceReference(
            AbstractUserContext userContext,
            ExternalWebServiceReference service);

        [OperationContract]
        ExternalWebServiceReference[] GetWebServiceReferences( AbstractUserContext userContext );

        /// <summary>
        /// Looks a reference up by name; GetWebServiceReferencesNames returns only the names as
        /// strings.
        /// </summary>
        [OperationContract]
        ExternalWebServiceReference GetWebServiceReferenceByName( AbstractUserContext userContext, string name );

        [OperationContract]
        String[] GetWebServiceReferencesNames( AbstractUserContext userContext );

        /// <summary>
        /// Takes the reference id, not its name.
        /// </summary>
        [OperationContract]
        void RegenerateWebServiceReference( AbstractUserContext userContext, string id );

        /// <summary>
        /// Credentials and an agent id travel with the request; by name, this pairs with
        /// GetWebServiceWSDLResult, which takes a requestId.
        /// </summary>
        [OperationContract]
        string StartGetWebServiceWSDL( AbstractUserContext userContext, string url, Credentials credentials, string agentId );

        /// <summary>
        /// Same inputs as StartGetWebServiceWSDL, but its matching result operation returns a
        /// structured WebServiceWSDLResult instead of a plain string.
        /// </summary>
        [OperationContract]
        string StartGetWebServiceWSDLWithXmlSchemaAndImportedDescription( AbstractUserContext userContext, string url, Credentials credentials, string agentId );

        /// <summary>
        /// Result side of StartGetWebServiceWSDL; takes the requestId string and returns the WSDL
        /// as a string.
        /// </summary>
        [OperationContract]
        string GetWebServiceWSDLResult( AbstractUserContext userContext, string requestId );

        [OperationContract]
        WebServiceWSDLResult GetWebServiceWSDWithXmlSchemaAndImportedDescriptionResult( AbstractUserContext userContext, string requestId );

        /// <summary>
        /// Identifies the target by url, dllPath, className, methodName and messageName and passes
        /// the inputs as an object array; shareSession and useWindowsCredentials are per-call
        /// flags.
        /// </summary>
        [OperationContract]
        string StartInvokeWebServiceMethod( AbstractUserContext userContext, string url, string dllPath, string className, string methodName, string messageName, object[] inputs, Credentials credentials, bool shareSession, string agentId, bool useWindowsCredentials );

        /// <summary>
        /// Returns the outputs of the invocation as an object array for the given requestId.
        /// </summary>
        [OperationContract]
        object[] GetInvokeWebServiceMethodResult( AbstractUserContext userContext, string requestId );

        //
        // functions for external services wrapper
        //
        // these functions are syncronous functions.  Any need to use the async model has been abstracted away
        //

        [OperationContract]
        string GetWebServiceWSDLSync( AbstractUserContext userContext, string url, Credentials credentials, string agentId);

        /// <summary>
        /// Single-call counterpart of the WithXmlSchemaAndImportedDescription start and result
        /// pair, returning the same WebServiceWSDLResult.
        /// </summary>
        [OperationContract]
        WebServiceWSDLResult GetWebServiceWSDLWithXmlSchemaAndImportedDescriptionSync( AbstractUserContext userContext, string url, Credentials credentials, string agentId);

        /// <summary>
        /// Takes WSDL file bytes and no URL, credentials or agent id.
        /// </summary>
        [OperationContract]
        string GetWebServiceWSDLFromFileSync( AbstractUserContext userContext, byte[] wsdlFile );
       
    }
}
