using System;
using System.Windows.Input;

namespace NorbeTix.UI.Controls
{
    /// <summary>
    /// Provides a simple command implementation that relays its invocation to delegates. This class help us with binding XAML controls to Commands.
  /// </summary>
  public class SilverPartCommand : ICommand
  {
	  /// <summary>
	  /// May be null or empty, and CanExecute then returns false.
	  /// </summary>
	  private Action[] actions;

    /// <summary>
    /// Called with no arguments, params yields an empty array, so the command cannot execute until
    /// Actions is set.
    /// </summary>
    public SilverPartCommand(params Action[] actions)
    {
        this.actions = actions;
    }

    /// <summary>
    /// Gets or sets Action with is bounded to SilverPartCommand.
    /// </summary>
    /// <value>The action.</value>
    public Action[] Actions
    {
        get { return actions; }
      // Raising CanExecuteChanged makes bound controls query CanExecute again. For example, a
      // button becomes enabled when an empty array is replaced by a non-empty one.
      set { actions = value; OnCanExecuteChanged(); }
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its
    /// current state.
    /// </summary>
    /// <param name="parameter">Data used by the command.  If the command does not require
    /// data to be passed, this object can be set to null.</param>
    public bool CanExecute(object parameter)
    {
        return actions != null && actions.Length > 0;
    }

    /// <summary>
    ///   Occurs when changes occur that affect whether or not the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    /// <summary>
    /// Executes the command.
    /// </summary>
    public void Execute(object parameter)
    {
        // Runs in array order. An exception from one action skips the rest.
        foreach (var a in actions)
            a();
    }

    /// <summary>
    /// Provides a way to force the UI to re-evaluate if the command can be executed.
    /// </summary>
    private void OnCanExecuteChanged()
    {
      if (CanExecuteChanged != null)
        CanExecuteChanged(this, EventArgs.Empty);
    }
  }
}
