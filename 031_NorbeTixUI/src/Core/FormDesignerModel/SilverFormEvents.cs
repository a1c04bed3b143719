#if SILVERLIGHT
using System.Windows;
using NorbeTix.UI.Providers;
#endif

namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Names a form event and whether raising it is treated as a value change.
    /// </summary>
    public struct SilverFormEvent
    {
        string name;
        bool valueChanged;

        public string Name
        {
            get
            {
                return this.name;
            }
        }
        public bool ValueChanged
        {
            get
            {
                return this.valueChanged;
            }
            set
            {
                this.valueChanged = value;
            }
        }

        public SilverFormEvent(string name, bool changesValue)
        {
            this.name = name;
            this.valueChanged = changesValue;
        }
    }

    /// <summary>
    /// Shared event definitions; they are mutable static fields, so changing one affects every
    /// user.
    /// </summary>
    public static class SilverFormEvents
    {
        public static SilverFormEvent Click = new SilverFormEvent("Click", true);
        public static SilverFormEvent Clear = new SilverFormEvent("Clear", true);
        public static SilverFormEvent Exit = new SilverFormEvent("Exit", true);
        /// <summary>
        /// Enter is the only event here that does not mark a value change.
        /// </summary>
        public static SilverFormEvent Enter = new SilverFormEvent("Enter", false);
        public static SilverFormEvent StoppedTyping = new SilverFormEvent("Stopped Typing", true);
        public static SilverFormEvent ValueChanged = new SilverFormEvent("Value Changed", true);
        public static SilverFormEvent SelectionChanged = new SilverFormEvent("Selection Changed", true);
        public static SilverFormEvent RowAdded = new SilverFormEvent("Row Added", true);
        public static SilverFormEvent RowRemoved = new SilverFormEvent("Row Removed", true);

#if SILVERLIGHT
        /// <summary>
        /// Returns false when the component is not a DependencyObject or no runtime surface is
        /// provided to it; true once events are handed over.
        /// </summary>
        public static bool RaiseSilverFormEvents(this ISilverFormComponent component, params SilverFormEvent[] events)
        {
            DependencyObject dep = component as DependencyObject;
            if (dep == null)
                return false;

            ISilverRuntimeFormSurface surface = dep.GetProvidedStuff<ISilverRuntimeFormSurface>();
            if (surface == null)
                return false;

            // A null params array is passed on as an empty array.
            surface.RaiseEvents(component, events ?? new SilverFormEvent[0]);
            return true;
        }
#endif
    }
}
