/*
 * Runs another command while a modal view is shown, opening it through one navigation service and
 * closing it through a second one after the wrapped command ends, whether it succeeded or failed.
 */
using NORLANIA.GUI.Services;

using System;
namespace NORLANIA.HID.Commands
{
    public class ModalWrapperCommand : ProtocolCommandBase
    {
        private readonly ProtocolCommandBase _command;
        private readonly INavigationService _openModalNavigationService;
        private readonly INavigationService _closeModalNavigationService;
        private readonly Action _callbac = null;
        public ModalWrapperCommand(ProtocolCommandBase wrappedCommand, INavigationService openModalNavigationService, INavigationService closeModalNavigationService, Action callback = null)
        {
            _command = wrappedCommand;
            _closeModalNavigationService = closeModalNavigationService;
            _openModalNavigationService = openModalNavigationService;
            _callbac = callback;
        }

        public override void Execute()
        {
            _openModalNavigationService.Navigate();
            try
            {
                _command.Execute();            
            }
            catch
            {
                // Any exception from the wrapped command stops here and never reaches the caller,
                // so the optional callback is the only sign of failure.
                _callbac?.Invoke();
            }
            finally
            {
                // Runs after success or failure, so once opened the modal is always closed again.
                _closeModalNavigationService.Navigate();
            }
        }
    }
}
