/*
 * Creates an object editor from the class name in an EditorInformation, hides the context menu,
 * attaches an optional completion callback and runs the editor. Editors with their own UI are
 * initialized and then executed against the context. Other editors that are UIElements are
 * initialized and shown in a resizable SilverWindow titled with the information's name. Execute is
 * the extension-method form of ExecuteObjectEditor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using NorbeTix.UI.Contexts;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Core
{
    public static class ObjectEditorHelper
    {
        
        public static void Execute(this EditorInformation information, ISilverContext context, IContextProvider provider, Action<IObjectEditor> completedCallback = null)
        { 
            ExecuteObjectEditor(information, context, provider, completedCallback); 
        }

        public static void ExecuteObjectEditor(EditorInformation information, ISilverContext context, IContextProvider provider, Action<IObjectEditor> completedCallback = null)
        {
            // CreateInstance... but really the short name is given, so resolving.
            IObjectEditor editor;
            try
            {
                 // Any failure to resolve or instantiate the type, or an instance that is not an
                 // IObjectEditor, is rethrown as InvalidOperationException with the first error as
                 // the inner exception.
                 editor= Activator.CreateInstance(information.EditorClassName.FindTypeByFullName()) as IObjectEditor; 
                 if(editor == null)
                     throw new NullReferenceException(); 
            }
            catch( Exception e )
            {
                throw new InvalidOperationException( "Could not create IObjectEditor.", e );
            }

            // setup
            ContextMenuView.HideMenu();
            // Subscribing before Initialize and Execute means a Completed event raised during
            // either of them still reaches the callback.
            if( completedCallback != null )
                editor.Completed += completedCallback;

            // run.
            if ( editor is IObjectEditorCustomUI )
            {
                editor.Initialize(context, provider, information);
                ( (IObjectEditorCustomUI)editor ).Execute( context );
            }
            else if( editor is UIElement )
            {
                // The cast throws InvalidCastException if the editor is a UIElement but not a
                // FrameworkElement.
                SilverWindow window = new SilverWindow( (FrameworkElement)editor)
                {
                    CanResize = true,
                    Title = information.Name
                };

                // Initialize runs after the window has been built but before it is shown.
                editor.Initialize( context, provider, information);
                window.Show();
            }
            else
                throw new InvalidOperationException( "IObjectEditor is not an UIElement." );
        }
    }
}
