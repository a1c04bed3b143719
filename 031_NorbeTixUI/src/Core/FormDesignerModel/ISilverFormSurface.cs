/*
 * Describes the designer surface that hosts a form. It accepts children at a point with a size
 * offset, raises selection, add and remove events, and holds a replaceable root container. It also
 * exposes the form's custom rules, data flows and font.
 */
using System.Collections.Generic;
using System.Windows;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormSurface : ISilverSurface
    {
        bool AddChild(ISilverFormComponent child, Point location, Size offset);
        event SilverFormContainerEventHandler ComponentSelected;
        event SilverFormContainerEventHandler ComponentAdded;
        event SilverFormContainerEventHandler ComponentRemoved;
        ISilverFormContainer RootContainer { get; set; }
        event System.EventHandler RootContainerChanged;
        SilverEnvironmentState EnvironmentState { get; }
        string ElementRegistrationId { get; }
        IEnumerable<ISilverFormComponent> FilterChildren(System.Predicate<ISilverFormComponent> verb);

        FormCustomRule[] CustomRules { get; }
        FormDataFlow[] DataFlows { get; }
        LabelAttributes FormFont { get; }
    }
}
