/*
 * Declares the FolderSource choices and IFastFileWriterOperation, a unit of work with settable
 * waiting, complete and exception state whose DoIt receives a FastFileWriter to act on.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using System.Text.Encodings.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps;

public enum FolderSource
{
    Specify,
    FlowInput,
    ChildProcess
}

public interface IFastFileWriterOperation
{
    bool IsWaiting { get; set; }

    bool IsComplete { get; set; }

    Exception Exception { get; set; }

    void DoIt(FastFileWriter cw);
}
