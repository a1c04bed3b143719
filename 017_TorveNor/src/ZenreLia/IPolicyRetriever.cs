/*
 * WCF web contract that answers HTTP GET /clientaccesspolicy.xml with the stream from GetPolicy.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
namespace ZenreLia
{
    [ServiceContract()]
    public interface IPolicyRetriever
    {
        [OperationContract]
        [WebGet(UriTemplate = "/clientaccesspolicy.xml")]
        Stream GetPolicy();
    }


}
