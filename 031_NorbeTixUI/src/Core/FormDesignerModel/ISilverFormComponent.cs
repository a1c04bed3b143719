using System.Windows.Media.Imaging;
using System.Xml.Linq;
using NorbeTix.UI.Adorners;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// This interface defines properties that every component of a form will have. Mostly these properties are for the component drawing itself (rectangles,picture paths, text etc) and for supporting adorners
    /// </summary>
    public partial interface ISilverFormComponent
    {
        /// <summary>
        /// Every form component exposes its toolbox metadata and reacts when data is renamed or
        /// removed.
        /// </summary>
        string TypeName { get; }
        string GroupName { get; }

        OutcomeScenarioData[] OutcomeScenarios { get; }

        AbstractUserContext User { get; set; }

        XElement ToolboxXml { get; set; }

        BitmapImage ToolboxIcon { get; set; }

        /// <summary>
        /// Builds the component's properties from the form's input data.
        /// </summary>
        void GenerateComponentProperties(DataDescription[] inputData);

        void DataLabelRenamed(DataRenameRecord[] record);

        /// <summary>
        /// Receives the picker's choice along with the variable name and rename pair.
        /// </summary>
        void DataPickerCallback(DataDescription result, string variableName, FlowMode.Item renamingPair);

        /// <summary>
        /// Designer mode flag
        /// </summary>
        bool IsDesigner { get; set; }

        void DataLabelRemoved(string[] labels);
    }

    /// <summary>
    /// A component that draws its own adorners and can change them when it is selected.
    /// </summary>
    public interface ISilverFormAdornerComponent : ISilverFormComponent, System.ComponentModel.INotifyPropertyChanged
    {
        bool WhenChildSelected { get; }

        void ShowAdorners(IAdornerLayer layer);
        void HideAdorners(IAdornerLayer layer);
    }
}
