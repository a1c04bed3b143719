namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Marks folder behaviors of folders that hold the action flows extending a type (entity
    /// actions, folder behavior actions, flow execution actions).
    /// </summary>
    public interface IActionExtensionFolder
    {
    }
}
