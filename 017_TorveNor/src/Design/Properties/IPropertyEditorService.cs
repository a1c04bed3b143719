/*
 * WCF service contract through which a property editor client sends edited values back to the
 * server. Every operation but ParseDateTime takes the caller's AbstractUserContext, the id of an
 * editing context and a path of string segments that locates the property inside that context.
 * Values mostly arrive as strings or primitive types, and most operations return nothing.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties;

[ServiceContract]
public interface IPropertyEditorService
{
    /// <summary>
    /// Array elements come in as strings, and NumericArrayType names the element type to use. This
    /// is the only operation here that returns ValidationIssue values.
    /// </summary>
    [OperationContract]
    ValidationIssue[] SetNumericArrayValue(AbstractUserContext userContext, string editingContextId, string[] path, string[] value, Attributes.NumericArrayEditorType NumericArrayType);
    [OperationContract]
    void SubmitCharArrayValue(AbstractUserContext userContext, string editingContextId, string[] path, string value);
    [OperationContract]
    void SubmitStringArrayValue(AbstractUserContext userContext, string editingContext, string[] path, string[] selectedElements);
    /// <summary>
    /// Text form of SubmitDateTimeValue below, so the client can send either a raw string or a
    /// DateTime.
    /// </summary>
    [OperationContract]
    void SubmitDateTimeValueAsString(AbstractUserContext userContext, string editingContextId, string[] path, string dateTime);
    [OperationContract]
    void SubmitDateTimeValue(AbstractUserContext userContext, string editingContextId, string[] path, DateTime dateTime);
    /// <summary>
    /// Takes no editing context id or path, so it addresses no property; it only reads dateText
    /// against dateTimeFormat.
    /// </summary>
    [OperationContract]
    ParseDateTimeResult ParseDateTime(AbstractUserContext userContext, string dateText, string dateTimeFormat);
    [OperationContract]
    void UploadFileValue(AbstractUserContext userContext, string editingContextId, string[] path, string fileReferenceId);
    [OperationContract]
    void PickMultiFileValue(AbstractUserContext userContext, string editingContextId, string[] path, string[] filesId);
    /// <summary>
    /// Takes the same arguments as UploadFileValue, but this one returns a string.
    /// </summary>
    [OperationContract]
    string SubmitFileReference(AbstractUserContext userContext, string editingContextId, string[] path, string fileReferenceId);
    [OperationContract]
    void AddGroupNameToList(AbstractUserContext userContext, string editingContextId, string[] path, string[] groupListBoxText);
    [OperationContract]
    void RemoveGroupNameFromList(AbstractUserContext userContext, string editingContextId, string[] path, string[] listBoxText);
    [OperationContract]
    void SubmitChartSourcePickerEditorValue(AbstractUserContext userContext, string editingContextId, string[] path, string elementId, string sourceMode, string defaultSeries);
    [OperationContract]
    void SubmitMergeTextEditorValue(AbstractUserContext userContext, string editingContextId, string[] path, string selectedvalue);
    [OperationContract]
    void SubmitTimeSpanValue(AbstractUserContext userContext, string editingContextId, string[] path, TimeSpan timeSpanValue);
    /// <summary>
    /// The type argument picks one of the NumericEditorType values, Byte through Decimal, for the
    /// string value.
    /// </summary>
    [OperationContract]
    void SubmitDigitsEditorValue(AbstractUserContext userContext, string editingContext, string[] path, string value, NumericEditorType type, bool isnullableType);
    /// <summary>
    /// Adds an item chosen by type name and returns a ContextProviderNode. EditValueAndOpenEditor
    /// below addresses an existing item by index instead.
    /// </summary>
    [OperationContract]
    ContextProviderNode AddValueAndOpenEditor(AbstractUserContext userContext, string editingContextId, string[] path, string itemType);
    [OperationContract]
    ContextProviderNode EditValueAndOpenEditor(AbstractUserContext userContext, string editingContextId, string[] path, int itemIndex);
    [OperationContract]
    void RemoveDataDiagram(AbstractUserContext userContext, string editingContextId, string[] path, string diagramId);
}
