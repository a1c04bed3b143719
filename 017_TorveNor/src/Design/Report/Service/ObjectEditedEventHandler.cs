/*
 * Callback that receives the user context, the obejctContextID string and the object that was
 * edited.
 */
namespace TorveNor.Design.Report.Service
{
    public delegate void ObjectEdited(TorveNor.ServiceLayer.Utilities.AbstractUserContext user, string obejctContextID, object editedObject);
}
