/*
 * Declares the WCF contract for the form designer: loading a form into a designer session, editing
 * its components and grid layout, the toolbox, rollback points, the clipboard, tab order and
 * saving. Apart from Load, GetDataDescriptionsByFullName and the editing-context operations, every
 * operation takes the caller's user context and a designer session ID. Most edits report back
 * through EventsReturn or EventsAndDataReturn values. Unlike IFormEditService and IFormService,
 * this contract does not extend IAuthenticatedService.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;
using System.ServiceModel;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The form designer service: opens, edits, previews and saves form surfaces.
    /// </summary>
    [ServiceContract]
    public interface IFormDesignerService
    {
        /// <summary>
        /// The only operation that opens a session rather than addressing one. It identifies the
        /// form by element registration ID and also takes folder, flow session and flow step IDs.
        /// </summary>
        [OperationContract]
        FormDesignInfo Load(AbstractUserContext userContext, string elementRegistrationtID, string folderId, string flowSessionId, string flowStepId);

        [OperationContract]
        void Close(AbstractUserContext userContext, string formDesignerSessionInfoId);

        /// <summary>
        /// Returns a bool for the session, while Close and the Save operations return nothing.
        /// </summary>
        [OperationContract]
        bool FormHasChanges(AbstractUserContext userContext, string formDesignerSessionInfoId);

        /// <summary>
        /// There are three save forms: plain, with preview image bytes, and with preview bytes plus
        /// a comment.
        /// </summary>
        [OperationContract]
        void Save(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        void SaveWithPreview(AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview);

        [OperationContract]
        void SaveWithPreviewAndComment(AbstractUserContext userContext, string formDesignerSessionInfoId, byte[] preview, string comment);

        /// <summary>
        /// The surface is returned as raw bytes, while GetDesignerTree returns the components as
        /// FormElementInfo values.
        /// </summary>
        [OperationContract]
        byte[] GetDesignerSurface(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        FormElementInfo[] GetDesignerTree(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        FormDesignInfo GetFormDesignInfo(AbstractUserContext userContext, string formDesignerSessionInfoId);

        /// <summary>
        /// Takes several component IDs at once and returns a string; GetEditInputDataContext takes
        /// no component and also returns a string.
        /// </summary>
        [OperationContract]
        string GetEditObjectContext(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds);

        [OperationContract]
        string AddFormInputData(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        DataPair[] GetQuickEditObjectContext(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool genericComponent);

        /// <summary>
        /// The new value is sent as a single string, and the resulting designer events come back in
        /// EventsReturn.
        /// </summary>
        [OperationContract]
        EventsReturn SetComponentQuickEditValue(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string value);

        [OperationContract]
        EventsReturn ReplaceComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, ControlReplacementInfo replacement);

        [OperationContract]
        EditorInformation[] GetComponentEditors(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool includeQuickAdd);

        [OperationContract]
        EventsReturn AddGridRow(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId);

        [OperationContract]
        EventsReturn AddGridColumn(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId);

        [OperationContract]
        EventsReturn ConvertToGridLayout(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, bool recursive);

        [OperationContract]
        EventsReturn UpdateUserDefinedComponentFormId(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string formId);

        /// <summary>
        /// Returns EventsAndDataReturn rather than EventsReturn, so the caller gets data back along
        /// with the events, as with Paste and the tab-order operations.
        /// </summary>
        [OperationContract]
        EventsAndDataReturn AddComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentCreationInfo componentInfo);

        [OperationContract]
        EventsReturn CreateLabelForComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, string componentId, string label, FormComponentCreationInfo labelInfo);

        /// <summary>
        /// Move and update each have a single form and a batch form; the batch forms take arrays of
        /// the same info types.
        /// </summary>
        [OperationContract]
        EventsReturn MoveComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo componentInfo);

        [OperationContract]
        EventsReturn MoveComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentMoveInfo[] componentInfos);

        [OperationContract]
        EventsReturn UpdateComponent(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo componentInfo);

        [OperationContract]
        EventsReturn UpdateComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, FormComponentInfo[] componentInfos);

        [OperationContract]
        EventsReturn RemoveComponents(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] componentIds);

        /// <summary>
        /// Toolbox operations take node paths as string arrays or a search string. The Data
        /// variants are separate operations that return the same FormToolboxInformation type.
        /// </summary>
        [OperationContract]
        string[] GetToolboxCategories(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes);

        [OperationContract]
        FormToolboxInformation[] GetToolboxInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes);

        [OperationContract]
        FormToolboxInformation[] GetToolboxRecent(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        FormToolboxInformation[] SearchToolboxInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString);

        [OperationContract]
        FormToolboxInformation[] GetToolboxFavoriteSteps(AbstractUserContext context, string formDesignerSessionInfoId);

        [OperationContract]
        FormToolboxInformation[] GetToolboxDataInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string[] nodes);

        [OperationContract]
        FormToolboxInformation[] SearchToolboxDataInformation(AbstractUserContext userContext, string formDesignerSessionInfoId, string searchString);

        /// <summary>
        /// Rollback and roll-forward points are listed as plain strings, and RollBack and
        /// RollForward each take one such name.
        /// </summary>
        [OperationContract]
        string[] GetRollBackPointsForSession(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        void RollBack(AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName);

        [OperationContract]
        string[] GetRollForwardPointsForSession(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        void RollForward(AbstractUserContext userContext, string formDesignerSessionInfoId, string snapshootName);

        /// <summary>
        /// For the clipboard, Copy returns nothing and Cut returns events, both by component ID,
        /// while Paste takes a FormComponentInfo and returns events with data.
        /// </summary>
        [OperationContract]
        bool CanPaste(AbstractUserContext context, string formDesignerSessionInfoId);

        [OperationContract]
        void Copy(AbstractUserContext context, string formDesignerSessionInfoId, string componentId);

        [OperationContract]
        EventsReturn Cut(AbstractUserContext context, string formDesignerSessionInfoId, string componentId);

        [OperationContract]
        EventsAndDataReturn Paste(AbstractUserContext context, string formDesignerSessionInfoId, FormComponentInfo componentInfo);

        /// <summary>
        /// The tab-order reset takes a bool, and both it and the explicit order from
        /// SetComponentsTabOrder return events with data.
        /// </summary>
        [OperationContract]
        EventsAndDataReturn SetResetComponentsTabOrder(AbstractUserContext context, string formDesignerSessionInfoId, bool isSelected);

        [OperationContract]
        EventsAndDataReturn SetComponentsTabOrder(AbstractUserContext context, string formDesignerSessionInfoId, FormElementTabInfo[] formElementTabInfos);

        /// <summary>
        /// Addressed by an editing context ID rather than a designer session ID; typeName is sent
        /// as a string.
        /// </summary>
        [OperationContract]
        void SetDefinedColumnEditorValue(AbstractUserContext userContext, string editingContextId, string typeName);

        /// <summary>
        /// The tab index is sent as a string, unlike the int row and column indexes of the insert
        /// operations.
        /// </summary>
        [OperationContract]
        void UpdateDesignTimeTabId(AbstractUserContext context, string formDesignerSessionInfoId, string componentId, string tabIndex);

        [OperationContract]
        DataDescription[] GetRootFormDataDescriptions(AbstractUserContext context, string formDesignerSessionInfoId);

        /// <summary>
        /// Needs no session; descriptions are looked up by a full name and a DataDescriptionType.
        /// </summary>
        [OperationContract]
        DataDescription[] GetDataDescriptionsByFullName(AbstractUserContext context, string fullName, DataDescriptionType descriptionType);

        [OperationContract]
        string GetBeforeSaveNotes(AbstractUserContext context, string formDesignerSessionInfoId);

        [OperationContract]
        void SetDesignerInfo(AbstractUserContext userContext, string formDesignerSessionInfoId, DesignerInfo info);

        [OperationContract]
        string GetEditInputDataContext(AbstractUserContext userContext, string formDesignerSessionInfoId);

        [OperationContract]
        void SetDesignerChanged(AbstractUserContext userContext, string formDesignerSessionInfoId);

        /// <summary>
        /// Ownership of a designer session can be checked and removed; removal reports its result
        /// as a bool.
        /// </summary>
        [OperationContract]
        bool IsFormDesignerSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId);

        [OperationContract]
        bool RemoveFormDesignerSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId);

        /// <summary>
        /// Row and column insertion by session and component ID returns events. The ViaContextId
        /// forms address the grid by editing context ID and a string path, and return nothing.
        /// </summary>
        [OperationContract]
        EventsReturn InsertRowAt(AbstractUserContext userContext, string sessionId, int currentRowIndex, string componentId, InsertColumnRowAt insertAt);

        [OperationContract]
        EventsReturn InsertColumnAt(AbstractUserContext userContext, string sessionId, int currentColumnIndex, string componentId, InsertColumnRowAt insertAt);

        [OperationContract]
        void InsertRowAtViaContextId(AbstractUserContext userContext, string editingContextId, int currentRowIndex, string[] path, InsertColumnRowAt insertAt);

        [OperationContract]
        void InsertColumnAtViaContextId(AbstractUserContext userContext, string editingContextId, int currentColumnIndex, string[] path, InsertColumnRowAt insertAt);

    }
}
