/*
 * Flat tree for the theme editor: AddNode appends in call order, and every read of Nodes returns a
 * new array copy of the list.
 */
using System.Collections.Generic;
using NorbeTix.UI.Tree;

namespace NorbeTix.UI.Themes
{
    /// <summary>
    /// Tree for theme editor
    /// </summary>
    public class ThemeTreeModel : ISilverTreeModel
    {
        private List<ISilverNodeModel> nodes = new List<ISilverNodeModel>();

        public ISilverNodeModel[] Nodes { get { return nodes.ToArray(); } }

        public void AddNode(ISilverNodeModel node)
        {
            nodes.Add(node);
        }
    }
}
