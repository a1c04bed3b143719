/*
 * Lists four debugger model kinds: Flow, Rule, MatrixRule and Global.
 */
namespace ZalvoVia.Mvc.Host.Models.Debugger
{
    public enum DebuggerModelType
    { 
        Flow,
        Rule, 
        MatrixRule,
        Global
    }   
}
