/*
 * Common contract for report filters and data sources: an id, a name, the owning ReportDefinition
 * and runtime-edit flags. IsSharingValue is read-only. The attributes mark it writable and name,
 * by assembly-qualified string, an object editor shown below the properties as Runtime Editable.
 */
using System;
using TorveNor.Design.Flow;

using TorveNor.Design.Properties;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report
{
    [Writable]
    [ObjectEditor("Welnotec.Designers.Reports.ObjectEditors.FilterRuntimeEditableEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null",
        ObjectEditorType.BelowProperties, "Runtime Editable")]
    public interface IReportFilter
    {
        string ID {get; set;}
        string Name {get; set;}
        ReportDefinition Report {get; set;}
      
        bool IsRuntimeEditable { get; set; }
        bool IsSharingValue { get; }
    }
}
