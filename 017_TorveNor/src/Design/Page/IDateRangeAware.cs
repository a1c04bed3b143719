/*
 * Reports whether a page component shows a date range picker.
 */
using System;
namespace TorveNor.Design.Page
{
    public interface IDateRangeAware
    {
        Boolean ShowDateRangePicker { get; }
    }
}
