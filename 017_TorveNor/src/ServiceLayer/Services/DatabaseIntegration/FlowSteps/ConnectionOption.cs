/*
 * Three connection choices, internal to their assembly, with display text held in Description
 * attributes.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    internal enum ConnectionOption
    {
        [Description("Use Current Connection")]
        UseCurrentConnection,

        [Description("Use Custom Connection")]
        UseCustomConnection,

        [Description("Use External Database")]
        UseExternalDatabase
    } // enum ConnectionOption
}
