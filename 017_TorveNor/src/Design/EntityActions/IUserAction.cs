namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Marks actions that run a user's own flows or providers, so that folder behaviors keep them
    /// among the actions they show.
    /// </summary>
    public interface IUserAction
    {
    }
}
