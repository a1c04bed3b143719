/*
 * Contracts for form designer parts: one supplies the validation message for missing data, the
 * other reacts to folder data, addition, removal, change and entity change messages.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IDataMissingErrorMessageProvider
    {
        string GetDataValidationErrorMessage(DataDescription dataDescription);
    }

    public interface IFolderAwareComponent
    {
        void OnFolderDataChanged(FolderDataChangedMessage message);
        void OnFolderRemoved(FolderRemovedMessage message);
        void OnFolderAdded(FolderAddedMessage message);
        void OnFolderChanged(FolderChangedMessage message);
        void OnFolderEntitiesChanged(FolderEntitiesChangedMessage message);
    }
}
