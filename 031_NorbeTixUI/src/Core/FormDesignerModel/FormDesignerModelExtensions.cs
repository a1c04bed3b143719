/*
 * Helpers over form components: a default name derived from the runtime type, a visibility check
 * that climbs the Container chain, and depth-first walks of nested containers. The enumerations
 * are lazy iterators, so the tree is read step by step as the caller advances.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public static class FormDesignerModelExtensions
    {
        public static string GetDefaultName(this ISilverFormComponent component)
        {
            if (component == null)
                return string.Empty;

            if (component is ISilverFormCustomDefaultName)
                return ( (ISilverFormCustomDefaultName)component ).GetDefaultName();

            // Example: "SilverTextBox" becomes "TextBox"; "Silverado" stays as it is because its
            // seventh character is lowercase, and "Silver" alone stays because the length must
            // exceed 6.
            string componentName = component.GetType().Name;
            if( ( componentName.StartsWith( "Silver" ) ) && ( componentName.Length > 6 ) && ( char.IsUpper( componentName[6] ) ) )
            {
                componentName = componentName.Substring( 6 );
            }
            return componentName;
        }

        public static bool IsFormComponentVisible( this ISilverFormComponent component )
        {
            if( component == null )
                return false;
            else if( component is UIElement && ( (UIElement)component ).Visibility == Visibility.Collapsed)
                return false;
            else if( component.Container != null )
                return IsFormComponentVisible( component.Container );
            else
                return true;
        }

        public static IEnumerable<ISilverFormComponent> EnumerateChildren(this ISilverFormContainer container)
        {
            if( container != null )
            {
                foreach( ISilverFormComponent loopComponent in container.Children )
                {
                    // Pre-order: each child is yielded before its own descendants, and nested
                    // containers are walked recursively; a null container yields nothing.
                    yield return loopComponent;
                    if( loopComponent is ISilverFormContainer )
                        foreach( ISilverFormComponent childInContainer in ( (ISilverFormContainer)loopComponent ).EnumerateChildren() )
                            yield return childInContainer;
                }
            }
        }

        public static IEnumerable<ISilverFormComponent> EnumerateChildrenAndSelf(this ISilverFormComponent component)
        {
            if( component != null )
            {
                // The component comes first, followed by all its descendants in the same pre-order
                // as EnumerateChildren.
                yield return component;
                if( component is ISilverFormContainer)
                    foreach( ISilverFormComponent childOrSelf in ( (ISilverFormContainer)component ).EnumerateChildren() )
                        yield return childOrSelf;
            }
        }
    }
}
