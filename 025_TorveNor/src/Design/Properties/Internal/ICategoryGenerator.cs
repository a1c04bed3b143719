/*
 * A category node in the generator tree. Its Children are generators and, since ICategoryGenerator
 * is itself an IGenerator, they can be nested categories. It exposes events for child value
 * changes and structure changes.
 */
namespace TorveNor.Design.Properties.Internal {
    public delegate void CategoryGeneratorEventHandler(object sender, CategoryGeneratorEventArgs args);
    public interface ICategoryGenerator : TorveNor.Design.Properties.Internal.IGenerator, System.ComponentModel.INotifyPropertyChanged {
        TorveNor.Design.Properties.Internal.IGenerator[] Children { get; }
        event TorveNor.Design.Properties.Internal.PropertyGeneratorEventHandler PropertyValueChanged;
        event TorveNor.Design.Properties.Internal.CategoryGeneratorEventHandler StructureChanged;
    }
}
