using System;

namespace NORLANIA.GUI.Commands
{
    /// <summary>
    /// A command that hands its parameter on to the view model's method.
    /// </summary>
    public class ProxyCommand : UICommandBase
    {
        private readonly Action<object> _execute;

        public ProxyCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public override void Execute(object parameter) => _execute(parameter);
    }
}
