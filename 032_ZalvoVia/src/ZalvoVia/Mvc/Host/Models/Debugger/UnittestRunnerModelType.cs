/*
 * Lists three unit test runner kinds, the debugger kinds without Global.
 */
namespace ZalvoVia.Mvc.Host.Models.Debugger
{
    public enum UnittestRunnerModelType { 
        Flow,
        Rule,
        MatrixRule
    } 
}
