/*
 * Contract for starting a debugger on a custom flow.
 */
using System;
using TorveNor.ServiceLayer.Services;
using System.Windows;
using NorbeTix.UI.Core;
using NorbeTix.UI.Controls.Timber;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service.Debugging;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Summary description for ICustomFlowDebugger
    /// </summary>
    public interface ICustomFlowDebugger
    {
        /// <summary>
        /// Takes only the flow id and returns nothing, so any outcome has to be reported by other
        /// means.
        /// </summary>
        void Start(String flowId);
    }
}
