namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Kinds of the components a cross reference can point at.
    /// </summary>
    public static class Entity
    {
        public enum ComponentType
        {
            Behavior
        }
    }
}
