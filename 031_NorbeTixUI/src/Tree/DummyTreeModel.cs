namespace NorbeTix.UI.Tree
{
    /// <summary>
    /// Used when there no child nodes required
    /// </summary>
    public sealed class DummyTreeModel : ISilverTreeModel
    {
        public DummyTreeModel()
        { }

        public ISilverNodeModel[] Nodes
        {
            get
            {
                // A fresh empty array on every read, never null, so callers can enumerate without
                // checks.
                return new ISilverNodeModel[0];
            }
        }

    }
}
