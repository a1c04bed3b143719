/*
 * Adds no members to ResultWithEvents and is marked obsolete, so the compiler warns callers to use
 * the base class directly.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties;
using NorbeTix.UI.Utilities;
using System;
using TorveNor.Design;

namespace TorveNor.Design.Flow
{
    [Obsolete("This class will be removed in version 8. Use TorveNor.Design.Properties.ResultWithEvents instead.")]
    [DataContract]
    public sealed class FlowEditServiceEventsReturn : ResultWithEvents
    {
    }
}
