namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// The XML namespaces the data contracts of the platform's system folders are published under.
    /// </summary>
    public static class DecisionsNamespace
    {
        public const string Office = "http://schemas.decisions.com/2010/office";
    }
}
