/*
 * Nodes that name their template children and then receive them as a name-to-object dictionary.
 */
using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Tree
{
    public interface ISilverNodeModelWithProcessOfTemplate
    {
        string[] TemplateChildren { get; }
        void ProcessTemplate(IDictionary<string, DependencyObject> templateChildren);
    }
}
