/*
 * A command for entity hyperlinks. It passes the entity id and class name to
 * ActionHelper.HandleActions, together with the page's folder id and a screen point just after the
 * end of the clicked link. CanExecute requires both strings to be non-empty and the parameter to
 * be a TextElement, which BuildVisual supplies by passing the hyperlink itself.
 */
using System;
using System.Windows.Input;
using System.Windows.Documents;
using System.Windows;
using NorbeTix.UI;
using NorbeTix.UI.Actions;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class LinkElementCommand : ICommand
    {
        private String entityId;
        private String entityClassName;

        public LinkElementCommand(String entityId, String entityClassName)
        {
            this.entityId = entityId;
            this.entityClassName = entityClassName;
        }

        #region ICommand Members

        public Boolean CanExecute(Object parameter)
        {
            if (String.IsNullOrEmpty(entityId) || String.IsNullOrEmpty(entityClassName))
                return false;
            
            if (parameter == null)
                return false;

            if (!(parameter is TextElement))
                return false;

            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(Object parameter)
        {
            // Assumes CanExecute has passed. A parameter that is not a TextElement leaves element
            // null, and the next line would throw.
            TextElement element = parameter as TextElement;
            GlobalPoint        point = null;
            PageContext        pageContext = null;
            
            Rect rc = element.ElementEnd.GetCharacterRect( LogicalDirection.Forward);
            
            // The control that shows the link: the first element up the link's logical parents.
            DependencyObject parent = element;
            while (parent != null && !(parent is FrameworkElement)) parent = LogicalTreeHelper.GetParent(parent);
            FrameworkElement owner = parent as FrameworkElement;

            if ( owner != null )
            {
                // Moves the point 2 to the right and half a line down, then converts it to root
                // coordinates. For example, a 16-high rect at (100,40) gives (102,48) relative to
                // the owner.
                point = new GlobalPoint( owner, new Point( rc.X, rc.Y ) ); point.Offset( 2, rc.Height / 2 );
                point = point.GetRootVisualPoint();

                pageContext = owner.GetProvidedStuff<PageContext>();
            }

            // Without an owning FrameworkElement, both the point and the folder stay null. With an
            // owner but no PageContext, only the folder is null.
            ActionHelper.HandleActions( entityId, entityClassName, (pageContext != null) ? (String) pageContext.FolderId : null, point );
        }

        private void OnCanExecuteChanged()
        {
            if ( CanExecuteChanged != null )
                CanExecuteChanged( this, EventArgs.Empty );
        }

        #endregion
    }
}
