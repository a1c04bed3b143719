/*
 * Category node that holds child generators. It raises events when a property value changes or
 * when its own structure changes, and declares the delegate for the structure event.
 */
namespace TorveNor.Design.Properties.Internal
{
    public interface ICategoryGenerator : IGenerator
    {
        IGenerator[] Children { get; }
        event PropertyGeneratorEventHandler PropertyValueChanged;
        event CategoryGeneratorEventHandler StructureChanged;
    }

    public delegate void CategoryGeneratorEventHandler(object sender, CategoryGeneratorEventArgs args);
}
