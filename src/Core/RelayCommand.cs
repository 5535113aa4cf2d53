/*
 * Exposes a delegate, plus an optional predicate, as a WPF ICommand so that bindings can run code
 * and ask whether it may run now.
 */
using System;
using System.Windows.Input;

namespace Killer.Core
{
    public class RelayCommand : ICommand
    {
        private Action<object> _execute;
        private Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute,Func<object, bool> canExecute = null) 
        {
            _execute = execute;
            _canExecute = canExecute;
        }
        //Called by binding
        public event EventHandler CanExecuteChanged
        {
            // Handlers join WPF's global RequerySuggested event, so bindings re-query CanExecute
            // whenever WPF suggests it; the command never raises the event itself.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        //Called by binding
        public bool CanExecute(object parameter)
        {
            // With no predicate, the command can always run.
            return _canExecute == null || _canExecute(parameter);
        }
        //Called by binding
        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
