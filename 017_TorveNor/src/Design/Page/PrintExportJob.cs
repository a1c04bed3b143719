/*
 * Plain mutable state for one print or export job: id, user context, progress flags, and slots for
 * an exception, a result string and file info, all initially unset.
 */
namespace TorveNor.Design.Page;

using System;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

internal sealed class PrintExportJob
{
    internal string Id { get; set; } = null;
    internal AbstractUserContext Context { get; set; } = null;
    internal bool Started { get; set; } = false;
    internal bool Finished { get; set; } = false;
    internal Exception Exception { get; set; } = null;
    internal string Result { get; set; } = null;
    internal FileInfoData FileInfoData { get; set; } = null;
}
