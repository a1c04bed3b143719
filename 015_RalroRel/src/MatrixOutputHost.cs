/*
 * Pairs a report context with a matrix part; holds no logic.
 */
using ZalvoVia.Mvc.Host.Models;
using Welnotec.Components.Page.Matrix;

public class MatrixOutputHost
{
    public ReportContextInfo ReportContextInfo { get; set; }
    public MatrixPart MatrixPart { get; set; }
}
