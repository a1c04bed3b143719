/*
 * Copies report field infos and data dimensions into lists; a null array argument leaves the
 * matching list empty instead of null.
 */
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using System.Collections.Generic;
using System.Linq;

public class MatrixAddWizard
{
    public List<ReportFieldInfo> ReportFieldInfos = new List<ReportFieldInfo>();
    public List<DataDimension> DataDimensions = new List<DataDimension>(); 
    public MatrixAddWizard(ReportFieldInfo[] reportFieldInfos , DataDimension[] dataDimensions)
    {
        if(reportFieldInfos != null)
        {
            ReportFieldInfos = reportFieldInfos.ToList();
        }
        if(dataDimensions != null)
        {
            DataDimensions = dataDimensions.ToList();   
        }
    }
}
