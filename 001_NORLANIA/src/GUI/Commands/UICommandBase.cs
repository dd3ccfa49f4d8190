using System;
using System.Windows.Input;

namespace NORLANIA.GUI.Commands
{
    /// <summary>
    /// Base of the commands the views bind to: always executable, subclasses give Execute.
    /// </summary>
    public abstract class UICommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter) => true;

        public abstract void Execute(object parameter);
    }
}
