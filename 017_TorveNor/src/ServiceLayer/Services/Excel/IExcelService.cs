/*
 * WCF contract, extending IAuthenticatedService, that converts Excel bytes to CSV text and CSV
 * text to Excel bytes, with ExcelFileType naming the format.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using System.Web;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.ServiceLayer.Services.Excel
{
    [ServiceContract]
    public interface IExcelService : IAuthenticatedService
    {
        [OperationContract]
        string ExcelToCsv(AbstractUserContext user, byte[] input, ExcelFileType fileType);

        [OperationContract]
        byte[] CSVToExcel(AbstractUserContext user, string data, ExcelFileType fileType);
    }
}
