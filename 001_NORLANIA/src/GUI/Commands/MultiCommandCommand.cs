/*
 * Combines several UI commands into one. Execute runs them in constructor order with the same
 * parameter, and an exception in one skips the rest.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace NORLANIA.GUI.Commands
{
    public class MultiCommandCommand : UICommandBase
    {
        private readonly IEnumerable<ICommand> _commandList;

        public MultiCommandCommand(params ICommand[] commandList)
        {
            _commandList = commandList;
        }

        public override void Execute(object parameter)
        {
            foreach (var command in _commandList)
            {
                command.Execute(parameter);
            }
        }
    }
}
