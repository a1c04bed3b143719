/*
 * Declares a WCF contract for a merge editor that works on objects held behind context ids. Its
 * operations register a context provider for a property under a parent context, build or switch a
 * MergeEditorModel, and copy a property value between contexts or set it to null. Property
 * operations share a path array, a list-update flag and an index, and DataPair arguments name the
 * objects to keep and delete.
 */
using System;
using TorveNor.Data.ORMapper;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.MergeEditor
{
    [ServiceContract]
    public interface IMergeEditorService
    {

        [OperationContract]
        String RegisterContextProviderForProperty(AbstractUserContext context, String ParentContextId, String propertyName, string[] propertyPath, bool isListValueUpdate, int index);
        
        /// <summary>
        /// Identifies the merge by the edit action's unique name, not by a context id.
        /// </summary>
        [OperationContract]
        MergeEditorModel SwitchMergeEditorOjects(AbstractUserContext context, String mergeEditActionUniqueName, bool isSwitched);

        [OperationContract]
        bool CopyPropertyValueFromOneContextToAnother(AbstractUserContext context, String copyFromContextId, String copyToContextId, string[] propertyPath, bool isListValueUpdate, int index);

        [OperationContract]
        bool SetNullValueToProperty(AbstractUserContext context, String contextId, string[] propertyPath, bool isListValueUpdate, int index);

        [OperationContract]
        DataPair GetTargetByContextId(AbstractUserContext context, string contextId);

        [OperationContract]
        MergeEditorModel GetMergeEditorModel(AbstractUserContext userContext, DataPair ObjectToKeepPair, DataPair ObjectToDeletePair, bool isSwitch);

        [OperationContract]
        String GetObjectString(AbstractUserContext userContext, DataPair ObjectPair);
    }
}
