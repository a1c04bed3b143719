/*
 * A plain enum without data-contract attributes that offers three options for computing a
 * scheduled run day.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public enum ComputeScheduleOptions
    {
        RunOnCalculatedDay,
        FirstBusinessDayBefore,
        FirstBusinessDayAfter
    }
}
