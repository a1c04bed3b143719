/*
 * Shows or hides actions; Show is 0 and so the default value.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    public enum ActionsVisibilityEnum
    {
        Show,
        Hide
    }    
}
