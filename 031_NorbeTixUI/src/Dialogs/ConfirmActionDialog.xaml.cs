/*
 * Child window that asks for confirmation through a single button whose content is the message;
 * clicking it closes the window and then runs the caller's handler.
 */
using System;
using System.Windows;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Dialogs
{
    public partial class ConfirmActionDialog : SilverChildWindow
    {
	    public ConfirmActionDialog( )
	    {
		    InitializeComponent( );
	    }

	    public string Message
	    {
		    get { return btnConfirmAction.Content as string; }
		    set { btnConfirmAction.Content = value; }
	    }

	    public bool? Show( Func<bool?> actionHandler )
	    {
		    bool? result = null;

		    btnConfirmAction.Click += ( sender, e ) =>
		    {
			    Close();

			    result = actionHandler();
			    
		    };

		    Show( );

		    return result;
	    }

	    public void ShowAction( Action actionHandler )
	    {
		    btnConfirmAction.Click += ( sender, e ) =>
		    {
			    Close( );
			    if ( actionHandler != null ) actionHandler( );
		    };

		    Show( );
	    }


	    /// <summary>
	    /// Labels the button with the action name, prefixed by its category in brackets when the
	    /// category has text, for example "[Files] - [Delete]".
	    /// </summary>
	    public static ConfirmActionDialog Build( TorveNor.ServiceLayer.Actions.BaseActionType action )
	    {
		    ConfirmActionDialog box = new ConfirmActionDialog( );

            if (!String.IsNullOrWhiteSpace(action.Category))
                box.Message = $"[{action.Category}] - [{action.Name}]";
            else
                box.Message = action.Name;

		    return box;
	    }
    }
}
