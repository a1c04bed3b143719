/*
 * Age filters; the From entries name dates listed in AssignmentDateParms.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    public enum AssignmentAgeParms
    {
        OlderThan,
        CreatedWithin,
        FromWarnDate,
        FromLateDate,
        FromEscalateDate,
        StartingIn
    }
}
